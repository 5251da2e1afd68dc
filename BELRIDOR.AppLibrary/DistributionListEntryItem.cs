using System.Xml.Linq;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// One entry (a participant) of a DistributionListFile.
    /// </summary>
    public class DistributionListEntryItem
    {
        public XElement Element { get; private set; }

        /// <summary>
        /// Keeps the element passed in, so edits to Element change its own tree.
        /// </summary>
        public DistributionListEntryItem(XElement el)
        {
            Element = el;
        }
    }
}
