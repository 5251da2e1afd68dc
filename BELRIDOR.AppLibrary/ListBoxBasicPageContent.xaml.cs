using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class ListBoxBasicPageContent : UserControl
    {
        /// <summary>
        /// Builds the controls declared in the matching XAML file.
        /// </summary>
        public ListBoxBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
