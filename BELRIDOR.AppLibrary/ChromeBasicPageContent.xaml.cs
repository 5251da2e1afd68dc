/*
 * WPF user control whose content comes wholly from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;


using Microsoft.Win32;


namespace BELRIDOR.AppLibrary
{
    public partial class ChromeBasicPageContent : UserControl
    {
        #region Constructor

        public ChromeBasicPageContent()
        {
            // Loads the markup; fields for named elements stay null until this runs.
            this.InitializeComponent();
        }

        #endregion

    }
}
