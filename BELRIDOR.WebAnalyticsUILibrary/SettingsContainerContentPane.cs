/*
 * Pane with a combo-box page selector that holds the settings pages. AddPages gives the selector
 * the pane's PropertyBag, then creates eight pages from the same editor. They are added in a fixed
 * order: advanced, second advanced, style, chart, value coding, raw data, message log and tables.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class SettingsContainerContentPane : Pane
    {

        public SettingsContainerContentPane()
        {
            EnablePageSelector = true;

            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

        }

        public void AddPages(AnalyticsEditor caller)
        {
            var ps = PageSelector;

            // The bag is set before any page is added, so the selector already holds it when the
            // pages join.
            ps.PropertyBag = PropertyBag;
            ps.SelectorStyle = PageSelectorStyle.ComboBox;

            AdvancedSettingsDialogPage advancedSettingsDialogPage = new AdvancedSettingsDialogPage(caller);
            ps.AddPage(advancedSettingsDialogPage);

            Advanced2SettingsDialogPage advanced2SettingsDialogPage = new Advanced2SettingsDialogPage(caller);
            ps.AddPage(advanced2SettingsDialogPage);

            StyleSettingsDialogPage styleSettingsDialogPage = new StyleSettingsDialogPage(caller);
            ps.AddPage(styleSettingsDialogPage);

            ChartSettingsDialogPage chartSettingsDialogPage = new ChartSettingsDialogPage(caller);
            ps.AddPage(chartSettingsDialogPage);

            ValueCodingSettingsDialogPage valueCodingSettingsDialogPage = new ValueCodingSettingsDialogPage(caller);
            ps.AddPage(valueCodingSettingsDialogPage);

            RawDataDialogPage rawDataDialogPage = new RawDataDialogPage(caller);
            ps.AddPage(rawDataDialogPage);

            MessageLogDialogPage messageLogDialogPage = new MessageLogDialogPage(caller);
            ps.AddPage(messageLogDialogPage);

            TablesDialogPage tablesDialogPage = new TablesDialogPage(caller);
            ps.AddPage(tablesDialogPage);
        }
    }
}
