using System.IO;

namespace BELRIDOR.FoundationLibrary
{
	public interface IResourceManager
	{
		/// <summary>
		/// Existence can be checked without opening a stream.
		/// </summary>
		Stream GetResourceStream (IUrl url);
		bool DoesResourceStreamExist (IUrl url);
	}
}
