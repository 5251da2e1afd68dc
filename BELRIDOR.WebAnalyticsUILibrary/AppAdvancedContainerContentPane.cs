/*
 * Hosts a tabbed set of advanced pages inside a pane. The constructor turns on the pane's page
 * selector, and AddPages, called with the owning editor, fills that selector with three pages that
 * each receive the same editor.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class AppAdvancedContainerContentPane : Pane
    {
        public AppAdvancedContainerContentPane()
            : base()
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
            var selector = PageSelector;
            // The selector is given the pane's own PropertyBag before any page is added to it.
            selector.PropertyBag = PropertyBag;
            selector.SelectorStyle = PageSelectorStyle.TabStyle;

            MessageLogDialogPage messageLog = new MessageLogDialogPage(caller);
            selector.AddPage(messageLog);

            TablesDialogPage tables = new TablesDialogPage(caller);
            selector.AddPage(tables);

            RawDataDialogPage rawData = new RawDataDialogPage(caller);
            selector.AddPage(rawData);
        }
    }
}
