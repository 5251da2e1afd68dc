using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// A menu NewCommand.
    /// </summary>
    public class EditNewCommand : Command
    {
        public EditNewCommand()
        {
            // The ellipsis in the label marks that further input follows before anything is
            // created.
            Text = "New...";
        }
    }

    /// <summary>
    /// Extend RoutedEventArgs to pass a frame name through the command handler
    /// This gives the command controller a way to handle navigation in frames
    /// that are created on the fly
    /// </summary>
    public class BrowserNavigatedEventRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The original navigation event data, kept so handlers can read where the frame navigated.
        /// </summary>
        public System.Windows.Navigation.NavigationEventArgs SourceArgs { get; set; }

        /// <summary>
        /// Pass in the source event and the name of the frame that is wanted.
        /// </summary>
        /// <param name="routedEvent">The routed event.</param>
        /// <param name="source">The source.</param>
        /// <param name="args">The args.</param>
        public BrowserNavigatedEventRoutedEventArgs(System.Windows.RoutedEvent routedEvent, object source, System.Windows.Navigation.NavigationEventArgs args)
            : base(routedEvent, source)
        {
            // Stored as given, so a null args surfaces as a null SourceArgs.
            SourceArgs = args;
        }
    }
}
