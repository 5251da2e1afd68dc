/*
 * Code-behind for a WPF user control whose content comes from its XAML markup.
 */
namespace BELRIDOR.AppLibrary {
    using System.Windows;
    using System.Windows.Controls;

    public partial class PickColorPageContent: UserControl {
        public PickColorPageContent() {
            this.InitializeComponent();
        }
    }
}
