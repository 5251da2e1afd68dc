/*
 * Code-behind for a user control with no logic of its own; all of its content is defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class FilterBasicPageContent : UserControl
    {
        public FilterBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
