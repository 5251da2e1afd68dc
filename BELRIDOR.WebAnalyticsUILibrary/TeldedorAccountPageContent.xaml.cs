using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class TeldedorAccountPageContent : UserControl
    {
        public TeldedorAccountPageContent()
        {
            // Loads the layout defined in the matching XAML file.
            InitializeComponent();
        }
    }
}
