/*
 * Tree items for a table of contents that each carry a link, the XML node they were built from and
 * a "new" flag; the browse-sequence subclass adds no members.
 */
using System.Xml.Linq;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TocTreeViewItem : TreeViewItem
    {
        public IUrl Link
        {
            get;
            set;
        }

        public XElement SourceNode
        {
            get;
            set;
        }

        public bool MarkAsNew
        {
            get;
            set;
        }

        public TocTreeViewItem()
        {
        }
    }

    public class BrowseSequenceTocTreeViewItem : TocTreeViewItem
    {
        public BrowseSequenceTocTreeViewItem()
        {
        }
    }
}
