/*
 * Code-behind for a XAML user control whose constructor just loads its markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class FileMixedPropertyBasicPageContent : UserControl
    {
        public FileMixedPropertyBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
