using System.Windows.Controls;
using System.Windows.Markup;

using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELRIDOR.WebAnalyticsLibrary.V13;
using BELRIDOR.WebAnalyticsLibrary.V13.Query;
using BELRIDOR.ChartLibrary.Shapes.Grid;

using BELRIDOR.AppLibrary;
using System.Windows.Threading;
using System.Windows.Printing;
using System.Drawing.Printing;
using BELRIDOR.ChartLibrary.Shapes;
using System.Xml.Serialization;
using System.Windows.Documents.Serialization;
using BELRIDOR.WebAnalyticsLibrary.V13.Archive;


namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class QueryBasicPageContent : UserControl
    {
        public QueryBasicPageContent()
        {
            InitializeComponent();
        }
    }
}
