/*
 * Code-behind for a user control whose constructor only loads the content defined in its XAML and
 * adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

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
