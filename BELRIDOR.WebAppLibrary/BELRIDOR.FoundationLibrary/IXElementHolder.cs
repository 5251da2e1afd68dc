/*
 * Exposes the XML element that an object wraps.
 */
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary
{
	public interface IXElementHolder
	{
		XElement Element {get;}
	}
}
