/*
 * Dialog page that hosts the settings content. It shares the editor's PropertyBag and turns off
 * the page selector, scroll viewer, operations and automatic dependent-control updates. After base
 * initialization it hands the bag and the editor to the content so the content can build its own
 * pages.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using Microsoft.Win32;
using System.Windows.Resources;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class AppSettingsContainerDialogPage : DialogPageWithCaller<AppSettingsContainerContentPane, AnalyticsEditor>
    {
        public AppSettingsContainerDialogPage(AnalyticsEditor ed)
            : base(ed)
        {
            Title = "Settings";
            PropertyBag = ed.PropertyBag;
            EnablePageSelector = false;
            EnableScrollViewer = false;
            EnableOperations = false;
            EnableAutoUpdateDependentControls = false;


            InitializeComponent();

        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            // The bag is assigned before AddPages, so the content already holds the shared bag
            // when its pages are created from the editor.
            Content.PropertyBag = PropertyBag;
            Content.AddPages(Caller);

        }

        protected override void InitialLoadFromBag()
        {

            base.InitialLoadFromBag();
        }

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }


        protected override void CheckRefreshStatus()
        {

            base.CheckRefreshStatus();
        }
    }
}
