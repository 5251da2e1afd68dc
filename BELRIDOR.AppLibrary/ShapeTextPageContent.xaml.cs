/*
 * Code-behind with no logic of its own; the control's content, resources and bindings all come
 * from its XAML.
 */
using System.Windows;
using System.Windows.Controls;


using Microsoft.Win32;


namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for ShapeTextPageContent.xaml
    /// </summary>
    public partial class ShapeTextPageContent : UserControl
    {
        #region Constructor

        public ShapeTextPageContent()
        {
            // Creates the elements declared in XAML and attaches them to this control.
            this.InitializeComponent();
        }

        #endregion

    }
}
