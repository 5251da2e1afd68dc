/*
 * A WPF user control whose content all comes from its markup.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Markup;

namespace BELRIDOR.AppLibrary
{
    public partial class StyleSelectorPageContent : UserControl {
        public StyleSelectorPageContent()
        {
            // Builds the markup content; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
