/*
 * WPF user control with no logic of its own; its XAML supplies the layout.
 */
using System.Windows;
using System.Windows.Controls;


using Microsoft.Win32;



namespace BELRIDOR.AppLibrary
{
    public partial class InsertMatrixPageContent : UserControl
    {
        #region Constructor

        public InsertMatrixPageContent()
        {
            // Builds the visual tree from the XAML, so it must run before any child element is
            // used.
            this.InitializeComponent();
        }

        #endregion

    }
}
