/*
 * Backs a WPF user control whose constructor only builds its markup-defined element tree via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class ParagraphChromePageContent : UserControl
    {
        public ParagraphChromePageContent()
        {
            InitializeComponent();
        }
    }
}
