/*
 * Builds an XHTML document in memory with a default XHTML namespace, a second prefixed namespace,
 * a head, a body and one style block. The constructor fixes whether the style block sits in the
 * head or the body, and Stylesheet looks for it in the same place. Helpers append columns, rows,
 * paragraphs and links to caller-supplied elements. AddCssRule appends text rules to the style
 * block.
 */
using System;
using System.Text;
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary {
  public class XHtmlFile : XmlFile {
    public override string RootTag { get { return "html"; } }

    private bool jz;
    public bool UseBodyStyleBlock { get { return jz; } set { jz = value; } }

    private static string[] smDefaultLinkAttributes = { "src", "href" };
    public override string[] LinkAttributes { get { return smDefaultLinkAttributes; } }

    public static string XHtmlNamespace { get { return "http://www.w3.org/1999/xhtml"; } }
    public static string RalrarexXHtmlNamespace { get { return "http://schemas.vendor.example/xhtml"; } }

    public XElement Body { get { return Root.XElement("body"); } }
    public XElement Head { get { return Root.XElement("head"); } }
    public XElement Stylesheet {
      get {
        if (UseBodyStyleBlock) return Body.XElement("style");
        else return Head.XElement("style");
      }
    }

    public XHtmlFile()
      : this(false) {
    }

    // By default, documents have no style block in the body.
    public XHtmlFile(bool useBodyStyleBlock) {
      // CreateStylesheet reads this flag while the document is generated, so it is assigned first.
      // Otherwise the style block would be placed in the head.
      UseBodyStyleBlock = useBodyStyleBlock;
      Document = GenerateNewDocument();
      NewLineOnAttributes = true;
      Indent = true;
      Cache();
    }

    protected override XDocument GenerateNewDocument(string root, string body) {
      // Root here is the name of the type of file, i.e. html, FileAnalysis,
      // XHtml, etc.
      string docStr = CreateRootElement(root, body, "xmlns=" + XHtmlNamespace.Quote(), "xmlns:bssxhtml=" + RalrarexXHtmlNamespace.Quote());
      XDocument doc = XDocument.Parse(docStr);
      doc.Root.AcquireElement("head");
      // xml:space preserve on the paragraph and style elements keeps their whitespace as written.
      doc.Root.AcquireElement("body").AcquireElement("p").SetAttribute("xml:space", "preserve");
      CreateStylesheet(doc);
      return doc;
    }

    public void CreateStylesheet(XDocument doc) {
      if (UseBodyStyleBlock) doc.Root.AcquireElement("body").AcquireElement("style").SetAttribute("xml:space", "preserve");
      else doc.Root.AcquireElement("head").AcquireElement("style").SetAttribute("xml:space", "preserve");
    }

    public XElement AddColumn(XElement table, string width) {
      XElement col = table.AddElement("col");
      col.SetAttributeValue("width", width);
      return col;
    }

    public XElement AddRow(XElement table, params object[] args) {
      XElement tr = table.AddElement("tr");
      foreach (var o in args) {
        XElement td = tr.AddElement("td");
        // An XElement argument is nested in the cell, null gives an empty cell, and anything else
        // gives its ToString text.
        if (o is XElement) td.Add(o);
        else if (o == null) td.Value = "";
        else td.Value = o.ToString();
      }
      return tr;
    }

    public XElement AddHeaderRow(XElement table, params object[] args) {
      XElement tr = table.AddElement("tr");
      foreach (var o in args) {
        XElement td = tr.AddElement("th");
        // Unlike AddRow, every argument becomes text, so an XElement is written as its markup
        // string instead of being nested.
        if (o == null) td.Value = "";
        else td.Value = o.ToString();
      }
      return tr;
    }

    public void AddParagraphDivider(XElement e) {
      XElement p = e.AddElement("p");
      p.SetAttribute("xml:space", "preserve");
      p.Value += " ";
      p.AddHardSpace(1);
      p.Value += " ";
    }

    public XElement AddParagraph(XElement e, string text) {
      XElement p = e.AddElement("p");
      p.SetAttribute("xml:space", "preserve");
      p.Value += text;
      return p;
    }

    /// <summary>
    /// Returns the paragraph, not the anchor inside it.
    /// </summary>
    public XElement AddParagraphLink(XElement e, string href, string text) {
      XElement p = e.AddElement("p");
      p.SetAttribute("xml:space", "preserve");
      XElement a = p.AddElement("a");
      a.Value += text;
      a.SetAttribute("href", href);
      return p;
    }

    public void AddCssRule(string sel, string prop, string value) {
      XElement style = this.Stylesheet;
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(sel);
      sb.AppendLine("{");
      string strProp = "{0}: {1};".Fmt(prop, value);
      sb.AppendLine(strProp);
      sb.AppendLine("}");
      // An empty style block first gets a newline. For example, AddCssRule("td", "padding", "2px")
      // on a fresh stylesheet yields a newline, then td, {, padding: 2px; and } each on its own
      // line. Later rules are appended after.
      if (style.Value.IsNull()) style.Value += Environment.NewLine;
      style.Value += sb.ToString();
    }
  }
}
