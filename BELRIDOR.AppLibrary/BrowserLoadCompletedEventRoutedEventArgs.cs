/*
 * Wraps the WPF NavigationEventArgs of a finished browser load in a routed event, so that handlers
 * reached through event routing can read the original navigation data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using BELRIDOR.FoundationLibrary;



namespace BELRIDOR.AppLibrary
{
	public class BrowserLoadCompletedEventRoutedEventArgs : RoutedEventArgs
	{
		#region Proerties

		public NavigationEventArgs SourceArgs { get; set; }

		#endregion
		#region Constructors

		public BrowserLoadCompletedEventRoutedEventArgs(RoutedEvent routedEvent, object source, NavigationEventArgs args)
			: base(routedEvent, source)
		{
			SourceArgs = args;
		}
		#endregion
	}
}
