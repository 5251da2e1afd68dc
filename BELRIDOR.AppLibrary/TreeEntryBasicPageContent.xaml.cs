/*
 * Code-behind of a user control that only loads its markup-defined content.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class TreeEntryBasicPageContent : UserControl
    {
        public TreeEntryBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
