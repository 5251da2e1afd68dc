/*
 * Holds an XElement given at construction in a property holder that also implements
 * IXElementHolder, exposing it through a read-write Element property.
 */
using System.Windows;
using System.Xml.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class XElementPropertyHolder : FrameworkPropertyHolder, IXElementHolder
        {
        public XElementPropertyHolder(XElement el)
            {
            // Null is stored without a check, and the setter can replace the element later.
            Element = el;
            }

        XElement element;
        public XElement Element
            {
            get { return element; }
            set { element = value; }
            }
        } // class
    } // nms
