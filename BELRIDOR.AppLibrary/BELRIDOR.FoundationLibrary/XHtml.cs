using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
namespace BELRIDOR.FoundationLibrary {
	/// <summary>
	/// An attempt to make a wrapper class around XHtml documents. This helps to ensure that the document is valid XHtml.
	/// This also makes it easier to do various changes or lookups.
	/// </summary>
	public class XHtmlFile : XmlFile {
		/// <summary>
		/// The XHtml files are wrapped in an 'html' root element.
		/// </summary>
		public override string RootTag {
			get { return "html"; }
		}
		public bool UseBodyStyleBlock {
			get;
			set;
		}
		public override string[] LinkAttributes {
			get { return smDefaultLinkAttributes; }
		}
		/// <summary>
		/// The XHtml default namespace is the W3C XHtml namespace: http://www.w3.org/1999/xhtml
		/// </summary>
		public static string XHtmlNamespace {
			get { return "http://www.w3.org/1999/xhtml"; }
		}
		/// <summary>
		/// RALRAREX XHtml namespace is used when the document was not built with either MSXML or the .Net Framework, but built by hand or with external tools.
		/// </summary>
		public static string RalrarexXHtmlNamespace {
			get { return "http://schemas.markup-tools.example/xhtml"; }
		}
		/// <summary>
		/// Get the 'body' element of the XHtml document.
		/// </summary>
		public System.Xml.Linq.XElement Body {
			get {
				// Body and Head depend on GenerateNewDocument having created 'head' and 'body'
				// under the root.
				return Root.XElement("body");
			}
		}
		/// <summary>
		/// Get the 'head' element of the XHtml document.
		/// </summary>
		public System.Xml.Linq.XElement Head {
			get {
				return Root.XElement("head");
			}
		}
		/// <summary>
		/// Get the document's CSS stylesheet. The stylesheet is always available for edits via the XHtml interface.
		/// At any point during the document generation, you may insert CSS. The browser will interpret the CSS from
		/// top to bottom which means that you can easily override values with value text.
		/// </summary>
		public System.Xml.Linq.XElement Stylesheet {
			get {
				// This must match where CreateStylesheet placed the style element. Changing
				// UseBodyStyleBlock after construction points at the other parent, where no style
				// element was created.
				if (UseBodyStyleBlock)
					return Body.XElement("style");
				return Head.XElement("style");
			}
		}
		/// <summary>
		/// Returns the current container to which all content is being added to. This is one of the most important accessors
		/// of the XHtml interface because the content-generation interfaces assume you are in specific types of container objects.
		/// </summary>
		public System.Xml.Linq.XElement CurrentContainer {
			get {
				// The constructor pushes nothing, so the stack starts empty. Push(string),
				// AddParagraph(string) and Pop need a container pushed first, for example
				// Push(Body).
				if (_mContainers.Count == 0)
					return null;
				return _mContainers.Peek();
			}
		}

		private Stack<System.Xml.Linq.XElement> _mContainers = new Stack<System.Xml.Linq.XElement>();

		/// <summary>
		/// Creates a new XHtml document with the stylesheet in the 'head' element.
		/// </summary>
		public XHtmlFile()
			: this(false) {
		}

		public XHtmlFile(bool useBodyStyleBlock) {
			// This must be set before GenerateNewDocument, because CreateStylesheet reads it to
			// choose between 'head' and 'body'.
			UseBodyStyleBlock = useBodyStyleBlock;
			Document = GenerateNewDocument();
			NewLineOnAttributes = true;
			Indent = true;
			Cache();
		}

		/// <summary>
		/// Generates a new 'empty' document. It will contain a 'head', 'body' and a properly built 'style' tag
		/// and a preserve default instruction on the 'p' element.
		/// </summary>
		/// <param name="root"></param>
		/// <param name="body"></param>
		/// <param name="namespaces"></param>
		/// <returns></returns>
		protected override System.Xml.Linq.XDocument GenerateNewDocument(string root, string body, params string[] namespaces ) {
			StringList nl = new StringList(namespaces);
			// The XHTML namespace becomes the default namespace and the second one is bound to the
			// bssxhtml prefix. Both are appended after any namespaces the caller supplied.
			nl.Add("xmlns=" + XHtmlNamespace.Quote());
			nl.Add("xmlns:bssxhtml=" + RalrarexXHtmlNamespace.Quote());
			string newroot = CreateRootElement(root, body, nl.ToArray());
			System.Xml.Linq.XDocumentType dtype = new System.Xml.Linq.XDocumentType("html", "-//W3C//DTD XHTML 1.0 Transitional//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd", null);
			System.Xml.Linq.XDocument doc = new System.Xml.Linq.XDocument(dtype, System.Xml.Linq.XElement.Parse(newroot));
			doc.Root.AcquireElement("head");
			// The body starts with one 'p' whose whitespace is preserved.
			doc.Root.AcquireElement("body").AcquireElement("p").SetAttribute("xml:space", "preserve");
			CreateStylesheet(doc);
			return doc;
		}

		public void CreateStylesheet(System.Xml.Linq.XDocument doc) {
			System.Xml.Linq.XElement stylesheet = null;
			if (UseBodyStyleBlock)
				stylesheet = doc.Root.AcquireElement("body").AcquireElement("style");
			else
				stylesheet = doc.Root.AcquireElement("head").AcquireElement("style");
			// The single space gives the style element content, and xml:space="preserve" keeps
			// that whitespace from being treated as insignificant.
			stylesheet.SetAttribute("xml:space", "preserve");
			stylesheet.Value = " ";
		}

		/// <summary>
		/// Begin a new container. This inserts the container at the end of the current container, and then pushes
		/// it as the new current container. This allows you to build tables, lists, and anything else easily.
		/// The most important thing to remember is that this is a stack so you need to pop() after every push()
		/// and you should always push() in an 'interesting' element.
		/// </summary>
		public System.Xml.Linq.XElement Push(string el) {
			// The new element is appended as the last child of the current container and then
			// becomes the current container. Every Push needs a matching Pop.
			System.Xml.Linq.XElement added = CurrentContainer.AddElement(el);
			_mContainers.Push(added);
			return added;
		}
		public void Push(System.Xml.Linq.XElement el) {
			// This only makes el current; it does not attach el to the document.
			_mContainers.Push(el);
		}
		/// <summary>
		/// Pops an element off the container stack. If the element is a block text element like a div, th, td, p or element of the 'h' family
		/// such as h1, h2, etc., it will automatically add a \u00A0 character to keep the browser from inferring anything or ignoring the block.
		/// </summary>
		public void Pop() {
			// Any name starting with "h" counts here, including hr, head and html, not just h1 to
			// h6.
			if (CurrentContainer.Name.LocalName == "div" ||
				CurrentContainer.Name.LocalName == "td" ||
				CurrentContainer.Name.LocalName == "th" ||
				CurrentContainer.Name.LocalName == "p" ||
				CurrentContainer.Name.LocalName.StartsWith("h")) {
				// Value is the concatenated text of all descendants, so a container holding only
				// empty child elements also gets the no-break space.
				if (CurrentContainer.Value == "")
					CurrentContainer.Add(new System.Xml.Linq.XText('\u00A0'.ToString()));
			}
			_mContainers.Pop();
		}
		/// <summary>
		/// Add a column listing to the table.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="width"></param>
		public System.Xml.Linq.XElement AddColumn(System.Xml.Linq.XElement table, string width) {
			System.Xml.Linq.XElement colel = table.AddElement("col");
			// Passing a null width removes the attribute instead of writing an empty one.
			colel.SetAttributeValue("width", width);
			return colel;
		}

		/// <summary>
		/// Adds a row to the table. This is a convenience method for the development of more complicated generators.
		/// This allows you to add a row with any number of cells; XElement arguments are added as children,
		/// other arguments as their string value.
		///	</summary>
		/// <param name="table">A table obtained from AddElement with the case-insensitive name "table"</param>
		/// <param name="args">The parameter array of cell-children to the table</param>
		/// <returns>The added XML 'tr' element</returns>
		public System.Xml.Linq.XElement AddRow(System.Xml.Linq.XElement table, params object[] args) {
			System.Xml.Linq.XElement e = table.AddElement("tr");
			foreach (object o in args) {
				System.Xml.Linq.XElement cel = e.AddElement("td");
				if (o is System.Xml.Linq.XElement) {
					// Adding an XElement that already has a parent adds a copy, so the original
					// stays where it was.
					cel.Add(o);
				} else if (o == null) {
					// For example, AddRow(t, "a", null, 3) yields three cells: "a", "" and "3".
					cel.Value = "";
				} else {
					cel.Value = o.ToString();
				}
			}
			return e;
		}

		/// <summary>
		/// Unlike AddRow, XElement arguments here become their XML text through ToString and end up
		/// escaped as text, not added as child elements.
		/// </summary>
		public System.Xml.Linq.XElement AddHeaderRow(System.Xml.Linq.XElement table, params object[] args) {
			System.Xml.Linq.XElement e = table.AddElement("tr");
			foreach (object o in args) {
				System.Xml.Linq.XElement cel = e.AddElement("th");
				if (o == null) {
					cel.Value = "";
				} else {
					cel.Value = o.ToString();
				}
			}
			return e;
		}
		/// <summary>
		/// Adds a paragraph with--by default--an escaped space character; a hard space. This allows unnamed paragraphs to be invisible except
		/// as a divider.
		/// </summary>
		/// <param name="e"></param>
		public void AddParagraphDivider(System.Xml.Linq.XElement e) {
			System.Xml.Linq.XElement p = e.AddElement("p");
			p.SetAttribute("xml:space", "preserve");
			p.Value += " ";
			p.AddHardSpace(1);
			p.Value += " ";
		}
		/// <summary>
		/// Add a paragraph, which is of the 'p' element, holding the given text. The element node will be returned.
		/// </summary>
		/// <param name="text"></param>
		public System.Xml.Linq.XElement AddParagraph(string text) {
			return AddParagraph(CurrentContainer, text);
		}
		public System.Xml.Linq.XElement AddParagraph(System.Xml.Linq.XElement e, string text) {
			System.Xml.Linq.XElement p = e.AddElement("p");
			p.SetAttribute("xml:space", "preserve");
			// The text is stored as a text node, so any markup in it is escaped rather than
			// parsed.
			p.Value += text;
			return p;
		}

		public System.Xml.Linq.XElement AddParagraphLink(System.Xml.Linq.XElement e, string href, string text) {
			System.Xml.Linq.XElement link;
			System.Xml.Linq.XElement p = e.AddElement("p");
			p.SetAttribute("xml:space", "preserve");
			link = p.AddElement("a");
			link.Value += text;
			link.SetAttribute("href", href);
			return p;
		}

		/// <summary>
		/// Insert a CSS rule at the end of the CSS stylesheet for this document.
		/// </summary>
		/// <param name="sel"></param>
		/// <param name="prop"></param>
		/// <param name="value"></param>
		public void AddCssRule(string sel, string prop, string value) {
			System.Xml.Linq.XElement stylesheet = Stylesheet;
			System.Text.StringBuilder sbn = new System.Text.StringBuilder();
			sbn.AppendLine(sel);
			sbn.AppendLine("{");
			// For example, AddCssRule("p", "color", "red") appends "p", "{", "color: red;" and
			// "}", each followed by a newline.
			string s = "{0}: {1};".Fmt(prop, value);
			sbn.AppendLine(s);
			sbn.AppendLine("}");
			if (stylesheet.Value.IsNull()) {
				stylesheet.Value += Environment.NewLine;
			}
			// Rules are appended at the end, so a later rule for the same selector overrides an
			// earlier one in the browser.
			stylesheet.Value += sbn.ToString();
		}

		/// <summary>
		/// Add a meta-tag to the document's 'head' element. Meta-tags are indispensible for the framework to store
		/// information that is not necessarily visible or useful to the XHtml document user.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void SetMeta(string name, object value) {
			if (value == null) {
				// The cast selects the string overload, which removes the tag when the value is
				// null.
				SetMeta(name, (string)null);
				return;
			}
			SetMeta(name, Value.GetStringValue(value, ""));
		}
		public void SetMeta(string name, int value) {
			SetMeta(name, value.ToString());
		}
		public void SetMeta(string name, string value) {
			System.Xml.Linq.XElement meta = GetMeta(name);
			// A null value removes any existing tag rather than writing empty content.
			if (value == null) {
				if (meta != null) {
					meta.Remove();
				}
				return;
			}
			// At most one meta element is created per name; an existing one is updated in place.
			if (meta == null) {
				meta = Head.AddElement("meta");
				meta.SetAttributeValue("name", name);
			}
			meta.SetAttributeValue("content", value);
		}

		/// <summary>
		/// Get a meta tag element with the name given. This is a convenience method for inspecting the 'meta' elements in the
		/// 'head' element of the XHtml document.
		/// </summary>
		/// <param name="name">The case-sensitive name of the meta tag</param>
		/// <returns>The meta tag with the name given, or null otherwise</returns>
		public System.Xml.Linq.XElement GetMeta(string name) {
			// The first match wins. The name comparison is ordinal and case-sensitive.
			foreach (System.Xml.Linq.XElement meta in Head.XElements("meta")) {
				string ss = meta.GetString("name");
				if (name == ss) {
					return meta;
				}
			}
			return null;
		}

		private static string[] smDefaultLinkAttributes = new string[] { "src", "href" };
	}
}
