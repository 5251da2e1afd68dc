/*
 * Holds a value together with the path string it is synced by.
 */
namespace BELRIDOR.AppLibrary
{
  public interface ISyncValueHolder
  {
    object SyncValue { get; set; }

    string SyncValuePath { get; set; }
  }
}
