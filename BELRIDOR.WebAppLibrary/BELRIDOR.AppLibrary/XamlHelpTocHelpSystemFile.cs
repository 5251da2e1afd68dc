using System.Text;
using BELRIDOR.FoundationLibrary;
using System.ServiceModel;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// A help system file holding a table of contents.
    /// </summary>
    public class XamlHelpTocHelpSystemFile : HelpSystemFile
    {
        public override string RootTag { get { return "Toc"; } }

        /// <summary>
        /// Recursive: each TocEntry under src becomes an item appended to root, and nested entries
        /// go under that item's Items, as deep as the XML nests.
        /// </summary>
        public void LoadToc(XElement src, ItemCollection root)
        {
            foreach (XElement node in src.XElements("TocEntry"))
            {
                // entry title
                string title = node.GetString("Title", "");

                // entry link url
                Url url = (Url)node.GetResolvedUrl("NavigateUri", SourceUrl);
                // A missing Title defaults to an empty string. When no url resolves, the item gets
                // a null Link, and only a resolved url takes the title and node.
                if (url != null)
                {
                    url.Title = title;
                    url.Tag = node;
                }

                // create entry item and store relevant data into item
                TocTreeViewItem item = new TocTreeViewItem();
                item.Header = title;
                item.SourceNode = node;
                item.Link = url;
                item.MarkAsNew = node.GetBool("MarkAsNew", false);

                // attach this entry to the container provided
                root.Add(item);

                // process child nodes of this entry
                LoadToc(node, item.Items);
            }
        }
    }
}
