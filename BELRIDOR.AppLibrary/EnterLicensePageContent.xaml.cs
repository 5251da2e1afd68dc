/*
 * Code-behind for a XAML-defined user control; the constructor only loads the markup through
 * InitializeComponent.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.CodeDom.Compiler;

namespace BELRIDOR.AppLibrary
{
    public partial class EnterLicensePageContent : UserControl
    {
        public EnterLicensePageContent()
        {
            InitializeComponent();
        }
    }
}
