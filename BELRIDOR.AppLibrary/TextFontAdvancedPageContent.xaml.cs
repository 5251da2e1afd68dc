/*
 * Code-behind of a user control; its constructor builds the XAML-declared content.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class TextFontAdvancedPageContent : UserControl
    {
        public TextFontAdvancedPageContent()
        {
            InitializeComponent();
        }
    }
}
