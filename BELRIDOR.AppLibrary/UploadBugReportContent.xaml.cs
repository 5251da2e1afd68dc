/*
 * Code-behind whose constructor only builds the control's XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for UploadBugReportContent.xaml
    /// </summary>
    public partial class UploadBugReportContent : UserControl
    {
        public UploadBugReportContent()
        {
            InitializeComponent();
        }
    }
}
