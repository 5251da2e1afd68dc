/*
 * Code-behind for a XAML-defined user control; the constructor only loads the markup through
 * InitializeComponent.
 */
using BELRIDOR.FoundationLibrary;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BELRIDOR.AppLibrary
{
    public partial class CaptureImageContent : UserControl
    {
        public CaptureImageContent()
        {
            InitializeComponent();
        }
    }
}
