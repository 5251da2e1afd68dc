/*
 * WPF user control whose only code loads its markup-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for NewResourcePageContent.xaml
    /// </summary>
    public partial class NewResourcePageContent : UserControl
    {
        public NewResourcePageContent()
        {
            // Creates the XAML-declared elements; named element fields stay null until it runs.
            InitializeComponent();
        }
    }
}
