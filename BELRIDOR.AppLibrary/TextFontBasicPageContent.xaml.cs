/*
 * Code-behind of a user control; its constructor loads the XAML-declared layout.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class TextFontBasicPageContent : UserControl
    {
        public TextFontBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
