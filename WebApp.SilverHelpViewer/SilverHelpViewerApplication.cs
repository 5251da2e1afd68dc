/*
 * Application class that fills in the shared program titles and version when constructed and
 * returns a Page as the root visual.
 */
using System.Windows;

namespace WebApp.SilverHelpViewer
{
    public class SilverHelpViewerApplication : global::BELRIDOR.AppLibrary.SilverlightApplication
    {
        public SilverHelpViewerApplication()
        {

            BELRIDOR.FoundationLibrary.GlobalVariables.ProgramShortTitle = "Silverlight Viewer";
            BELRIDOR.FoundationLibrary.GlobalVariables.ProgramTitle = "NorreVel Silverlight Viewer";
            BELRIDOR.FoundationLibrary.GlobalVariables.ProgramVersion = "V1 (Beta)";
        }

        protected override UIElement CreateRootVisual()
        {
            // Each call builds a new Page and, with it, a new HelpLoader.
            return new Page();
        }
    }
}
