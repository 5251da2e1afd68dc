// Stand-in for the mshtml COM interop assembly (Microsoft.mshtml, the Internet Explorer HTML
// document object model): only the members BELRIDOR's callers use (CustomWebBrowser,
// CustomFrame). It lets the code compile where the interop assembly is not to be had; it does not
// wrap a live browser document, so a cast of a WebBrowser's Document to it gives null.
namespace mshtml
{
	public class HTMLDocumentClass
	{
		public string nameProp { get { return ""; } }

		public string IHTMLDocument4_get_URLUnencoded()
		{
			return "";
		}
	}
}
