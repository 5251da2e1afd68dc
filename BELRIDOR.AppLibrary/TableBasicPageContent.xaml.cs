using BELRIDOR.AppLibrary;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Dialog attribute table widget
    /// </summary>
    public partial class TableBasicPageContent : UserControl
    {
        #region init

        /// <summary>
        /// Constructor TableBasicPageContent
        /// </summary>
        public TableBasicPageContent()
        {
            // Loads the XAML markup; without this call the control renders empty and named
            // elements stay null.
            this.InitializeComponent();
        }
        #endregion
    }
}
