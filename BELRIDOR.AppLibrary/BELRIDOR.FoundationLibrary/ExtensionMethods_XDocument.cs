/*
 * Formats an XDocument as indented XML with each attribute on its own line. Also deep-copies a
 * document by parsing it again through its own reader.
 */
namespace BELRIDOR.FoundationLibrary
    {
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    public static class ExtensionMethods_XDocument
        {
        public static string ToPrettyString(this XDocument self)
            {
            var m = new StringBuilder();
            var s = new XmlWriterSettings();
            // Output goes into a StringBuilder, so the text is UTF-16 whatever encoding the
            // declaration names.
            s.Encoding = Encoding.Unicode;
            s.NewLineOnAttributes = true;
            s.Indent = true;

            using (XmlWriter w = XmlWriter.Create (m, s))
                {
                self.Save (w);
                }

            return m.ToString();
            }

        public static XDocument XmlClone (this XDocument self)
            {
            // The copy is a new tree built from the reader's node stream, so editing it leaves the
            // source untouched.
            return XDocument.Load (self.CreateReader());
            }
        }
    }
