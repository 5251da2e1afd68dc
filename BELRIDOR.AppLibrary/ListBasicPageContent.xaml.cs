/*
 * WPF user control that only loads the page defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;


using Microsoft.Win32;



namespace BELRIDOR.AppLibrary
{
    public partial class ListBasicPageContent : UserControl
    {

        #region Constructor
        public ListBasicPageContent()
        {
            // Parses the paired XAML and fills in the x:Name fields of this partial class.
            this.InitializeComponent();
        }


        #endregion

    }
}
