/*
 * Code-behind of a user control whose content comes from its XAML; the constructor only loads it.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class ChromePaddingPageContent : UserControl
    {
        public ChromePaddingPageContent()
        {
            this.InitializeComponent();
        }
    }
}
