/*
 * A WPF user control with no logic of its own beyond loading its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class CreateTeldedorAccountPageContent : UserControl
    {
        public CreateTeldedorAccountPageContent()
        {
            this.InitializeComponent();
        }
    }
}
