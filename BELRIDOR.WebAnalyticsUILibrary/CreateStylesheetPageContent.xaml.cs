/*
 * WPF user control whose visible content is defined in its paired XAML markup.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class CreateStylesheetPageContent : UserControl
    {
        public CreateStylesheetPageContent()
        {
            // Builds the control from that markup; named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
