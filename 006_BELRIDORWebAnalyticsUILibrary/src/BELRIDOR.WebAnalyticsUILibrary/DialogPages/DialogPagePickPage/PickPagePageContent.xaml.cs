using System.Windows.Controls;
using System.Windows.Markup;

using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELRIDOR.WebAnalyticsLibrary.V13;
using BELRIDOR.ChartLibrary.Shapes.Grid;

using BELRIDOR.AppLibrary;
using System.Windows.Threading;
using System.Windows.Printing;
using System.Drawing.Printing;
using BELRIDOR.ChartLibrary.Shapes;
using System.Xml.Serialization;
using System.Windows.Documents.Serialization;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class PickPagePageContent : UserControl
    {
        public PickPagePageContent()
        {
            InitializeComponent();
        }
    }
}
