/*
 * Wraps a XAML document whose root element is a StackPanel and exposes that root's Title attribute
 * as a property. Construction from root and content strings or from an XDocument is handled by
 * XamlGenericFile.
 */
using System.Text;
using System.Xml.Linq;

using BELRIDOR.FoundationLibrary;

using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
    {
    public class XamlSilverlightPageFile : XamlGenericFile<Panel>
        {
        public Panel Panel { get; private set; }

        public string Title
            {
            get
                {
                // Reads the root's Title attribute with null as the fallback; the setter writes
                // the value back onto the root.
                return Root.GetString("Title", null);
                }

            set
                {
                Root.SetAttributeValue("Title", value);
                }
            }

        public override string RootTag
            {
            get
                {
                return "StackPanel";
                }
            }

        public XamlSilverlightPageFile()
            : this(null, null)
            {
            }

        public XamlSilverlightPageFile(string root, string content)
            : base(root, content)
            {
            }

        public XamlSilverlightPageFile(XDocument doc)
            : base(doc)
            {
            }

        /// <summary>
        /// Cache is overridden with an empty body, so this type caches nothing of its own.
        /// </summary>
        protected override void Cache()
            {
            }
        }
    }
