/*
 * Reads and writes properties addressed by sync paths, with paired begin and end calls bracketing
 * sets and loads.
 */
namespace BELRIDOR.FoundationLibrary
{
	public interface IPropertyHolder
	{
		object LookupProperty(SyncPath path, bool useDefault);
		object GetDefault(SyncPath path);

		bool SetProperty(SyncPath path, object value);
		void BeginSet();
		void EndSet();
		void BeginLoad();
		void EndLoad();
	}
}
