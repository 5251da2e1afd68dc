/*
 * Wraps XAML documents in an XmlFile subclass that keeps a "Meta" element in the ralrarex
 * namespace, declared ignorable through the markup-compatibility namespace, at the head of the
 * root. XamlFile builds new documents with the standard XAML prefixes, lists the attributes and
 * elements treated as links, and swaps resource dictionaries in the Resources property element.
 * XamlGenericFile<T> adds a parsed WPF object tree in Content. It is filled from the source file
 * (LoadInternal) or from the in-memory document (SaveToInternal), and written back with
 * UnparseInternal. LoadInternalWithPatchedResources strips dictionary and image sources, parses,
 * then loads those resources itself through FileSystem.Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// XAML document whose Cache step guarantees a ralrarex Meta element and sets MetaRoot to it.
    /// </summary>
    public class XamlFile : XmlFile
    {
        /// <summary>
        /// Meta element of the current document, or null after ReplaceMeta(null).
        /// </summary>
        public XElement MetaRoot
        {
            get; set;
        }

        public override string[] LinkAttributes
        {
            get
            {
                return smDefaultLinkAttributes;
            }
        }
        /// <summary>
        /// Attribute names the XmlFile base treats as links in this document type.
        /// </summary>
        private static string[] smDefaultLinkAttributes = { "Source", "NavigateUri" };

        public override string[] LinkExtendedAttributes
        {
            get
            {
                return smDefaultLinkExtendedAttributes;
            }
        }
        /// <summary>
        /// Extended link attribute names, returned by LinkExtendedAttributes.
        /// </summary>
        private static string[] smDefaultLinkExtendedAttributes = { "NextPageLink" };

        public override string RootTag
        {
            get
            {
                return "Xaml";
            }
        }

        public static string XamlNamespace
        {
            get
            {
                return "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            }
        }
        public static string XamlNamespaceX
        {
            get
            {
                return "http://schemas.microsoft.com/winfx/2006/xaml";
            }
        }
        public static string RalrarexNamespace
        {
            get
            {
                return "http://schemas.web-analysis.net/meta";
            }
        }
        public static string McNamespace
        {
            get
            {
                return "http://schemas.openxmlformats.org/markup-compatibility/2006";
            }
        }
        /// <summary>
        /// CLR namespace mapping for this library, with the assembly part taken from the assembly's
        /// full name cut at ',' by UpToCharacter.
        /// </summary>
        public static string AppLibraryNamespace
        {
            get
            {
                return "clr-namespace:BELRIDOR.AppLibrary;assembly={0}".Fmt(typeof(XamlFile).Assembly.FullName.UpToCharacter(',', 0));
            }
        }

        public XamlFile()
            : this(null, null)
        {

        }

        /// <summary>
        /// Both content constructors turn on per-attribute line breaks and indentation for output.
        /// </summary>
        public XamlFile(XDocument doc)
            : base(doc)
        {
            this.NewLineOnAttributes = true;
            this.Indent = true;
        }
        public XamlFile(string root)
            : this(root, null)
        {
        }
        public XamlFile(string root, string content, params string[] namespaces)
            : base(root, content, namespaces)
        {
            this.NewLineOnAttributes = true;
            this.Indent = true;
        }

        /// <summary>
        /// Builds the root with default, x, mc and ralrarex declarations, then parses the text
        /// produced by CreateRootElement.
        /// </summary>
        protected override XDocument GenerateNewDocument(string root, string body, params string[] namespaces)
        {
            StringList nms = new StringList();
            nms.Add("xmlns=" + XamlNamespace.Quote());
            nms.Add("xmlns:x=" + XamlNamespaceX.Quote());
            nms.Add("xmlns:mc=" + McNamespace.Quote());
            nms.Add("xmlns:ralrarex=" + RalrarexNamespace.Quote());
            // Per the markup-compatibility rules, marking ralrarex ignorable lets XAML readers
            // skip the Meta elements instead of failing on an unknown namespace.
            nms.Add("mc:Ignorable=" + "ralrarex".Quote());
            // Caller namespaces come after the defaults.
            nms.AddRange(namespaces);
            string res = CreateRootElement(root, body, nms.ToArray());
            XDocument doc = XDocument.Parse(res);
            return doc;
        }
        /// <summary>
        /// Runs after the base has cached the document; when no Meta element exists, it declares
        /// the prefixes and the ignorable marker before creating one, so the new element's prefix
        /// resolves.
        /// </summary>
        protected override void Cache()
        {
            base.Cache();
            MetaRoot = Root.Element(XName.Get("Meta", RalrarexNamespace));
            if (MetaRoot == null)
            {
                Root.AssureNamespace("ralrarex", RalrarexNamespace);
                Root.AssureNamespace("mc", McNamespace);
                Root.AssureIgnorable("ralrarex");
                MetaRoot = Root.AcquireHeadElement("ralrarex:Meta");
            }
        }

        /// <summary>
        /// Puts a copy of r in place of the current Meta element; passing null only clears MetaRoot
        /// and leaves the document unchanged.
        /// </summary>
        public void ReplaceMeta(XElement r)
        {
            if (r == null)
            {
                MetaRoot = null;
                return;
            }
            // The XmlClone result is inserted rather than r itself.
            r = r.XmlClone();
            Root.AssureNamespace("ralrarex", RalrarexNamespace);
            Root.AssureNamespace("mc", McNamespace);
            Root.AssureIgnorable("ralrarex");
            // Adding the new element after the old one and then removing the old one keeps the
            // Meta element at the same position among its siblings.
            if (MetaRoot != null)
            {
                MetaRoot.AddAfterSelf(r);
                MetaRoot.Remove();
                MetaRoot = r;
            }
            else
            {
                // With no Meta element yet, the copy goes to position 0 under the root; MetaRoot
                // is not updated in this branch.
                Root.InsertAt(0, r);
            }
        }

        /// <summary>
        /// Yields every Image descendant first, then every Hyperlink descendant.
        /// </summary>
        public override IEnumerable<XElement> EnumrateLinkedElements()
        {
            foreach (XElement el in Root.XDescendants("Image"))
            {
                yield return el;
            }
            foreach (XElement el in Root.XDescendants("Hyperlink"))
            {
                yield return el;
            }
        }


        /// <summary>
        /// Rebuilds the "&lt;Root&gt;.Resources" element so it holds only one merged dictionary
        /// pointing at url, written relative to BaseFolder.
        /// </summary>
        public void SetResourceDictionaryLink(IUrl url)
        {
            string n = "{0}.Resources".Fmt(Root.Name.LocalName);
            var res = Root.AcquireHeadElement(n);
            // Clears earlier resources so repeated calls do not pile up dictionaries.
            res.ReplaceNodes();
            var rd = res.AcquireElement("ResourceDictionary");
            var mg = rd.AcquireElement("ResourceDictionary.MergedDictionaries");
            var rdi = mg.AcquireElement("ResourceDictionary");
            rdi.SetAttributeValue("Source", url.ToRelative(this.BaseFolder));
        }


        /// <summary>
        /// Like SetResourceDictionaryLink, but copies the dictionary's XML into the document
        /// instead of linking to it.
        /// </summary>
        public void SetResourceDictionary(IUrl url)
        {
            string n = "{0}.Resources".Fmt(Root.Name.LocalName);
            var res = Root.AcquireHeadElement(n);
            res.ReplaceNodes();
            var doc = FileSystem.Default.ReadDocument(url);
            var src = doc.Root;
            // The root is detached from the loaded document before it is added here.
            src.Remove();
            res.Add(src);
        }

        /// <summary>
        /// Wraps a XAML fragment in a root named after T, adds the standard namespaces plus any
        /// given ones, and parses it; the cast throws if the parsed object is not a T.
        /// </summary>
        public static T ParseContent<T>(string xaml, params string[] namespaces)
            where T : class
        {
            XamlFile doc = new XamlFile(typeof(T).Name, xaml, namespaces);
            T res = (T)XamlReader.Parse(doc.Root.ToString());
            return res;
        }
    }

    /// <summary>
    /// XAML file whose root element is named after the WPF element type T and whose parsed object
    /// is kept in Content.
    /// </summary>
    public abstract class XamlGenericFile<T> : XamlFile
          where T : FrameworkElement
    {
        public T Content
        {
            get; set;
        }
        public override string RootTag
        {
            get
            {
                return typeof(T).Name;
            }
        }
        public XamlGenericFile() : this(null, null) { }
        public XamlGenericFile(string root) : this(root, null) { }
        public XamlGenericFile(string root, string content)
            : base(root, content)
        {


        }
        public XamlGenericFile(XDocument root) : base(root) { }
        /// <summary>
        /// Reparses from the source only when an object was already loaded; errors are swallowed by
        /// TryLoadInternal.
        /// </summary>
        protected override void OnReloaded()
        {
            if (Content != null)
            {
                TryLoadInternal();
            }
        }

        /// <summary>
        /// Returns the exception from LoadInternal instead of throwing it, or null on success.
        /// </summary>
        public Exception TryLoadInternal()
        {
            try
            {
                LoadInternal();
            }
            catch (Exception x)
            {
                return x;
            }
            return null;
        }
        /// <summary>
        /// Parses the file at SourceUrl, stores the result in Content and returns it.
        /// </summary>
        public T LoadInternal()
        {
            using (var str = FileSystem.Default.OpenFile(this.SourceUrl))
            {
                var cx = new ParserContext();
                // ParserContext.BaseUri is how relative URIs in the XAML get resolved; it is set
                // only for files outside a zip.
                if (!this.SourceUrl.IsWithinZipFile)
                    cx.BaseUri = this.SourceUrl.ToSystemUri();
                cx.XamlTypeMapper = System.Windows.Markup.XamlTypeMapper.DefaultMapper;
                object obj = XamlReader.Load(str, cx);
                this.Content = (T)obj;
                return this.Content;
            }
        }
        /// <summary>
        /// Replaces Document with XamlWriter's serialization of Content, discarding any XML the
        /// writer does not reproduce.
        /// </summary>
        public void UnparseInternal()
        {
            string x = XamlWriter.Save(Content);
            Document = XDocument.Parse(x);
        }

        /// <summary>
        /// Parses the in-memory Document into Content. When the root declares either of the two
        /// namespace values below, those references are first rewritten to the standard
        /// presentation namespace.
        /// </summary>
        public T SaveToInternal()
        {
            bool wpfhack = false;
            foreach (var attr in this.Document.Root.Attributes())
            {
                if (attr.Value == @"clr-namespace:System.Windows.Controls;assembly=System.Windows.Controls.Toolkit")
                {
                    attr.Value = XamlFile.XamlNamespace;
                    wpfhack = true;
                }
                else if (attr.Value == "http://schemas.microsoft.com/winfx/2006/xaml/presentation/toolkit")
                {
                    attr.Value = XamlFile.XamlNamespace;
                    wpfhack = true;
                }
            }

            if (wpfhack)
            {
                // Renames elements and rewrites attribute values in the same two namespaces
                // throughout the tree.
                foreach (var n in this.Document.Root.Descendants())
                {
                    if (n.Name.NamespaceName == @"clr-namespace:System.Windows.Controls;assembly=System.Windows.Controls.Toolkit")
                    {
                        n.Name = XName.Get(n.Name.LocalName, XamlFile.XamlNamespace);
                    }
                    foreach (var attr in n.Attributes())
                    {
                        if (attr.Value == @"clr-namespace:System.Windows.Controls;assembly=System.Windows.Controls.Toolkit")
                        {
                            attr.Value = XamlFile.XamlNamespace;
                        }
                        else if (attr.Value == "http://schemas.microsoft.com/winfx/2006/xaml/presentation/toolkit")
                        {
                            attr.Value = XamlFile.XamlNamespace;
                        }
                    }
                }
                // ToArray takes a snapshot because each HyperlinkButton is moved into a new
                // TextBlock, renamed Hyperlink, and has its Margin removed.
                foreach (var n in this.Document.Root.XDescendants("HyperlinkButton").ToArray())
                {
                    var tb = n.Parent.AddElement("TextBlock");
                    n.Remove();
                    n.Name = XName.Get("Hyperlink", XamlFile.XamlNamespace);
                    n.SetAttribute("Margin", (string)null);
                    tb.Add(n);
                }
            }

            // Copies the rewritten root into a fresh XamlPageFile document and makes that the
            // current Document.
            if (wpfhack) { 
                var xpf = new XamlPageFile();
                xpf.Document.Root.Add(XElement.Parse(this.Root.ToString()));
            
                this.Document = xpf.Document;
            }
            {
                // This block runs whether or not the rewrite happened.
                using (var str = this.SaveToMemory())
                {
                    var cx = new ParserContext();
                    cx.XamlTypeMapper = System.Windows.Markup.XamlTypeMapper.DefaultMapper;
                    object obj = XamlReader.Load(str, cx);
                    this.Content = (T)obj;
                    return this.Content;
                }
            }
        }
        /// <summary>
        /// Parses the document and, when T is a Page, returns its FlowDocument content. It returns
        /// null for other types or non-FlowDocument content.
        /// </summary>
        public FlowDocument SaveToFlowDocument()
        {
            using (var str = this.SaveToMemory())
            {
                var cx = new ParserContext();

                cx.XamlTypeMapper = System.Windows.Markup.XamlTypeMapper.DefaultMapper;
                if (SourceUrl != null && !SourceUrl.IsWithinZipFile)
                    cx.BaseUri = SourceUrl.ToSystemUri();
                object obj = XamlReader.Load(str, cx);
                T page = (T)obj;
                if (page is Page)
                {
                    Page p = page as Page;
                    // An empty page yields a new FlowDocument holding one empty Paragraph.
                    if (p.Content == null)
                    {
                        var x = new FlowDocument();
                        x.Blocks.Add(new Paragraph());
                        return x;
                    }
                    FlowDocument res = p.Content as FlowDocument;
                    // Detaches the document from the page; a WPF element can have only one logical
                    // parent.
                    p.Content = null;
                    return res;
                }
                return null;
            }
        }


        /// <summary>
        /// Loads Content while handling merged dictionary and image sources itself, resolving them
        /// against SourceUrl's folder through FileSystem.Default.
        /// </summary>
        public void LoadInternalWithPatchedResources()
        {
            Dictionary<int, string> resources = new Dictionary<int, string>();
            Dictionary<string, string> images = new Dictionary<string, string>();
            int i = 0;
            string fx = "{0}.Resources";
            string n = fx.Fmt(RootTag);
            XElement res = Root.LookupPath(new SyncPath("{0}/ResourceDictionary/ResourceDictionary.MergedDictionaries".Fmt(n)));
            if (res != null)
            {
                // i counts every dictionary, with or without Source, so each key matches its
                // MergedDictionaries index: with sources a, none, c the map is {0:a, 2:c}.
                foreach (XElement ri in res.XElements("ResourceDictionary"))
                {
                    string url = ri.GetString("Source");
                    if (url != null)
                    {
                        ri.SetAttributeValue("Source", null);
                        // The Source is removed before parsing so the parser does not load it
                        // itself.
                        resources[i] = url;
                    }
                    i++;
                }
            }
            // img only advances for unnamed images, giving names _Image_0, _Image_1 and so on,
            // which FindName looks up later.
            int img = 0;
            foreach (XElement ix in this.Root.XDescendants("Image"))
            {
                string url = ix.GetString("Source");
                // Images whose Source is "{x:Null}" or absent are left alone.
                if (url != "{x:Null}" && url != null)
                {
                    ix.SetAttributeValue("Source", null);
                    string name = ix.GetString("Name");
                    if (name == null)
                    {
                        name = "_Image_" + (img++);
                        ix.SetAttributeValue("Name", name);
                    }
                    images[name] = url;


                }
            }

            // Parses the stripped document; the loops below patch the resulting objects.
            this.SaveToInternal();
            foreach (var t in resources)
            {
                int k = t.Key;
                // Each dictionary is removed and reinserted at the same index, so the order of the
                // merged dictionaries is preserved.
                var r = this.Content.Resources.MergedDictionaries[k];
                this.Content.Resources.MergedDictionaries.Remove(r);
                var rp = new Url(this.SourceUrl.ToFolder(), t.Value);
                var zip = FileSystem.Default.AcquireZipFile(rp);
                // The zip's cached ResourceDictionary is preferred; the file is parsed only on a
                // cache miss.
                var rd = zip.GetCachedDocument<ResourceDictionary>(rp);
                if (rd == null)
                    using (var s = FileSystem.Default.OpenFile(rp))
                        rd = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(s);
                this.Content.Resources.MergedDictionaries.Insert(k, rd);
            }
            foreach (var t in images)
            {
                var url = new Url(this.SourceUrl.ToFolder(), t.Value);
                // Inside a zip whose inner path starts with "_XamlHelp/", a value beginning with
                // "/" is resolved one folder higher.
                if (this.SourceUrl.Scheme == Url.WithinZipScheme)
                {
                    IUrl sec;
                    var x = this.SourceUrl.ExtractZipFile(out sec);
                    if (x.ToString().StartsWith("_XamlHelp/") && t.Value.StartsWith("/"))
                    {
                        url = new Url(this.SourceUrl.ToFolder().ToFolder(), t.Value);
                    }
                }

                var image = (System.Windows.Controls.Image)this.Content.FindName(t.Key);

                var str = FileSystem.Default.OpenFile(url);


                // The image stream is assigned between BeginInit and EndInit, then the bitmap
                // becomes the named Image's Source.
                BitmapImage bm = new BitmapImage();
                bm.BeginInit();
                bm.StreamSource = str;
                bm.EndInit();
                image.Source = bm;

            }

        }
    }

}
