/*
 * A WPF user control whose content is declared entirely in XAML; this code only constructs it.
 */
using System.Windows.Controls;
using System.Windows.Markup;

using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using BELRIDOR.AppLibrary;
using System.Windows.Threading;
using System.Drawing.Printing;
using System.Xml.Serialization;
using System.Windows.Documents.Serialization;
using System.Net.NetworkInformation;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class RunBatchTestPageContent : UserControl
    {
        public RunBatchTestPageContent()
        {
            // Parses and attaches the XAML content; without this call the control would show
            // nothing from its markup.
            InitializeComponent();
        }
    }
}
