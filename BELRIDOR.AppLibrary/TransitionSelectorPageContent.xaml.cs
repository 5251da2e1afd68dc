/*
 * WPF user control that contains only the page declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;


using Microsoft.Win32;



namespace BELRIDOR.AppLibrary
{
    public partial class TransitionSelectorPageContent : UserControl
    {
        #region Constructor

        public TransitionSelectorPageContent()
        {
            // Connects this instance to its XAML, creating and naming every element declared
            // there.
            this.InitializeComponent();
        }

        #endregion

    }
}
