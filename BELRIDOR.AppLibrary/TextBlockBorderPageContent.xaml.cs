/*
 * Backs a WPF user control whose content comes from its markup, loaded once by InitializeComponent
 * at construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class TextBlockBorderPageContent : UserControl
    {
        public TextBlockBorderPageContent()
        {
            InitializeComponent();
        }
    }
}
