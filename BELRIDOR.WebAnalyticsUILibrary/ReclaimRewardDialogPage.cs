/*
 * Shows the account's deposited rewards in a table so the user can pick one, which is exposed as
 * SelectedReward. Loading refreshes the client's account data and binds its Rewards list to the
 * table. A Purchase command opens a nested purchase dialog that shares this page's client and data
 * feed.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary {
    public class ReclaimRewardDialogPage : DialogPage < ReclaimRewardPageContent > {
      
      public override bool OnCommand(CommandContext cc) {
        if(cc.IsItemCommand("Purchase")) { return OnPurchaseCommand(cc); } 
        return base.OnCommand(cc);
      }
      
      protected bool OnPurchaseCommand(CommandContext cc) {
        if(cc.InUpdate) { cc.IsEnabled = true; return true; } 
        
        var d = new GenericDialog<PurchaseTimeDialogPage>();
        d.InitializeComponent();
        d.Page.OnDemandClient = OnDemandClient;
        d.Page.DataFeed = DataFeed;

        // The command is marked aborted when the nested dialog's Run returns false.
        cc.IsAborted = d.Run(this).IsFalse();
        return true;
      }

      public AnalyticsServiceClient OnDemandClient { get; set; } 
      public DataFeed DataFeed { get; set; }

      AccountRewardExtendedDataGridView Table { get; set; }

      /// <summary>
      /// Reads the table's current selection. The table exists only after InitializeComponent1 has
      /// run.
      /// </summary>
      public TeldedorAccountRewardEntry SelectedReward {
        get { return Table.SelectedItem; }
      }

      public ReclaimRewardDialogPage() : base() {
        Title = "Select Deposited {0}".Fmt(TeldedorCash.TimeName);
        DialogTitle = Title;
        StartupSize = new System.Windows.Size(487, 352);
        EnableScrollViewer = false;
        InitializeComponent();
      }
      
      protected override void InitializeComponent1() {
        base.InitializeComponent1();
        
        Table = new AccountRewardExtendedDataGridView();

        Content._mTable.Children.Add(Table);
      }
      
      public override void LoadFromBackend() {
        base.LoadFromBackend();
        // Account data is refreshed before binding so the table shows current rewards.
        // OnDemandClient must already be set.
        OnDemandClient.RefreshAccountData();
        Table.Table.ItemsSource = OnDemandClient.Rewards;
      }
      
      public override bool ValidateInput() {
        return base.ValidateInput();
      }
      
      protected override void CheckRefreshStatus() {
        Content._mBackground.SetVisible(BackgroundThread != null);
        Content._mProps.IsEnabled = BackgroundThread == null;
        // The OK button is also disabled during a background run, so no reward can be confirmed
        // mid-load.
        Dialog.OkButton.IsEnabled = BackgroundThread == null;
        base.CheckRefreshStatus();
      }
    }
    
}
