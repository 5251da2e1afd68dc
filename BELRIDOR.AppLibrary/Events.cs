using System.Windows;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Routed events shared by the library's controls.
	/// </summary>
	public static class Events
	{
		/// <summary>
		/// Raised by a list or tree about to start a drag, so that its owner can supply the data to drag.
		/// </summary>
		public static readonly RoutedEvent PrepareDragEvent = EventManager.RegisterRoutedEvent("PrepareDrag", RoutingStrategy.Bubble, typeof(PrepareDragRoutedEventHandler), typeof(Events));

		/// <summary>
		/// Raises the bubbling PrepareDrag event from source and returns the args, so the caller
		/// reads what the handlers filled in.
		/// </summary>
		public static PrepareDragEventRoutedEventArgs RaisePrepareEvent(UIElement source)
		{
			var args = new PrepareDragEventRoutedEventArgs(PrepareDragEvent, source);
			source.RaiseEvent(args);
			return args;
		}
	}
}
