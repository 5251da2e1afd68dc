/*
 * Code-behind for a user control whose layout and content come entirely from its paired XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


using System.IO.IsolatedStorage;
using System.Windows.Resources;
using System.Xml.Serialization;


using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class ChartSettingsPageContent : UserControl
    {
        public ChartSettingsPageContent()
        {
            // This builds the control's visual tree from the XAML, so it must run before anything
            // uses the control's elements.
            InitializeComponent();
        }
    }
}
