/*
 * Shows a small waiting dialog that, as soon as it loads, starts a background thread polling the
 * account data once a second for a reward dated after CutoffDate. When one appears, it is kept in
 * Reward and the dialog is closed on the dispatcher. If fetching fails, the user gets a warning
 * with the error text and the thread returns without closing the dialog.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System.Windows;
using System.Windows.Threading;

namespace BELRIDOR.WebAnalyticsUILibrary
{
  public class WaitForPurchaseDialogPage : DialogPage<WaitForPurchasePageContent>
  {
    public AnalyticsServiceClient OnDemandClient
    { get; set; }
    /// <summary>
    /// The caller sets this before load; only rewards dated strictly later count, so earlier
    /// rewards are ignored.
    /// </summary>
    public DateTime CutoffDate
    { get; set; }
    /// <summary>Result: null if no reward was detected</summary>
    public TeldedorAccountRewardEntry Reward
    { get; set; }

    public WaitForPurchaseDialogPage()
    {
      Title = "Waiting for purchase to be completed...";
      DialogTitle = Title;
      StartupSize = new Size(525, 147);
      EnableScrollViewer = false;
      InitializeComponent();
    }// ctor

    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();
    }// InitializeComponent1

    public override void LoadFromBackend()
    { 
      base.LoadFromBackend();

      var w = CustomWindow;
      StartBackgroundThread(() => WaitForPurchase(w));
    }// LoadFromBackend

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cohesion")]
    public override bool OnCommand(CommandContext cc)
    { 
      return(base.OnCommand(
        cc));
    }// OnCommand

    public override bool ValidateInput()
    {
      return(base.ValidateInput()); 
    }// ValidateInput

    private bool WaitForPurchase(System.Windows.Window w)
    {
      try 
      { 
        while (true)
        { 
          // Account data is refreshed before each search, so a reward that arrives later is found
          // on a later pass; the loop has no time limit.
          OnDemandClient.RefreshAccountData();
          Reward = OnDemandClient.AccountData.GetRewards().FirstOrDefault(p => p.RewardDate > CutoffDate);

          if (Reward == null)
          { 
            Thread.Sleep(1000);
            continue;
          }// TRUE
          break;
        }// while
      }
      catch (Exception e)
      { 
        UserMessenger um = new UserMessenger(w);
        um.Format("Failed to fetch account data".Colon());
        um.AddLine("");
        um.AddLine("");
        um.AddLine(e.Message);
        um.ReportWarning();
        return(false);
      }

      // The loop exits only after finding a reward, so Reward is non-null here and the close
      // result is true.
      Dispatcher.BeginInvoke((Action)(() =>
      { 
        Command.InUpdate++;

        try
        { 
          Dialog.CloseWithResult(Reward != null);
        }
        finally
        { 
          Command.InUpdate--;
        }
      }));

      return(true);
    }// WaitForPurchase
    
    protected override void CheckRefreshStatus()
    { 
      Content._mBackground.SetVisible(BackgroundThread != null);
      Dialog.OkButton.IsEnabled = (BackgroundThread == null);
      base.CheckRefreshStatus();
    }// CheckRefreshStatus
  }// WaitForPurchaseDialogPage
}// WebAnalyticsUILibrary
