/*
 * Code-behind of a user control whose constructor loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class TextBlockBasicPageContent : UserControl
    {
        public TextBlockBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
