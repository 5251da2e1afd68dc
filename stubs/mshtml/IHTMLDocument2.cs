// Stand-in for the mshtml COM interop assembly (Microsoft.mshtml): only the members BELRIDOR's
// callers use (the document's links).
namespace mshtml
{
	public interface IHTMLDocument2
	{
		IHTMLElementCollection links { get; }
	}
}
