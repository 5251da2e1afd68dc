/*
 * WPF user control whose layout and content all come from its XAML markup.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class GreatSelectPageContent : UserControl
    {
        public GreatSelectPageContent()
        {
            // Loads the markup, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
