/*
 * Settable value paired with a settable read-only flag.
 */
namespace BELRIDOR.AppLibrary
{
  public interface IValueHolder
  {
    object SyncValue { get; set; }

    bool IsReadOnly { get; set; }
  }
}
