using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class PageBasicPageContent : UserControl
    {
        public PageBasicPageContent()
        {
            // Generated loader that builds the content declared in PageBasicPageContent.xaml.
            InitializeComponent();
        }
    }
}
