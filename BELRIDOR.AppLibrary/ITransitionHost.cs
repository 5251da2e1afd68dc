/*
 * Host that navigates to content, reports its actual size and exposes its transition's
 * AnimationFactory.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
  public interface ITransitionHost
  {
    bool Navigate(object x);
    double ActualHeight { get; }
    double ActualWidth { get; }
    AnimationFactory UsedTransition { get; }
  }
}
