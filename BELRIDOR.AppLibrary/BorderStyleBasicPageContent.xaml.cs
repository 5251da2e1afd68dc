/*
 * Code-behind of a user control whose content comes from its XAML; the constructor only loads that
 * content.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class BorderStyleBasicPageContent : UserControl
    {
        public BorderStyleBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
