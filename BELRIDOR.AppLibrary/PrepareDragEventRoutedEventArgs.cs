using System;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The PrepareDrag event: the handler sets Data to what the drag carries (no drag when it stays null).
	/// </summary>
	public class PrepareDragEventRoutedEventArgs : RoutedEventArgs
	{
		public object Data { get; set; }

		public PrepareDragEventRoutedEventArgs(RoutedEvent routedEvent, object source)
			: base(routedEvent, source)
		{
		}

		/// <summary>
		/// Calls a PrepareDragRoutedEventHandler directly instead of through the base's late-bound
		/// invocation; any other delegate type falls back to the base.
		/// </summary>
		protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
		{
			var handler = genericHandler as PrepareDragRoutedEventHandler;
			if (handler != null)
				handler(genericTarget, this);
			else
				base.InvokeEventHandler(genericHandler, genericTarget);
		}
	}
}
