/*
 * Wraps an XDocument as a BaseFile so it can be loaded, saved, cloned and searched, and so the
 * URLs held in its attributes can be rewritten. The link methods all walk the elements from
 * EnumrateLinkedElements and read the attribute names in LinkAttributes. The names in
 * LinkExtendedAttributes are read as extended properties, which MakeRelativeLinks,
 * MakeAbsoluteLinks and EnumerateLinks check only on elements that carry a Tag value. Root can be
 * overridden by a setter, and assigning Document or loading clears that override. Assigning
 * Document calls Cache, and saving calls Uncache before anything is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary.Linq;
using BELRIDOR.FoundationLibrary;
using System.Diagnostics.CodeAnalysis;

namespace BELRIDOR.FoundationLibrary
{
	public class XmlFile : BaseFile
	{
		/// <summary>
		/// Default attribute names scanned for links; subclasses replace the set by overriding
		/// LinkAttributes.
		/// </summary>
		private static string[] smDefaultLinkAttributes = new string[] { "Link", "href", "src" };
		private static string[] smDefaultLinkExtendedAttributes = new string[] { "NextPageLink" };

		public virtual string[] LinkAttributes
		{
			get { return smDefaultLinkAttributes; }
		}
		public virtual string[] LinkExtendedAttributes
		{
			get { return smDefaultLinkExtendedAttributes; }
		}

		/// <summary>
		/// Yields Root first and then every descendant element in document order, so Root must be
		/// non-null before any link method runs.
		/// </summary>
		public virtual IEnumerable<XElement> EnumrateLinkedElements()
		{
			yield return Root;
			foreach (XElement el in Root.Descendants())
			{
				yield return el;
			}
			yield break;
		}

		/// <summary>
		/// Rewrites only file-scheme links as paths relative to uf and returns how many values
		/// changed. Attribute values starting with "{" are skipped, but extended properties get no
		/// such check.
		/// </summary>
		public override int MakeRelativeLinks(IUrl uf)
		{
			int count = 0;

			foreach (XElement el in EnumrateLinkedElements())
			{
				foreach (string prop in LinkAttributes)
				{
					string link = el.GetString(prop);
					if (link.IsNull()) continue;
					if (link.StartsWith("{")) continue;
					Url x = new Url(link);
					if (x.Scheme != "file") continue;
					IUrl fx = x.ToRelativeFile(uf);
					el.SetAttributeValue(prop, fx.ToString());

					++count;
				}
				string tag = el.GetString("Tag");
				if (tag != null)
				{
					foreach (string prop in LinkExtendedAttributes)
					{
						string link = el.GetExtendedProperty(prop);
						if (link.IsNull()) continue;
						Url x = new Url(link);
						if (x.Scheme != "file") continue;
						IUrl fx = x.ToRelativeFile(uf);
						el.SetExtendedProperty(prop, fx.ToString());

						++count;
					}
				}
			}

			return count;
		}

		public override int MakeAbsoluteLinks(IUrl uf)
		{
			int count = 0;

			foreach (XElement el in EnumrateLinkedElements())
			{
				foreach (string prop in LinkAttributes)
				{
					string link = el.GetString(prop);
					if (link.IsNull()) continue;
					if (link.StartsWith("{")) continue;
					Url x = new Url(link);
					// An empty scheme marks a relative link, which is resolved against uf; links
					// that already have a scheme stay untouched.
					if (x.Scheme != "") continue;
					IUrl fx = x.ToResolved(uf);
					el.SetAttributeValue(prop, fx.ToString());

					++count;
				}
				string tag = el.GetString("Tag");
				if (tag != null)
				{
					foreach (string prop in LinkExtendedAttributes)
					{
						string link = el.GetExtendedProperty(prop);
						if (link.IsNull()) continue;
						Url x = new Url(link);
						if (x.Scheme != "") continue;
						IUrl fx = x.ToResolved(uf);
						el.SetExtendedProperty(prop, fx.ToString());

						++count;
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Unlike the other walkers, this checks extended properties on every element, not only on
		/// elements with a Tag.
		/// </summary>
		public override int PatchLinks(IDictionary<IUrl, IUrl> map)
		{
			int count = 0;

			foreach (XElement el in EnumrateLinkedElements())
			{
				foreach (string prop in LinkAttributes)
				{
					count += PatchLinks(map, el, prop, false);
				}
				foreach (string prop in LinkExtendedAttributes)
				{
					count += PatchLinks(map, el, prop, true);
				}
			}

			return count;
		}

		/// <summary>
		/// Returns 1 when one value was rewritten and 0 otherwise. The link is resolved against
		/// SourceUrl and stripped to its path before the map lookup. For example, a link resolving
		/// to /site/img/a.png#top is first looked up as /site/img/a.png; on a miss, its folder is
		/// tried, then that folder's parent, until the folder is empty.
		/// </summary>
		protected int PatchLinks(IDictionary<IUrl, IUrl> map, XElement el, string prop, bool extendedProp)
		{
			int count = 0;

			string link = null;
			if (extendedProp)
				link = el.GetExtendedProperty(prop);
			else
				link = el.GetString(prop);

			if (link.IsNull())
				return 0;

			if (link.StartsWith("{"))
				return 0;

			IUrl u = new Url(link);
			IUrl fu = u.ToResolved(SourceUrl).ToPathOnly();
			IUrl new_link;
			if (map.TryGetValue(fu, out new_link))
			{
				Url new_url = new_link.ToUrl();
				// The map holds path-only keys, so the original query and fragment are copied onto
				// the replacement.
				new_url.Query = u.Query;
				new_url.Fragment = u.Fragment;
				IUrl new_short_link = new_url;
				// A link that was relative stays relative to this file after replacement.
				if (u.IsRelative)
				{
					new_short_link = new_url.ToRelativeFile(SourceUrl);
				}
				if (extendedProp)
					el.SetExtendedProperty(prop, new_short_link.ToString());
				else
					el.SetAttributeValue(prop, new_short_link.ToString());
				++count;
			}
			else
			{
				// On a folder match the matched prefix is replaced, and the result is written as
				// ToReplacedPrefix produced it.
				IUrl folder = fu.ToFolder();
				while (!folder.IsEmpty)
				{
					if (map.TryGetValue(folder, out new_link))
					{
						Url new_url = fu.ToReplacedPrefix(folder, new_link);
						new_url.Query = u.Query;
						new_url.Fragment = u.Fragment;
						if (extendedProp)
							el.SetExtendedProperty(prop, new_url.ToString());
						else
							el.SetAttributeValue(prop, new_url.ToString());
						++count;
						break;
					}
					folder = folder.ToFolder();
				}
			}

			return count;
		}

		/// <summary>
		/// Each yielded URL is absolute and has its Tag set to the attribute or property name it
		/// came from, so a caller can tell where to write a new value.
		/// </summary>
		public IEnumerable<IUrl> EnumerateLinks(XElement el)
		{
			foreach (string prop in LinkAttributes)
			{
				string link = el.GetString(prop);
				if (link.IsNull()) continue;
				if (link.StartsWith("{")) continue;
				Url u = new Url(link);
				Url fu = u.ToResolved(SourceUrl).ToUrl();
				fu.Tag = prop;
				yield return fu;
			}
			string tag = el.GetString("Tag");
			if (tag != null)
			{
				foreach (string prop in LinkExtendedAttributes)
				{
					string link = el.GetExtendedProperty(prop);
					if (link.IsNull()) continue;
					Url u = new Url(link);
					Url fu = u.ToResolved(SourceUrl).ToUrl();
					fu.Tag = prop;
					yield return fu;
				}
			}
		}

		public IEnumerable<IUrl> EnumerateLinks()
		{
			foreach(XElement el in EnumrateLinkedElements())
			{
				foreach (IUrl url in EnumerateLinks(el))
				{
					yield return url;
				}
			}
		}

		/// <summary>
		/// Searches text and CDATA node strings plus every attribute value; element and attribute
		/// names are not searched.
		/// </summary>
		protected override int CountOccurrences1(IFindTextSource ls)
		{
			int count = 0;
			foreach (XNode nd in Root.DescendantNodesAndSelf())
			{
				if (nd is XText || nd is XCData)
					count += ls.Count(nd.ToString());
				else if (nd is XElement)
				{
					foreach(XAttribute at in (nd as XElement).Attributes())
					{
						count += ls.Count(at.Value);
					}
				}
			}
			return count;
		}

		public bool NewLineOnAttributes
		{
			get;
			set;
		}
		public bool Indent
		{
			get;
			set;
		}

		public XmlFile XmlBackend
		{
			get { return this; }
		}

		public XDocument Document
		{
			get
			{
				return _mDocument;
			}
			set
			{
				_mDocument = value;
				_mSetRoot = null;
				Cache();
			}
		}

		/// <summary>
		/// An explicitly set root wins; setting it to null falls back to Document.Root.
		/// </summary>
		public XElement Root
		{
			get
			{
				if (_mSetRoot != null) return _mSetRoot;
				if (Document == null) return null;
				return Document.Root;
			}
			set
			{
				_mSetRoot = value;
			}
		}

		public XElement Element
		{
			get { return Root; }
		}

		public virtual string RootTag
		{
			get { return "Root"; }
		}

		/// <summary>
		/// A root name given to a constructor takes precedence over the overridable RootTag.
		/// </summary>
		protected string UsedRootTag
		{
			get
			{
				if (_mRootTag != null)
				{
					return _mRootTag;
				}
				return RootTag;
			}
		}

		private XDocument _mDocument;
		private XElement _mSetRoot;
		private string _mRootTag;

		public XmlFile()
		{
			Indent = true;
			Document = GenerateNewDocument();
		}
		public XmlFile(XDocument doc)
		{
			Indent = true;
			Document = doc;
		}
		public XmlFile(string root)
		{
			Indent = true;
			_mRootTag = root;
			Document = GenerateNewDocument();
		}
		public XmlFile(string root, string bodyXml)
		{
			Indent = true;
			_mRootTag = root;
			// bodyXml must parse as a single element, because XElement.Parse rejects multiple
			// top-level elements; it becomes the only child of the new root.
			Document = GenerateNewDocument(UsedRootTag, bodyXml);
		}
		protected XDocument GenerateNewDocument()
		{
			return GenerateNewDocument(UsedRootTag, null);
		}

		protected virtual XDocument GenerateNewDocument(string root, string body)
		{
			XElement el = new XElement(root);
			if (!body.IsNull())
			{
				el.Add(XElement.Parse(body));
			}
			return new XDocument(el);
		}

		/// <summary>
		/// Builds markup as plain text without escaping. Namespace strings are inserted verbatim
		/// and must be whole declarations: CreateRootElement("R", "&lt;x/&gt;", "xmlns:a=\"u\"")
		/// gives &lt;R xmlns:a="u"&gt;&lt;x/&gt;&lt;/R&gt;.
		/// </summary>
		public static string CreateRootElement(string tag, string bodyXml, params string[] namespaces)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<");
			sb.Append(tag);
			foreach (string ns in namespaces)
			{
				sb.Append(" ");
				sb.Append(ns);
			}
			sb.Append(">");

			if (!bodyXml.IsNull())
			{
				sb.Append(bodyXml);
			}

			sb.Append("</");
			sb.Append(tag);
			sb.Append(">");
			return sb.ToString();
		}

		public XElement AquireMetaRoot()
		{
			return Root.AcquireElement("ralrarex:Meta");
		}

		/// <summary>
		/// Reads only as far as the first element. Relative URLs, missing local files and any read
		/// or parse error all give null.
		/// </summary>
		public static string TryGetRootTag(IUrl uf)
		{
			if (uf.IsRelative)
				return null;
			if (uf.IsLocalFile && !uf.DoesFileExist())
				return null;
			try
			{
				XmlReaderSettings xrs=new XmlReaderSettings();
				xrs.IgnoreComments=true;
				xrs.IgnoreWhitespace=true;
				xrs.IgnoreProcessingInstructions=true;
				XmlReader xr=XmlReader.Create(uf.ToSystemUri().ToString(), xrs);
				using (xr)
				{
					// Comments, whitespace and processing instructions are ignored, so
					// MoveToContent stops on the root element.
					xr.MoveToContent();
					if (xr.Name != null)
					{
						return xr.Name;
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
			return null;
		}

		/// <summary>
		/// The runtime type must have a public constructor taking an XDocument; otherwise
		/// GetConstructor returns null and Invoke fails.
		/// </summary>
		public override BaseFile Clone()
		{
			XDocument clone = Document.XmlClone();
			ConstructorInfo ci = GetType().GetConstructor(new Type[] { typeof(XDocument) });
			XmlFile newXml = (XmlFile)ci.Invoke(new object[] { clone });
			return newXml;
		}

		protected override void Load1()
		{
			_mSetRoot = null;
			_mDocument = XDocument.Load(SourceUrl.ToString());
		}

		protected override void Load1(Stream strm)
		{
			// A seekable stream is rewound so that it is read from the start even if it was read
			// before.
			if (strm.CanSeek)
			{
				strm.Position = 0;
			}
			using (XmlReader xr = XmlReader.Create(strm))
			{
				_mDocument = XDocument.Load(xr);
				_mSetRoot = null;
			}
		}
		protected override void Load1(TextReader ls)
		{
			using (XmlReader xr = XmlReader.Create(ls))
			{
				_mDocument = XDocument.Load(xr);
				_mSetRoot = null;
			}
		}

		/// <summary>
		/// The caller owns the returned stream, which is positioned at zero and holds UTF-8 output
		/// shaped by Indent and NewLineOnAttributes.
		/// </summary>
		public MemoryStream SaveToMemory()
		{
			Uncache();

			MemoryStream ms = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.NewLineOnAttributes = NewLineOnAttributes;
			settings.Indent = Indent;
			using (XmlWriter xw = XmlWriter.Create(ms, settings))
			{
				_mDocument.Save(xw);
			}
			ms.Flush();
			ms.Position = 0;
			return ms;
		}
		/// <summary>
		/// Disposing the reader also disposes the memory stream. StreamReader detects the UTF-8
		/// byte order mark, so the mark is not included in the string.
		/// </summary>
		public string SaveToString()
		{
			MemoryStream ms=SaveToMemory();
			using (StreamReader sr = new StreamReader(ms))
			{
				return sr.ReadToEnd();
			}
		}

		/// <summary>
		/// Has an empty body, so calls to it take no action.
		/// </summary>
		public void RaisePropertyChangedEvent(string propname)
		{
		}
	}
}
