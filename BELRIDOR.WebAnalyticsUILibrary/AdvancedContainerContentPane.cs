using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// The pages of AdvancedContainerDialogPage: the data analysis pages beside it (message log,
    /// generated tables, downloaded data), as AppAdvancedContainerContentPane holds them.
    /// </summary>
    public class AdvancedContainerContentPane : Pane
    {
        public AdvancedContainerContentPane()
        {
            EnablePageSelector = true;
            InitializeComponent();
        }

        /// <summary>
        /// Pages are added as top tabs in this order: message log, tables, raw data. Each page gets
        /// the same caller editor, and the selector shares this pane's property bag.
        /// </summary>
        public void AddPages(AnalyticsEditor caller)
        {
            var selector = PageSelector;
            selector.PropertyBag = PropertyBag;
            selector.SelectorStyle = PageSelectorStyle.TopTab;

            selector.AddPage(new MessageLogDialogPage(caller));
            selector.AddPage(new TablesDialogPage(caller));
            selector.AddPage(new RawDataDialogPage(caller));
        }
    }
}
