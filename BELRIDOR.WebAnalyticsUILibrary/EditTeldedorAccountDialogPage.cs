/*
 * Dialog for a TELDEDOR account. It puts a feeds grid into the content's _mTable panel, fills it
 * from OnDemandClient.Feeds on load, and offers a Purchase command that opens a purchase dialog
 * with the same client and feed. While BackgroundThread is set, the refresh step shows the
 * background indicator and locks both the properties and the OK button. OnDemandClient must be
 * assigned before LoadFromBackend runs, because it is read there without a check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class EditTeldedorAccountDialogPage: DialogPage<EditTeldedorAccountPageContent>
    {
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

        private AccountFeedsExtendedDataGridView Table
        {
            get;
            set;
        }

        public EditTeldedorAccountDialogPage()
        {
            Title = "Manage TELDEDOR Account";
            DialogTitle = Title;
            StartupSize = new Size(487, 352);
            EnableScrollViewer = false;
            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

            // The grid is created here, after base initialization, because it is hosted in
            // Content's _mTable panel.
            Table = new AccountFeedsExtendedDataGridView();
            Content._mTable.Children.Add(Table);
        }

        public override void LoadFromBackend()
        {
            base.LoadFromBackend();
            Table.Table.ItemsSource = OnDemandClient.Feeds;
        }

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }

        protected override void CheckRefreshStatus()
        {
            // A single test of BackgroundThread drives all three controls, so they switch together
            // when the thread starts or ends.
            Content._mBackground.SetVisible(BackgroundThread != null);
            Content._mProps.IsEnabled = BackgroundThread == null;
            Dialog.OkButton.IsEnabled = BackgroundThread == null;

            base.CheckRefreshStatus();
        }

        public override bool OnCommand(CommandContext cc)
        {
            if (cc.IsItemCommand("Purchase"))
            { return OnPurchaseCommand(cc); }

            return base.OnCommand(cc);
        }

        protected bool OnPurchaseCommand(CommandContext cc)
        {
            // During the update pass the command is only reported as enabled, and nothing else
            // runs.
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }

            GenericDialog<PurchaseTimeDialogPage> dialog = new GenericDialog<PurchaseTimeDialogPage>();
            dialog.InitializeComponent();
            dialog.Page.OnDemandClient = OnDemandClient;
            dialog.Page.DataFeed = DataFeed;
            bool? ok = dialog.Run(this);

            // cc.IsAborted follows the dialog result as tested by IsFalse.
            cc.IsAborted = ok.IsFalse();
            return true;
        }
    }
}
