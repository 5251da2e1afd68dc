/*
 * List view row for an index entry, holding its links, its XML source node and LongTerm; no
 * behaviour.
 */
using System.Windows.Controls;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class IndexListViewItem : ListViewItem
    {
        public IUrlList Links { get; set; }

        public XElement SourceNode { get; set; }

        public string LongTerm { get; set; }
    }
}
