/*
 * Runs a sign-up dialog for a TELDEDOR account. ValidateInput checks the password, the user's
 * domain, that the two passwords match and the referrer on the UI thread. It then hands account
 * creation to a background thread and returns false, so the dialog stays open. The background
 * method asks the service to create the account and polls every half second until the email
 * confirmation arrives, showing a reminder about once a minute. Once confirmed, it sets
 * AccountWasConfirmed and, on the dispatcher, stores the user name on the client and closes the
 * dialog with a true result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System.Windows;
using System.Windows.Threading;
using System.Threading;

namespace BELRIDOR.WebAnalyticsUILibrary
{
  public class CreateTeldedorAccountDialogPage: DialogPage<CreateTeldedorAccountPageContent>
  {
    /// <summary>
    /// Used without a null check once input passes validation, so the caller must set it before the
    /// user presses OK.
    /// </summary>
    public AnalyticsServiceClient OnDemandClient;
    /// <summary>
    /// Set only after the service reports confirmation; once true, ValidateInput skips every check
    /// and defers to the base class.
    /// </summary>
    private bool AccountWasConfirmed
    { get; set; }

    public CreateTeldedorAccountDialogPage()
    {
      Title = "TELDEDOR Account Setup";
      DialogTitle = Title;
 
      StartupSize = new Size(487, 572);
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
    }// LoadFromBackend

    public override bool ValidateInput()
    { 
      if (AccountWasConfirmed)
        return(base.ValidateInput());

      if (false == ValidateNonEmpty(Content._mPassword))
        return(false); 

      String userName = Content._mUserName.GetControlString();
      String domain = userName.ToEndFrom('@');

      // The domain check applies only when the hard-coded domain list is non-empty, and a
      // developer user name passes whatever its domain.
      if (0 < WebBaseFile.HardCodedUserDomains.Count && false == WebBaseFile.HardCodedUserDomains.ContainsNoCase(domain) && false == WebBaseFile.IsDeveloper(userName))
      { 
        UM.Format("This EDU edition does not allow TELDEDOR-accounts from the {0} domain".Fmt(domain.Paren()));
        UM.ReportWarning();
        return(false);
      }// TRUE

      if (false == ValidateEqual(Content._mPassword, Content._mPassword2, "Passwords don't match"))
        return(false); 

      String pwd2 = Content._mPassword.GetControlString();
      String ref1 = Content._mReferrer.GetControlString();

      if (userName == ref1)
      { 
        UM.Format("Sorry, you can't refer yourself.");
        UM.ReportException();
        return(false);
      }// TRUE

      // The window is captured on the UI thread before the thread starts; returning false keeps
      // the dialog open, because the background method closes it itself after confirmation.
      var w = CustomWindow;
      StartBackgroundThread(() => CreateTeldedorAccount(w, userName, pwd2, ref1));
      return(false); 
    }// ValidateInput

    private bool CreateTeldedorAccount(Window w, String username, String password, String referrer)
    { 
      // A null cookie is treated as the user name being taken; otherwise the cookie is the handle
      // used to poll for confirmation.
      String cookie = OnDemandClient.BeginCreateAccount(username, password, referrer);

      if (cookie == null)
      { 
        UserMessenger um = new UserMessenger(w);
        um.Format("User name {0} is already in use".Fmt(username));
        um.ReportWarning();
        return(false);      
      }// TRUE

      DateTime t0 = DateTime.Now;

      {
        UserMessenger um = new UserMessenger(w);
        um.Format("Thank you for signing up to TELDEDOR, "
        + "please go to your email client to confirm"
        + " your TELDEDOR account. Then sign in to TELDEDOR. Welcome!");
        um.ConfirmOK();
      }

      // Polls every 500 ms with no overall limit; after 60 seconds without confirmation the
      // reminder is shown and t0 is reset, so reminders repeat about once a minute.
      while (false == OnDemandClient.IsAccountConfirmed(cookie))
      { 
        Thread.Sleep(500);

        if ((DateTime.Now - t0).TotalSeconds > 60)
        { 
          UserMessenger um = new UserMessenger(w);

          um.Format(
            "Please go to your email to confirm "
            + "your TELDEDOR account. \n\n"
            + "Remember to check any Junk or "
            + "Spam folders in your in-box");
 
          um.ConfirmOK();
          t0 = DateTime.Now;
        }// TRUE
      }// while
 
      AccountWasConfirmed = true;

      {
        UserMessenger um = new UserMessenger(w);
        um.Format("Your email address was confirmed.");
        um.ConfirmOK();
      }
 
      // Setting UserName and closing run on the dispatcher thread; InUpdate is raised around the
      // close and lowered in finally, so it returns to its prior count even if closing throws.
      Dispatcher.BeginInvoke((Action)(() =>
      { 
        Command.InUpdate++;

        try
        { 
          OnDemandClient.UserName = username;
          Dialog.CloseWithResult(true);
        }
        finally
        { 
          Command.InUpdate--;
        }
      }));

      return(true);
    }// CreateTeldedorAccount


    protected override void CheckRefreshStatus()
    { 
      // While a background thread exists, the busy indicator is shown and the property panel and
      // OK button are disabled.
      Content._mBackground.SetVisible(BackgroundThread != null);

      Content._mProps.IsEnabled = (BackgroundThread == null);
      Dialog.OkButton.IsEnabled = (BackgroundThread == null);
      base.CheckRefreshStatus();
    }// CheckRefreshStatus

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cohesion")]
    public override bool OnCommand(CommandContext cc)
    { 
      return(base.OnCommand(
        cc));
    }// OnCommand
  }// CreateTeldedorAccountDialogPage
}// WebAnalyticsUILibrary
