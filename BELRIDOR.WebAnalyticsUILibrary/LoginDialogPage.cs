/*
 * Signs the data feed in with its own user name and the password typed here, on a background
 * thread, and closes the dialog once both sign-in and the account download succeed. If there is no
 * login token yet, OK starts that thread and keeps the dialog open. While the thread exists, OK is
 * disabled and a busy indicator shows. Once a token exists, validation stores the protected
 * password under a key derived from the user name, or blanks it when saving is off.
 * LoadFromBackend reads it back to fill the box.
 */
using System;
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// Signs the data feed in to its provider (Google Analytics) with the user name it was given
    /// and the password entered here, and downloads the account's websites (DataFeed.UserEntries).
    /// The password is kept, protected, where AnalyticsEditor and QueryEditor look for it to sign
    /// in by themselves when a report or query is opened.
    /// </summary>
    public class LoginDialogPage : DialogPage<LoginPageContent>
    {
        public DataFeed DataFeed { get; set; }

        public LoginDialogPage()
        {
            Title = "Sign in";
            DialogTitle = Title;
            StartupSize = new Size(525, 300);
            EnableScrollViewer = false;
            DialogOkCaption = "Sign in";
            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            // The user name comes from DataFeed, so the password box is the only field to focus.
            PrimaryFocusControl = Content._mPassword;
        }

        string PasswordKey
        {
            // Keyed by the hash code of the user name, not the name itself; ValidateInput writes
            // this key and LoadFromBackend reads it.
            get { return "Misc/Account/" + DataFeed.UserName.GetHashCode().ToString(); }
        }

        public override void LoadFromBackend()
        {
            base.LoadFromBackend();
            DialogTitle = "Sign in to {0} as {1}".Fmt(DataFeed.Provider, DataFeed.UserName);
            // The box is prefilled only when saving is checked and a user name is set; an entry
            // blanked by ValidateInput is skipped.
            if (Content.registry_true_SavePassword.IsChecked.IsTrue() && !DataFeed.UserName.IsNull())
            {
                string saved = PersistentSettings.SharedUserStore.GetString(PasswordKey, "");
                if (!saved.IsNull())
                {
                    Content._mPassword.Password = TeldedorLoginDialogPage.UnprotectPassword(saved);
                }
            }
        }

        public override bool ValidateInput()
        {
            if (!ValidateNonEmpty(Content._mPassword))
            {
                return false;
            }

            // No token yet: this press starts sign-in instead of accepting the page.
            if (DataFeed.LoginToken == null)
            {
                CustomWindow w = CustomWindow;
                // Window, name and password are read here on the UI thread, because WPF objects
                // can't be read from the background thread that Login runs on.
                string username = DataFeed.UserName;
                string password = Content._mPassword.Password;
                DataFeed.ExecContext.PresetDispatcher = Dispatcher;
                StartBackgroundThread(() => Login(w, username, password));
                // Returning false keeps the dialog open; Login closes it itself when it succeeds.
                return false;
            }

            // Reached only once a token is set; an unchecked box overwrites any saved password
            // with an empty string.
            if (Content.registry_true_SavePassword.IsChecked.IsTrue())
            {
                PersistentSettings.SharedUserStore.Set(PasswordKey, TeldedorLoginDialogPage.ProtectPassword(Content._mPassword.Password));
            }
            else
            {
                PersistentSettings.SharedUserStore.Set(PasswordKey, "");
            }

            return base.ValidateInput();
        }

        bool Login(Window w, string username, string password)
        {
            // Both steps must succeed; a failure in either clears the token, so the next OK tries
            // again from the start.
            if (!DataFeed.TryLogin(username, password) || !DataFeed.TryDownloadAccountData())
            {
                DataFeed.LoginToken = null;
                ApplicationTracker.Default.TrackWarning("Login Failure");
                UserMessenger umx = new UserMessenger(w);
                umx.Format("Failed to sign in to {0} as {1}".Fmt(DataFeed.Provider, username).Colon());
                umx.AddLine("");
                umx.AddLine("");
                // Shows the execution context's last exception message if there is one, otherwise
                // a generic user/password message.
                umx.AddLine(DataFeed.ExecContext.LastException != null ? DataFeed.ExecContext.LastException.Message : "No such user/password");
                umx.ReportWarning();
                return false;
            }

            // Login runs on the background thread, so closing is posted to the dialog's
            // dispatcher.
            Dispatcher.BeginInvoke((Action)
                (
                    () =>
                    {
                        try
                        {
                            // The counter goes up for the duration of the close, and the finally
                            // block lowers it even if closing throws.
                            Command.InUpdate++;
                            Dialog.CloseWithResult(true);
                        }
                        finally
                        {
                            Command.InUpdate--;
                        }
                    }
                )
                );

            return true;
        }

        protected override void CheckRefreshStatus()
        {
            // Showing the indicator and disabling OK while a thread exists stops a second sign-in
            // from starting during the first.
            Content._mBackground.SetVisible(BackgroundThread != null);
            Dialog.OkButton.IsEnabled = (BackgroundThread == null);

            base.CheckRefreshStatus();
        }
    }
}
