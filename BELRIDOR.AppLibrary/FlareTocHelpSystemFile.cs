/*
 * Fills a WPF item collection with TocTreeViewItem nodes built from nested TocEntry elements,
 * recursing so the tree mirrors the XML nesting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class FlareTocHelpSystemFile : HelpSystemFile
    {

        public void LoadToc(XElement src, System.Windows.Controls.ItemCollection root)
        {
            foreach (XElement one in src.XElements("TocEntry"))
            {
                // An entry without a Title gets an empty header.
                var title = one.GetString("Title", "");

                // Link is resolved against RootFolder and SourceUrl; when absent the item keeps a
                // null Link and only title and tag assignment are skipped.
                var link = (Url)one.GetRootUrl("Link", this.RootFolder, this.SourceUrl);
                if (link != null)
                {
                    link.Title = title;
                    link.Tag = one;
                }
                var item = new TocTreeViewItem();
                item.Header = title;
                item.SourceNode = one;
                item.Link = link;
                item.MarkAsNew = one.GetBool("MarkAsNew", false);
                root.Add(item);
                // Recurses into this entry's own TocEntry children, adding them under the new
                // item.
                LoadToc(one, item.Items);
            }
        }
    }
}
