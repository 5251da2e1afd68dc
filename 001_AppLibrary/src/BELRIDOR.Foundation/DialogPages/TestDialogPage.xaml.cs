using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.Utilities;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for TestDialogPage.xaml
    /// </summary>
    public partial class TestDialogPage : UserControl
    {
        public TestDialogPage()
        {
            InitializeComponent();
        }
    }
}
