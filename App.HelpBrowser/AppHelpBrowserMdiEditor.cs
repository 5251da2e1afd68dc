/*
 * Subclass of HelpBrowserMdiEditor that adds no behavior; its constructor and override only call
 * the base.
 */
using BELRIDOR.AppLibrary;
namespace App.HelpBrowser
{
    public class AppHelpBrowserMdiEditor : HelpBrowserMdiEditor
    {
        public AppHelpBrowserMdiEditor() : base()
        {
        }
        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }
    }
}
