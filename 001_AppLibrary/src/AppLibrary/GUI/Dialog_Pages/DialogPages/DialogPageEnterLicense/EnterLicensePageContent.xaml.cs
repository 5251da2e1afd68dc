using BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.CodeDom.Compiler;
using BELRIDOR.Collections;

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
