/*
 * WPF user control whose whole page is declared in XAML, with nothing added in code.
 */
using System.Windows;
using System.Windows.Controls;


using Microsoft.Win32;



namespace BELRIDOR.AppLibrary
{
    public partial class SelectSystemResourcesPageContent : UserControl
    {
        #region Constructor

        public SelectSystemResourcesPageContent()
        {
            // Must come first in the constructor, since the markup's elements do not exist before
            // it.
            this.InitializeComponent();
        }

        #endregion

    }
}
