// Stand-in for the mshtml COM interop assembly (Microsoft.mshtml): the element collection the
// callers enumerate (IHTMLDocument2.links).
using System.Collections;

namespace mshtml
{
	public interface IHTMLElementCollection : IEnumerable
	{
	}
}
