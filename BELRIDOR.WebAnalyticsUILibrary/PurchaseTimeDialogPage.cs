/*
 * Lets a signed-in user assign a TELDEDOR note worth some days to one of their website feeds. The
 * Reclaim and Purchase commands open child dialogs that share this page's client and feed; when
 * those dialogs yield a reward, its note is pasted into the cash box. Every change to the cash box
 * rebuilds TeldedorCash from the trimmed text and refreshes the status line. ValidateInput checks
 * that the note is non-empty, worth some days and unused, then asks for confirmation. It deposits
 * the note to the chosen feed, refreshes the account data and reports the new expiration date.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
  public class PurchaseTimeDialogPage: DialogPage<PurchaseTimePageContent>
  {
    public AnalyticsServiceClient OnDemandClient
    { get; set; }
    /// <summary>
    /// Must be set before LoadFromBackend, which binds its UserEntries as the list of feeds to
    /// choose from.
    /// </summary>
    public DataFeed DataFeed
    { get; set; }
    /// <summary>
    /// Optional preselection; when null, the feed list is left unselected.
    /// </summary>
    public AccountEntry SelectedFeed
    { get; set; }
    public TeldedorCash TeldedorCash
    { get; set; }

    public override bool OnCommand(CommandContext cc)
    {
      if (cc.IsItemCommand("Reclaim"))
        return(OnReclaimCommand(
          cc));

      if (cc.IsItemCommand("Purchase"))
        return(OnPurchaseCommand(
          cc));

      return(base.OnCommand(
        cc));
    }// OnCommand

    protected bool OnReclaimCommand(CommandContext cc)
    { 
      // During command-state updates nothing runs; the command is only enabled when a client
      // exists and holds a login token.
      if (cc.InUpdate)
      { 
        cc.IsEnabled = OnDemandClient != null && OnDemandClient.LoginToken != null;
        return(true);
      }// TRUE

      GenericDialog<ReclaimRewardDialogPage> dlg = new GenericDialog<ReclaimRewardDialogPage>();
      dlg.InitializeComponent();
      dlg.Page.OnDemandClient = OnDemandClient;
      dlg.Page.DataFeed = DataFeed;
      bool? ok = dlg.Run(this);
      cc.IsAborted = ok.IsFalse();

      // The reclaimed note is copied only when the dialog was not aborted and a reward was
      // selected.
      if (!cc.IsAborted && dlg.Page.SelectedReward != null)
        Content._mCash.Text = dlg.Page.SelectedReward.RewardNote; 
      return(true);
    }// OnReclaimCommand

    protected bool OnPurchaseCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      { 
        cc.IsEnabled = OnDemandClient != null && OnDemandClient.LoginToken != null;
        return(true);
      }// TRUE

      GenericDialog<PurchaseMoreTimeDialogPage> dlg = new GenericDialog<PurchaseMoreTimeDialogPage>();
      dlg.InitializeComponent();
      dlg.Page.OnDemandClient = OnDemandClient;
      dlg.Page.DataFeed = DataFeed;
      bool? ok = dlg.Run(this);
      cc.IsAborted = ok.IsFalse();

      // Here the note is copied only on an explicit true result that comes with a reward.
      if (ok.IsTrue() && dlg.Page.Reward != null)
        Content._mCash.Text = dlg.Page.Reward.RewardNote; 
      return(true);
    }// OnPurchaseCommand

    public PurchaseTimeDialogPage()
    {
      // TimeName is read through the type, so it is available before any note exists.
      Title = "Assign {0}".Fmt(TeldedorCash.TimeName);
      DialogTitle = Title;

      StartupSize = new System.Windows.Size(744, 489);
      EnableScrollViewer = false;
      DialogOkCaption = "Assign...";
      InitializeComponent();
    }// ctor

    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();
    }// InitializeComponent1

    public override void LoadFromBackend()
    { 
      base.LoadFromBackend();

      Content._mSelectedFeed.ItemsSource = DataFeed.UserEntries;

      if (SelectedFeed != null)
        Content._mSelectedFeed.SelectedValue = SelectedFeed;
    }// LoadFromBackend

    protected override void OnInputChanged(object c)
    { 
      if (c == Content._mCash || c == null)
      { 
        // A null argument also rebuilds the cash, so a general refresh re-reads the box; the text
        // passes through LicenseKey.Trim before TeldedorCash is built.
        TeldedorCash = new TeldedorCash(LicenseKey.Trim(Content._mCash.Text));
        UpdateCashStatus();
      }// TRUE

      base.OnInputChanged(
        c);
    }// OnInputChanged

    public override bool ValidateInput()
    { 
      if (false == ValidateNonEmpty(Content._mCash))
        return(false);

      if (false == ValidateNonEmpty(Content._mSelectedFeed))
        return(false);

      // A note worth zero days is rejected as not valid.
      if (TeldedorCash.DayCount == 0)
      { 
        UM.Format("Please enter some valid {0}".Fmt(TeldedorCash.TimeName));
        UM.ReportException();
        return(false);
      }

      // The service is asked whether the note was already spent before anything is deposited.
      if (false == OnDemandClient.CheckValidBanknote(TeldedorCash))
      { 
        UM.Format("This {0} has already been used".Fmt(TeldedorCash.TimeName));
        UM.ReportException();
        return(false);
      }

      UM.Format(
        "Confirm assigning this {0} of {1} days to website {2}.", 
        TeldedorCash.TimeName, 
        TeldedorCash.DayCount, 
        Content._mSelectedFeed.SelectedValue);
      bool ok = UM.ConfirmYesNo();

      // Declining leaves the dialog open and deposits nothing.
      if (ok == false)
        return false;

      AccountEntry feed = (AccountEntry) Content._mSelectedFeed.SelectedValue;
      // The deposit goes to the selected feed's web property; account data is refreshed
      // afterwards, so Feeds carries the new expiration date read below.
      OnDemandClient.Deposit(feed.WebPropertyId, TeldedorCash);
      OnDemandClient.RefreshAccountData();
      
      // First throws if no refreshed feed matches the selected entry's name.
      TeldedorAccountFeedEntry rwgfe = 
        OnDemandClient.Feeds.First(p => feed.HasName(p.Name));

      UM.Format(
        "{0} days of {1} was successfully assigned to {2}. The new expiration date is {3}.",
        TeldedorCash.DayCount,
        TeldedorCash.TimeName, 
        feed.WebPropertyId,
        rwgfe.ExpirationDate);
      UM.ConfirmOK();
      return(base.ValidateInput());
    }// ValidateInput

    protected override void CheckRefreshStatus()
    { 
      Content._mBackground.SetVisible(BackgroundThread != null);

      Content._mProps.IsEnabled = (BackgroundThread == null);
      Dialog.OkButton.IsEnabled = (BackgroundThread == null);
      base.CheckRefreshStatus();
    }// CheckRefreshStatus




    private void UpdateCashStatus()
    { 
      // An empty box clears the message; a missing or zero-day note is shown as counterfeit;
      // otherwise the day count is shown, so a 30-day note reads "contains 30 days".
      if (Content._mCash.Text.IsNull())
      { 
        Content._mMessage.Text = "";
        return;
      }// IsNull

      if (TeldedorCash == null || TeldedorCash.DayCount == 0)
      { 
        Content._mMessage.Text ="Counterfeit {0} !!!".Fmt(TeldedorCash.TimeName);
        return;
      }// TRUE

      Content._mMessage.Text = "The entered note contains {0} days of web analysis.".Fmt(TeldedorCash.DayCount);
    }// UpdateCashStatus
  }// PurchaseTimeDialogPage
}// WebAnalyticsUILibrary
