/*
 * A WPF user control whose only behavior is building its XAML-defined content when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class AppSectionsPageContent : UserControl
    {
        #region constructors...

        public AppSectionsPageContent()
        {
            // Creates the markup's elements; without this call the control stays empty.
            InitializeComponent();
        }

        #endregion constructors...
    }
}
