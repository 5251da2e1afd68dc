/*
 * Purchase page that shows a web shop in an embedded browser. LoadFromBackend hooks the browser's
 * Navigated event and opens a page built from OnDemandClient.UserName. The first completed
 * navigation marks the site as ready, records the current time as CutoffDate and enables OK. On
 * OK, validation checks that the browser has reached the confirmation address, then passes the
 * cutoff to a wait dialog and keeps the Reward it returns.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class PurchaseMoreTimeDialogPage: DialogPage<PurchaseMoreTimePageContent>
    {
        /// <summary>
        /// Stays false until the first navigation ends. Once it is true, the background indicator
        /// is hidden and OK is enabled.
        /// </summary>
        private bool _mSiteOK;

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }

        public AnalyticsServiceClient OnDemandClient
        {
            get;
            set;
        }

        public DataFeed DataFeed
        {
            get;
            set;
        }

        public AccountEntry SelectedFeed
        {
            get;
            set;
        }

        DateTime CutoffDate
        {
            get;
            set;
        }

        public TeldedorAccountRewardEntry Reward
        {
            get;
            set;
        }

        public PurchaseMoreTimeDialogPage()
        {
            Title = "Purchase {0}".Fmt(TeldedorCash.TimeName);
            DialogTitle = Title;
            StartupSize = new Size(925, 702);
            EnableScrollViewer = false;
            InitializeComponent();

        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

        }

        public override void LoadFromBackend()
        {
            base.LoadFromBackend();

            string uri = "http://www.shop.example/ecom/PurchaseFromApp.aspx?id={0}".Fmt(OnDemandClient.UserName);

            Content._mBrowser.Navigated += new NavigatedEventHandler(_mBrowser_Navigated);
            Content._mBrowser.Navigate(new Uri(uri));
        }

        void _mBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // Only the first navigation counts, so later page changes inside the shop leave the
            // cutoff as it was.
            if (!_mSiteOK)
            {
                _mSiteOK = true;
                CutoffDate = DateTime.Now;
                OnInputChanged(Content._mBrowser);
            }
        }

        protected override void OnInputChanged(object c)
        {
            base.OnInputChanged(c);

            Content._mBackground.SetVisible(!_mSiteOK);
            Dialog.OkButton.IsEnabled = _mSiteOK;

        }

        public override bool ValidateInput()
        {
            // A null Source, or an address without "checkout/confirmation", counts as unfinished.
            // Answering Yes lets validation pass, and No returns false.
            if (Content._mBrowser.Source == null || !Content._mBrowser.Source.ToString().Contains("checkout/confirmation"))
            {
                UM.Format("The Google Checkout process is not complete, do you want to cancel?");
                if (UM.ConfirmYesNo()) { return true; }
                return false;

            }

            // Reward is kept once found, so a repeated validation skips the wait dialog.
            if (Reward == null)
            {
                GenericDialog<WaitForPurchaseDialogPage> dialog = new GenericDialog<WaitForPurchaseDialogPage>();
                dialog.InitializeComponent();
                dialog.Page.OnDemandClient = OnDemandClient;
                dialog.Page.CutoffDate = CutoffDate;
                bool? ok = dialog.Run(this);

                // Any result other than true from the wait dialog stops validation here.
                if (!ok.IsTrue()) { return false; }

                Reward = dialog.Page.Reward;
            }

            return base.ValidateInput();
        }

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();
        }
    }
}
