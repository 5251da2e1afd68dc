/*
 * Account page for an AnalyticsEditor that shows the client's feeds in a grid and shows or hides
 * panels according to licensing state. The title is "Sign in" for three brand names and "Account"
 * for any other. The grid is bound to Caller.OnDemandClient.Feeds after the initial bag load and
 * again after each refresh. A refresh fetches account data only when the client holds a login
 * token.
 */
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class TeldedorAccountDialogPage : DialogPageWithCaller<TeldedorAccountPageContent, AnalyticsEditor>
    {
        AccountFeedsExtendedDataGridView Table { get; set; }

        public TeldedorAccountDialogPage(AnalyticsEditor ed) : base(ed)
        {
            if (Branding.Name == Brand.Quadetro_Web_Analytics || Branding.Name == Brand.Quadetro_Melnofen_Web_Analytics || Branding.Name == Brand.Quadetro_OnDemand_Analytics)
            {
                Title = "Sign in";
            }
            else
            {
                Title = "Account";
            }
            EnableOperations = true;
            EnableAutoUpdateDependentControls = false;
            EnableScrollViewer = false;
            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

            Table = new AccountFeedsExtendedDataGridView();
            Content._mProxy.Children.Add(Table);

            // Visibility is configured here and again after the bag load, so it reflects the state
            // at both points.
            ConfigureItems();
        }

        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();

            Table.Table.ItemsSource = Caller.OnDemandClient.Feeds;

            ConfigureItems();
        }

        /// <summary>
        /// The free panel needs a free-of-charge user and no license key file. The standard-mode
        /// and websites panels need neither hard-coded free mode nor a key file. The
        /// free-of-charge-mode panel follows HardCodedFreeOfCharge, and the license-key panel
        /// appears whenever a key file exists.
        /// </summary>
        void ConfigureItems()
        {
            Content._mFree.SetVisible(Caller.HasFreeOfChargeUser && CustomApplication.LicenseKeyFile == null);
            Content._mStandardMode.SetVisible(WebBaseFile.HardCodedFreeOfCharge == false && CustomApplication.LicenseKeyFile == null);
            Content._mWebsitesPanel.SetVisible(WebBaseFile.HardCodedFreeOfCharge == false && CustomApplication.LicenseKeyFile == null);
            Content._mFreeOfChargeMode.SetVisible(WebBaseFile.HardCodedFreeOfCharge);
            Content._mLicenseKeyMode.SetVisible(CustomApplication.LicenseKeyFile != null);
        }

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }

        protected override void RefreshPane()
        {
            base.RefreshPane();

            // Without a token there is nothing to refresh, so the previously bound feed list stays
            // in place.
            if (Caller.OnDemandClient.LoginToken != null)
            {
                // The status pushed here is popped once the fetch and rebind finish.
                ExecContext.PushStatus("Refreshing account status...");
                Caller.OnDemandClient.RefreshAccountData();
                Table.Table.ItemsSource = Caller.OnDemandClient.Feeds;

                ExecContext.PopStatus();
            }
        }

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();
        }

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }
    }
}
