/*
 * Dialog page that changes an account password through the AnalyticsServiceClient that its caller
 * must assign to OnDemandClient. ValidateInput checks the three password fields and then calls
 * ChangePassword synchronously. A success is remembered in PasswordWasChanged, so a later
 * validation skips the server call. While a background thread exists, the inputs and OK button are
 * disabled and a background indicator is shown.
 */
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class ChangeTeldedorPasswordDialogPage : DialogPage<ChangeTeldedorPasswordPageContent>
    {
        /// <summary>
        /// Becomes true only when ChangePassword succeeds; after that, ValidateInput goes straight
        /// to the base check instead of sending the change again.
        /// </summary>
        bool PasswordWasChanged
        {
            get;
            set;
        }

        public AnalyticsServiceClient OnDemandClient;

        public ChangeTeldedorPasswordDialogPage()
        {
            Title = "Change TELDEDOR Account Password";
            DialogTitle = Title;
            StartupSize = new Size(487, 352);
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
        }

        public override bool ValidateInput()
        {
            if (PasswordWasChanged)
            {
                return base.ValidateInput();
            }

            if (!ValidateNonEmpty(Content._mOldPassword))
            {
                return false;
            }

            if (!ValidateNonEmpty(Content._mPassword))
            {
                return false;
            }

            // The new password and its confirmation must match before the server is contacted.
            if (!ValidateEqual(Content._mPassword, Content._mPassword2, "Passwords don't match"))
            {
                return false;
            }

            string oldpw = Content._mOldPassword.GetControlString();
            string newpw = Content._mPassword.GetControlString();
            // This is a blocking call on the calling thread, and a false result is reported to the
            // user as a wrong old password.
            PasswordWasChanged = OnDemandClient.ChangePassword(oldpw, newpw);

            if (!PasswordWasChanged)
            {
                UM.Format("Old password doens't match");
                UM.ReportWarning();
                return false;
            }

            return base.ValidateInput();
        }

        protected override void CheckRefreshStatus()
        {
            Content._mBackground.SetVisible(BackgroundThread != null);
            Content._mProps.IsEnabled = (BackgroundThread == null);
            Dialog.OkButton.IsEnabled = (BackgroundThread == null);

            base.CheckRefreshStatus();
        }

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }
    }

}
