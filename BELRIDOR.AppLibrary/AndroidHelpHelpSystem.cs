/*
 * Derives a help system from XamlHelpHelpSystem and passes its UIElement straight to the base
 * constructor, adding no behaviour.
 */
namespace BELRIDOR.AppLibrary {
    using BELRIDOR.FoundationLibrary;
    using System.Windows;
    ///////////////////////////////////////////////////////////////////////////////////////////

    public class AndroidHelpHelpSystem : XamlHelpHelpSystem {
        public AndroidHelpHelpSystem(UIElement c) : base(c) {
        }
    }
    
}
