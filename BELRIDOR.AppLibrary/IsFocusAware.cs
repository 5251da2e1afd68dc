/*
 * Single call that selects an implementer's primary element.
 */
namespace BELRIDOR.AppLibrary
{
  public interface IsFocusAware
  {
    void SelectPrimary();
  }
}
