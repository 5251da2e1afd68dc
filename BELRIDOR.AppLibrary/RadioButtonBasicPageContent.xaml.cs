/*
 * User control whose content is built from its XAML markup when it is constructed.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class RadioButtonBasicPageContent : UserControl
    {
        public RadioButtonBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
