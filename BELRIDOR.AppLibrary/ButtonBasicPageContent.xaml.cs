/*
 * Code-behind for a WPF user control that adds no logic beyond loading its markup.
 */
using System.Windows.Controls;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public partial class ButtonBasicPageContent : UserControl
    {
        public ButtonBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
