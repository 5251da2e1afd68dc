// Stand-in for the mshtml COM interop assembly (Microsoft.mshtml): only the members BELRIDOR's
// callers use (class name, parent element, style).
namespace mshtml
{
	public interface IHTMLElement
	{
		string className { get; }

		IHTMLElement parentElement { get; }

		IHTMLStyle style { get; }
	}
}
