/*
 * Gives an implementer a settable untyped Tag, matching the one WPF elements already have.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
  public interface ITagValueHolder
  {
    object Tag
    {
      get;
      set;
    }
  }
}
