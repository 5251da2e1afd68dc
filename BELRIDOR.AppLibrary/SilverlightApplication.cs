using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// An application whose whole user interface is one root visual that its host shows (in Silverlight
    /// the browser plug-in; Application.RootVisual there). At startup it creates the root visual with
    /// CreateRootVisual and keeps it in RootVisual; it opens no window of its own. Its "embedded:$exe$/..."
    /// urls name its own assembly (the application's package), not the host's.
    /// </summary>
    public class SilverlightApplication : CustomApplication
    {
        public UIElement RootVisual { get; private set; }

        public SilverlightApplication()
        {
            GlobalVariables.ApplicationType = ApplicationType.Silverlight;
            GlobalVariables.ApplicationAssembly = GetType().Assembly;
            // The root visual is built at Startup, not in this constructor, so a subclass
            // constructor has finished before CreateRootVisual runs.
            Startup += (sender, e) =>
            {
                MainInitializeComponent();
                RootVisual = CreateRootVisual();
            };
        }

        protected virtual UIElement CreateRootVisual()
        {
            // RootVisual stays null unless a subclass overrides this.
            return null;
        }
    }
}
