/*
 * FrameworkPropertyHolder that also carries an XElement and implements IXElementHolder. The
 * constructor stores the given element, and Element can be replaced later.
 */
using System.Windows;
using Colors = System.Windows.Media.Colors;
using CommandManager = System.Windows.Input.CommandManager;
using System.Windows.Media;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class XElementPropertyHolder : FrameworkPropertyHolder, IXElementHolder
	{
		public XElement Element { get; set; }

		public XElementPropertyHolder(XElement el)
		{
			this.Element = el;
		}
	}
}
