/*
 * Sign-in page for a TELDEDOR account, driven through the AnalyticsServiceClient that its caller
 * assigns to OnDemandClient. Sign in first checks the fields and the allowed user domain. If the
 * client has no login token, validation starts a background logon and returns false, and a
 * successful logon then closes the dialog with a true result on the UI thread. Saved passwords are
 * kept per user name under a key built from the name's hash code and are protected with DPAPI for
 * the current Windows user. Further commands create an account, request a password email or open
 * the change-password page.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class TeldedorLoginDialogPage : DialogPage<TeldedorLoginPageContent>
    {
        public AnalyticsServiceClient OnDemandClient;

        public TeldedorLoginDialogPage()
        {
            Title = "TELDEDOR Account";
            DialogTitle = Title;
            StartupSize = new Size(525, 447);
            EnableScrollViewer = false;
            DialogOkCaption = "Sign in";
            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            PrimaryFocusControl = Content._mPassword;
        }

        public override void LoadFromBackend()
        {
            base.LoadFromBackend();
            string uname = Content._mUserName.Text;
            // A saved password is restored only when saving is ticked and a user name is present;
            // the key is "Misc/TeldedorAccount/" followed by the name's GetHashCode value.
            if (Content.registry_true_SavePassword.IsChecked.IsTrue() && !uname.IsNull())
            {
                // The empty default means no password has been saved for this name.
                string saved_pwd = PersistentSettings.SharedUserStore.GetString("Misc/TeldedorAccount/" + uname.GetHashCode().ToString(), "");
                if (!saved_pwd.IsNull())
                {
                    Content._mPassword.Password = UnprotectPassword(saved_pwd);
                }
            }
        }

        /// <summary>
        /// The UTF-8 bytes are encrypted with DPAPI in CurrentUser scope, so the Base64 result can
        /// only be decrypted under the same Windows user account.
        /// </summary>
        internal static string ProtectPassword(string password)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// This reverses ProtectPassword. A value that is not valid Base64 or fails to decrypt is
        /// returned unchanged, so a password stored without protection still loads.
        /// </summary>
        internal static string UnprotectPassword(string stored)
        {
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }

        public override bool ValidateInput()
        {
            if (!ValidateNonEmpty(Content._mUserName))
            {
                return false;
            }
            if (!ValidateNonEmpty(Content._mPassword))
            {
                return false;
            }

            string uname = Content._mUserName.Text;

            string hostname = uname.ToEndFrom('@');
            // The domain restriction applies only when HardCodedUserDomains has entries; the host
            // part is matched with ContainsNoCase, and developer accounts are exempt.
            if (WebBaseFile.HardCodedUserDomains.Count > 0 && !WebBaseFile.HardCodedUserDomains.ContainsNoCase(hostname) && !WebBaseFile.IsDeveloper(uname))
            {
                UM.Format("This EDU edition does not allow TELDEDOR-accounts from the {0} domain", hostname.Paren());
                UM.ReportWarning();
                return false;
            }
            // With no token yet, the window and password are captured on the UI thread and the
            // logon runs in the background. Returning false keeps the dialog open while that runs.
            if (OnDemandClient.LoginToken == null)
            {
                CustomWindow w = CustomWindow;
                var pwd = Content._mPassword.Password;
                StartBackgroundThread(()=>
                    TeldedorLogin(w, uname, pwd)
                ); 
                return false;
            }

            // This point is reached only once a token exists; the password is stored encrypted,
            // and only if the checkbox is ticked.
            if (Content.registry_true_SavePassword.IsChecked.IsTrue())
            {
                PersistentSettings.SharedUserStore.Set("Misc/TeldedorAccount/" + uname.GetHashCode().ToString(), ProtectPassword(Content._mPassword.Password));
            }

            return base.ValidateInput();
        }

        /// <summary>
        /// Runs on the background thread and reports through a UserMessenger bound to the captured
        /// window. A null logon result and a thrown exception both show a warning and return false,
        /// which leaves the dialog open.
        /// </summary>
        bool TeldedorLogin(Window w, string username, string password)
        {
            try
            {
                if (OnDemandClient.Logon(username, password) == null)
                {
                    ApplicationTracker.Default.TrackWarning("TELDEDOR Login Failure");
                    UserMessenger umx = new UserMessenger(w);
                    umx.Format("No such user/password");
                    umx.ReportWarning();
                    return false;
                }
            }
            catch (Exception ex)
            {
                UserMessenger umx = new UserMessenger(w);
                umx.Format("Failed to log on".Colon());
                umx.AddLine("");
                umx.AddLine("");
                umx.AddLine(ex.Message);
                umx.ReportWarning();
                return false;
            }

            // Closing is posted to the page's dispatcher because this method runs off the UI
            // thread.
            Dispatcher.BeginInvoke((Action)
                (
                    () =>
                    {
                        try
                        {
                            // Command.InUpdate is raised for the duration of the close, and the
                            // finally block restores it even if closing throws.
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
            // While the logon thread exists, the background indicator is shown and the Sign in
            // button is disabled.
            Content._mBackground.SetVisible(BackgroundThread != null);
            Dialog.OkButton.IsEnabled = (BackgroundThread == null);

            base.CheckRefreshStatus();
        }

        /// <summary>
        /// Create is disabled during logon. The new-account page starts with the current user name
        /// and the same client, and on success its user name is copied back and the password field
        /// is cleared.
        /// </summary>
        protected bool OnCreateCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = (BackgroundThread == null);
                return true;
            }

            GenericDialog<CreateTeldedorAccountDialogPage> dw = new GenericDialog<CreateTeldedorAccountDialogPage>();
            dw.InitializeComponent();
            dw.Page.Content._mUserName.SetControlValue(Content._mUserName.GetControlString());
            dw.Page.OnDemandClient = OnDemandClient;
            var outcome = dw.Run(this);
            if (!outcome.IsTrue())
            {
                return false;
            }

            Content._mUserName.SetControlValue(dw.Page.Content._mUserName.GetControlString());
            Content._mPassword.SetControlValue("");

            return true;
        }

        /// <summary>
        /// SendPassword is enabled only when a user name is present. The second check repeats this
        /// in case the command runs without a prior state update.
        /// </summary>
        protected bool OnSendPasswordCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = !Content._mUserName.Text.IsNull();
                return true;
            }

            if (Content._mUserName.Text.IsNull())
            {
                return true;
            }

            OnDemandClient.SendPassword(Content._mUserName.Text);

            UM.Format("An email with your password was sent to {0}.\n\nCheck your in-box!".Fmt(Content._mUserName.Text.Quote()));
            UM.ConfirmOK();

            return true;
        }

        /// <summary>
        /// ChangePassword needs a user name unless the user is already logged on. Without a token,
        /// the typed name is written into the client's UserName before the change-password page
        /// uses that client.
        /// </summary>
        protected bool OnChangePasswordCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = (BackgroundThread == null);
                return true;
            }

            if (Content._mUserName.GetControlString().IsNull() && OnDemandClient.LoginToken == null)
            {
                UM.Format("Please enter your account name (email address)");
                UM.ConfirmOK();
                return true;
            }

            GenericDialog<ChangeTeldedorPasswordDialogPage> dw = new GenericDialog<ChangeTeldedorPasswordDialogPage>();
            dw.InitializeComponent();
            if (OnDemandClient.LoginToken == null)
            {
                OnDemandClient.UserName = Content._mUserName.GetControlString();
            }
            dw.Page.OnDemandClient = OnDemandClient;
            var outcome = dw.Run(this);
            if (!outcome.IsTrue())
            {
                return false;
            }

            // After a successful change the old password no longer applies, so the field is
            // emptied.
            Content._mPassword.SetControlValue("");

            return true;
        }
        /// <summary>
        /// Item commands are routed by name, and any unmatched command falls through to the base
        /// class.
        /// </summary>
        public override bool OnCommand(CommandContext cc)
        {
            if (cc.IsItemCommand("Create"))
            {
                return OnCreateCommand(cc);
            }

            if (cc.IsItemCommand("SendPassword"))
            {
                return OnSendPasswordCommand(cc);
            }

            if (cc.IsItemCommand("ChangePassword"))
            {
                return OnChangePasswordCommand(cc);
            }

            return base.OnCommand(cc);
        }
    }
}
