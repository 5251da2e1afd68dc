/*
 * A WPF user control whose content is defined in its XAML markup.
 */
namespace BELRIDOR.WebAnalyticsUILibrary {
    using System.Windows.Controls;

    /// <summary>
    /// TeldedorLoginPageContent
    /// </summary>
    public partial class TeldedorLoginPageContent : UserControl {

        public TeldedorLoginPageContent() {
            // Loads the XAML-defined content; without this call the control renders empty.
            InitializeComponent();
        }
    }
}
