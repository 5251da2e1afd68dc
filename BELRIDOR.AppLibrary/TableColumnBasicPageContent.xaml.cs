/*
 * Code-behind of a user control whose constructor loads its XAML-declared content.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class TableColumnBasicPageContent : UserControl
    {
        public TableColumnBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
