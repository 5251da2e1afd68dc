/*
 * Wraps an XDocument as a BaseFile that loads from a URL, stream, reader or persistent setting and
 * saves as UTF-8 XML. Its link passes walk Root and its descendants, reading the LinkAttributes
 * names as attributes and the LinkExtendedAttributes names as extended properties. They then make
 * file links relative, make scheme-less links absolute, list resolved links or remap them through
 * a dictionary. Root is an explicitly set element or else Document.Root; assigning Document clears
 * that override and runs the virtual Cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;


namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// Link passes, link enumeration and occurrence counting all start from Root, so after Root is
    /// set to some element they see only that subtree.
    /// </summary>
    public class XmlFile : BaseFile
    {
        private XDocument _mDocument;
        /// <summary>
        /// Optional override for Root; null means Root falls back to Document.Root. Every path that
        /// replaces the document resets it, so Root never returns an element from an old tree.
        /// </summary>
        private XElement _mSetRoot;
        private string _mRootTag;

        /// <summary>
        /// Subclasses override these two lists to change which names count as links in every pass.
        /// </summary>
        public virtual string[] LinkAttributes => smDefaultLinkAttributes;
        public virtual string[] LinkExtendedAttributes => smDefaultLinkExtendedAttributes;

        /// <summary>
        /// The defaults are static arrays shared by all instances, so editing one in place changes
        /// link handling for every XmlFile that does not override the properties.
        /// </summary>
        private static string[] smDefaultLinkAttributes = new string[] { "Link", "href", "src" };
        private static string[] smDefaultLinkExtendedAttributes = new string[] { "NextPageLink" };

        /// <summary>
        /// Yields Root and then each descendant in document order; Root must be non-null because
        /// Descendants is called on it.
        /// </summary>
        public virtual IEnumerable<XElement> EnumrateLinkedElements()
        {
            yield return Root;

            foreach (XElement el in Root.Descendants())
            {
                yield return el;
            }
        }

        /// <summary>
        /// Rewrites each file-scheme link as a path relative to uf and returns how many values
        /// changed; any other scheme, including the empty scheme of relative links, is left as is.
        /// </summary>
        public override Int32 MakeRelativeLinks(IUrl uf)
        {
            Int32 ct = 0;
            foreach (XElement ex in this.EnumrateLinkedElements())
            {
                foreach (String atr in this.LinkAttributes)
                {
                    var link = ex.GetString(atr);
                    if (link.IsNull()) continue;
                    if (link.StartsWith("{")) continue;
                    Url url = new Url(link);
                    if (url.Scheme != "file") continue;
                    IUrl rel = url.ToRelativeFile(uf);
                    ex.SetAttributeValue(atr, rel.ToString());
                    ct++;
                }

                // Patch extended props (e. g. Concepts, NextPageLink etc.)

                String tag = ex.GetString("Tag");
                // Extended properties are only read on elements with a Tag attribute, and unlike
                // attributes their values are not checked for a leading brace.
                if (tag != null)
                {
                    foreach (String epropname in this.LinkExtendedAttributes)
                    {
                        var link = ex.GetExtendedProperty(epropname);
                        if (link.IsNull()) continue;
                        Url url = new Url(link);
                        if (url.Scheme != "file") continue;
                        IUrl rel = url.ToRelativeFile(uf);
                        ex.SetExtendedProperty(epropname, rel.ToString());
                        ct++;
                    }
                }
            }

            return ct;
        }

        /// <summary>
        /// Inverse of MakeRelativeLinks: only scheme-less values are resolved against uf, so a link
        /// that already has any scheme is never touched.
        /// </summary>
        public override Int32 MakeAbsoluteLinks(IUrl uf)
        {
            Int32 ct = 0;
            foreach (XElement ex in this.EnumrateLinkedElements())
            {
                foreach (String atr in this.LinkAttributes)
                {
                    var link = ex.GetString(atr);
                    if (link.IsNull()) continue;
                    if (link.StartsWith("{")) continue;
                    Url url = new Url(link);
                    if (url.Scheme != "") continue;
                    IUrl rel = url.ToResolved(uf);
                    ex.SetAttributeValue(atr, rel.ToString());
                    ct++;
                }

                // Patch extended props (e. g. Concepts, NextPageLink etc.)
                String tag = ex.GetString("Tag");
                if (tag != null)
                {
                    foreach (String epropname in this.LinkExtendedAttributes)
                    {
                        var link = ex.GetExtendedProperty(epropname);
                        if (link.IsNull()) continue;
                        Url url = new Url(link);
                        if (url.Scheme != "") continue;
                        IUrl rel = url.ToResolved(uf);
                        ex.SetExtendedProperty(epropname, rel.ToString());
                        ct++;
                    }
                }
            }

            return ct;
        }

        /// <summary>
        /// Sums the single-value overload, which returns 0 or 1, over every attribute and extended
        /// property; here extended properties are tried whether or not the element has a Tag.
        /// </summary>
        public override Int32 PatchLinks(IDictionary<IUrl, IUrl> map)
        {
            Int32 ct = 0;
            foreach (XElement ex in this.EnumrateLinkedElements())
            {
                // Patch regular attributes

                foreach (String propname in this.LinkAttributes)
                {
                    ct += this.PatchLinks(map, ex, propname, false);
                }

                // Patch extended props (e. g. Concepts, NextPageLink etc.)

                foreach (String propname in this.LinkExtendedAttributes)
                {
                    ct += this.PatchLinks(map, ex, propname, true);
                }
            }

            return ct;
        }

        /// <summary>
        /// The value is resolved against SourceUrl and cut to its path so a query or fragment
        /// cannot stop a key match. An exact key is tried first, then each enclosing folder from
        /// the nearest upward.
        /// </summary>
        protected Int32 PatchLinks(IDictionary<IUrl, IUrl> map, XElement el, String prop, bool extendedProp)
        {
            Int32 ct = 0;

            String link = null;
            if (extendedProp) link = el.GetExtendedProperty(prop);
            else link = el.GetString(prop);

            if (link.IsNull()) return 0;
            if (link.StartsWith("{")) return 0;

            Url url = new Url(link);
            IUrl ifile = url.ToResolved(this.SourceUrl).ToPathOnly();

            // try full match

            IUrl repl;
            if (map.TryGetValue(ifile, out repl))
            {
                // patch leading part of URL to replace

                Url aos = repl.ToUrl();
                // The original query and fragment replace any on the mapped value, so an anchor
                // such as #intro survives the remap.
                aos.Query = url.Query;
                aos.Fragment = url.Fragment;

                IUrl abs = aos;
                // A link that was relative is written back relative to SourceUrl; an absolute one
                // gets the absolute replacement.
                if (url.IsRelative) abs = aos.ToRelativeFile(this.SourceUrl);

                if (extendedProp) el.SetExtendedProperty(prop, abs.ToString());
                else el.SetAttributeValue(prop, abs.ToString());
                ct++;
                return ct;
            }

            // try prefix match

            for (IUrl dir = ifile.ToFolder(); !dir.IsEmpty; dir = dir.ToFolder())
            {
                // The climb ends when ToFolder yields an empty URL; the first folder found, which
                // is the deepest, wins and the break stops the loop.
                if (map.TryGetValue(dir, out repl))
                {
                    // Unlike the exact-match branch, this result is written as ToReplacedPrefix
                    // returns it, with no re-relativising.
                    Url surl = ifile.ToReplacedPrefix(dir, repl);
                    surl.Query = url.Query;
                    surl.Fragment = url.Fragment;
                    if (extendedProp)
                    {
                        el.SetExtendedProperty(prop, surl.ToString());
                    }
                    else
                    {
                        el.SetAttributeValue(prop, surl.ToString());
                    }
                    ct++;
                    break;
                }
            }

            return ct;
        }


        /// <summary>
        /// Lazily yields each link resolved against SourceUrl, with Tag set to the attribute or
        /// property name it came from; the same brace and Tag rules as the rewriting passes apply.
        /// </summary>
        public IEnumerable<IUrl> EnumerateLinks(XElement el)
        {
            foreach (String atr in this.LinkAttributes)
            {
                var link = el.GetString(atr);
                if (link.IsNull()) continue;
                if (link.StartsWith("{")) continue;
                Url url = new Url(link);
                var res = url.ToResolved(this.SourceUrl).ToUrl();
                res.Tag = atr;
                yield return res;
            }

            // Enumerate extended props (e. g. Concepts, NextPageLink etc.)

            String tag = el.GetString("Tag");
            if (tag != null)
            {
                foreach (String epropname in this.LinkExtendedAttributes)
                {
                    var link = el.GetExtendedProperty(epropname);
                    if (link.IsNull()) continue;
                    Url url = new Url(link);
                    var res = url.ToResolved(this.SourceUrl).ToUrl();
                    res.Tag = epropname;
                    yield return res;
                }
            }
        }

        public IEnumerable<IUrl> EnumerateLinks()
        {
            foreach (XElement el in EnumrateLinkedElements())
            {
                foreach (IUrl link in this.EnumerateLinks(el))
                {
                    yield return link;
                }
            }
        }

        public Boolean NewLineOnAttributes { get; set; }
        public Boolean Indent { get; set; }

        /// <summary>
        /// TryLoadFromPersistent sets this before loading, so it holds the path even when the load
        /// fails.
        /// </summary>
        public String PersistentPath { get; set; }

        public XmlFile XmlBackend => this;

        /// <summary>
        /// Constructors assign through this setter, so an override of Cache runs before the
        /// subclass constructor body and cannot rely on anything that body sets.
        /// </summary>
        public XDocument Document
        {
            get { return _mDocument; }
            set
            {
                _mDocument = value;
                _mSetRoot = null;
                Cache();
            }
        }

        public XElement Root
        {
            get
            {
                if (_mSetRoot != null) return _mSetRoot;
                else if (this.Document == null) return null;
                else return this.Document.Root;
            }
            set
            {
                _mSetRoot = value;
            }
        }

        public virtual string RootTag => "Root";

        protected String UsedRootTag => _mRootTag != null ? _mRootTag : this.RootTag;

        public XElement Element => Root; // alias for Explorer

        #region "Constructors"

        public XmlFile()
        {
            this.Indent = true;
            Document = GenerateNewDocument();
        }

        public XmlFile(XDocument doc)
        {
            this.Indent = true;
            this.Document = doc;
        }

        public XmlFile(String root)
        {
            this.Indent = true;
            _mRootTag = root;
            Document = GenerateNewDocument();
        }

        public XmlFile(String root, String bodyXml, params string[] namespaces)
        {
            this.Indent = true;
            _mRootTag = root;
            Document = GenerateNewDocument(this.UsedRootTag, bodyXml, namespaces);
        }

        /// <summary>
        /// Default new document generation when none given
        /// (calls specialized version)
        /// </summary>
        /// <returns>The new document.</returns>
        protected XDocument GenerateNewDocument()
        {
            return GenerateNewDocument(this.UsedRootTag, null, new string[] { });
        }

        /// <summary>
        /// Specialized part. Override to generate different new documents. 
        /// </summary>
        /// <param name="root">Root tag of xml file</param>
        /// <param name="body">Body content of xml file</param>
        /// <param name="namespaces">String array of namespaces</param>
        /// <returns>The new document.</returns>
        protected virtual XDocument GenerateNewDocument(string root, string body,
            params string[] namespaces)
        {
            // root becomes an XName, so it must be a local name or in {uri}local form, and a
            // prefix such as a:b throws. body, when given, must parse as one element.
            XElement rootElement = new XElement(root);

            // assure namespaces added
            StringList sl;
            foreach (String ns in namespaces)
            {
                // Each entry is split at an equals sign and both parts are used, so every entry
                // needs two parts.
                sl = new StringList(ns, StringParseMethod.EqualSign);
                rootElement.AssureNamespace(sl[0], sl[1]);
            }

            // parse body content xml and add

            if (!body.IsNull()) rootElement.Add(XElement.Parse(body));

            // crate document containing root element

            XDocument doc = new XDocument(rootElement);

            return doc;
        }

        /// <summary>
        /// Builds the root as text: namespace entries are appended verbatim, so each must be a
        /// complete attribute, and neither tag nor body is escaped. For tag Root, entry xmlns:a="u"
        /// and body &lt;x/&gt;, the result is &lt;Root xmlns:a="u"&gt;&lt;x/&gt;&lt;/Root&gt;.
        /// </summary>
        public static string CreateRootElement(string tag, string bodyXml,
            params string[] namespaces)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // open root tag

            sb.Append("<");
            sb.Append(tag);

            // generate namespace abbreviations

            foreach (String ns in namespaces)
            {
                sb.Append(" ");
                sb.Append(ns);
            }

            sb.Append(">");

            // some content

            if (!bodyXml.IsNull()) sb.Append(bodyXml);

            // close root tag

            sb.Append("</");
            sb.Append(tag);
            sb.Append(">");

            return sb.ToString();
        }

        #endregion

        public XElement AquireMetaRoot()
        {
            return this.Root.AcquireElement("ralrarex:Meta");
        }

        /// <summary>
        /// Reads only up to the first element and returns its qualified name, prefix included.
        /// Relative URLs, missing local files and any exception give null.
        /// </summary>
        public static String TryGetRootTag(IUrl uf)
        {
            if (uf.IsRelative) return null;
            if (uf.IsLocalFile && !uf.DoesFileExist()) return null;

            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                settings.IgnoreProcessingInstructions = true;

                using (XmlReader reader = XmlReader.Create(uf.ToSystemUri().ToString(), settings))
                {
                    // Move to the root element.
                    reader.MoveToContent();
                    if (reader.Name != null) return reader.Name;
                }
            }
            catch (Exception) { return null; }

            return null;
        }

        /// <summary>
        /// Builds the clone through the runtime type's public constructor taking an XDocument, so a
        /// subclass without one makes GetConstructor return null and Invoke fail. Only the document
        /// is copied, not the Root override, PersistentPath or writer settings.
        /// </summary>
        public override BaseFile Clone()
        {
            XDocument mem = this._mDocument.Document.XmlClone();
            System.Reflection.ConstructorInfo cinfo = this.GetType().GetConstructor(new Type[] { typeof(XDocument) });
            XmlFile clone = (XmlFile)cinfo.Invoke(new Object[] { mem });
            return clone;
        }

        /// <summary>
        /// Returns false when nothing is stored under path or when Load throws; the exception is
        /// swallowed.
        /// </summary>
        public bool TryLoadFromPersistent(String path)
        {
            this.PersistentPath = path;
            String xml = PersistentSettings.Shared.GetString(path, null);
            if (xml.IsNull()) return false;
            try
            {
                this.Load(xml);
            }
            catch (Exception) { return false; }
            return true;
        }

        public void SaveToPersistent(String path)
        {
            var xml = this.SaveToString();
            PersistentSettings.Shared.Set(path, xml);
        }

        #region BaseFile Methods

        /// <summary>
        /// The Load1 overloads assign _mDocument directly, bypassing the Document setter, so they
        /// do not run Cache.
        /// </summary>
        protected override void Load1()
        {
            _mSetRoot = null;
            this._mDocument = FileSystem.Default.ReadDocument(this.SourceUrl);
        }

        protected override void Load1(Stream strm)
        {
            // Seekable streams are rewound so the whole stream is read. The reader is created with
            // default settings and does not close the stream, which stays with the caller.
            if (strm.CanSeek) strm.Position = 0;
            using (XmlReader rdr = System.Xml.XmlReader.Create(strm))
            {
                _mDocument = XDocument.Load(rdr);
                _mSetRoot = null;
            }
        }

        protected override void Load1(TextReader ls)
        {
            using (XmlReader rdr = System.Xml.XmlReader.Create(ls))
            {
                _mDocument = XDocument.Load(rdr);
                _mSetRoot = null;
            }
        }

        /// <summary>
        /// Load Xml from XmlReader
        /// </summary>
        /// <param name="lr">XmlReader to read from</param>
        /// <remarks>
        /// Not thread safe!
        /// </remarks>
        public void Load(XmlReader lr)
        {
            // Unlike the Load1 overloads, this path calls CacheRoot after replacing the document.
            _mDocument = XDocument.Load(lr);
            _mSetRoot = null;
            this.CacheRoot();
        }

        /// <summary>
        /// The writer is disposed before the file stream, so all output is flushed before the file
        /// closes; Encoding.UTF8 makes it emit a byte-order mark.
        /// </summary>
        protected override void Save1(IUrl url)
        {
            using (var fs = FileSystem.Default.OpenFileForWriting(url))
            {
                var wsetting = new XmlWriterSettings();
                wsetting.Encoding = System.Text.Encoding.UTF8;
                wsetting.NewLineOnAttributes = this.NewLineOnAttributes;
                wsetting.Indent = this.Indent;

                using (var writer = System.Xml.XmlWriter.Create(fs, wsetting))
                {
                    _mDocument.Save(writer);
                }
            }
        }

        public MemoryStream SaveToMemory()
        {
            this.Uncache();
            var ms = new MemoryStream();
            var wsetting = new XmlWriterSettings();
            wsetting.Encoding = System.Text.Encoding.UTF8;
            wsetting.NewLineOnAttributes = this.NewLineOnAttributes;
            wsetting.Indent = this.Indent;

            // Disposing the writer before rewinding leaves every byte in ms, which the caller gets
            // at position 0 and must dispose.
            using (var writer = System.Xml.XmlWriter.Create(ms, wsetting))
            {
                _mDocument.Save(writer);
            }
            ms.Flush();
            ms.Position = 0;
            return ms;
        }

        public String SaveToString()
        {
            var ms = SaveToMemory();
            // StreamReader detects and drops the byte-order mark; disposing it also disposes the
            // memory stream.
            using (StreamReader sr = new StreamReader(ms))
            {
                return sr.ReadToEnd();
            }
        }

        public void RaisePropertyChangedEvent(string propname)
        {
            // nop, since not a depentency object
        }

        // FindReplaceable interface

        protected override Int32 CountOccurrences1(IFindTextSource ls)
        {
            // Searches text, CDATA and attribute values under Root, never names. Text nodes are
            // matched on ToString, which escapes entities and keeps CDATA delimiters, while
            // attributes are matched on their unescaped Value.
            Int32 ct = 0;

            foreach (XNode node in this.Root.DescendantNodesAndSelf())
            {
                if (node is XText || node is XCData)
                {
                    ct += ls.Count(node.ToString());
                }
                else if (node is XElement)
                {
                    foreach (XAttribute att in (node as XElement).Attributes())
                    {
                        ct += ls.Count(att.Value);
                    }
                }
            }

            return ct;
        }

        #endregion
    }

}
