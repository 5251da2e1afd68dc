// Stand-in for the mshtml COM interop assembly (Microsoft.mshtml): only the member BELRIDOR's
// callers use (display).
namespace mshtml
{
	public interface IHTMLStyle
	{
		string display { get; set; }
	}
}
