using System.Windows;
using System.Windows.Controls;
#if !SILVERLIGHT && !MINIMAL
#endif
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.ChartLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class AppSettingsContainerContentPane : Pane
    {
        #region Constructor - Destructor
        public AppSettingsContainerContentPane()
        {
            EnablePageSelector = true;
            InitializeComponent();
        }


        #endregion

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        #region Methods
        public void AddPages(AnalyticsEditor caller)
        {
            var l = PageSelector;
            l.PropertyBag = PropertyBag;
            l.SelectorStyle = PageSelectorStyle.Tabs;

            var p1 = new AppAdvancedSettingsDialogPage(caller);
            l.AddPage(p1);
            var p2 = new StyleSettingsDialogPage(caller);
            l.AddPage(p2);
            var p3 = new ChartSettingsDialogPage(caller);
            l.AddPage(p3);
        }
        #endregion
    }
}
