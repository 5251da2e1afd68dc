/*
 * Reports whether a list contains a given file extension.
 */
namespace BELRIDOR.FoundationLibrary
{
	public interface IExtensionList
	{
		bool ContainsExtension(string x);
	}
}
