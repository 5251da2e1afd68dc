/*
 * WPF user control whose page content is entirely defined by its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;


using Microsoft.Win32;



namespace BELRIDOR.AppLibrary
{
    public partial class TablePatternBasicPageContent : UserControl
    {
        #region Constructor

        public TablePatternBasicPageContent()
        {
            // Loads the XAML; named elements cannot be used until this call returns.
            this.InitializeComponent();
        }

        #endregion

    }
}
