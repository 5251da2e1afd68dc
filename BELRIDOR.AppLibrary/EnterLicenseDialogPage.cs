/*
 * A dialog page where the user types a license key, with Try and Purchase buttons and a note on
 * how many trial days remain. OnCommand sends Try and Purchase to their handlers. When the context
 * is only updating state (InUpdate), those handlers set the enabled flag and return without
 * acting. ValidateInput checks the key. AcceptInput then saves the current key and copies its
 * status into GlobalVariables.
 */
using System.Windows.Controls;
using System.Windows;
using System.Resources;
using System.Windows.Markup;
using BELRIDOR.FoundationLibrary;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

namespace BELRIDOR.AppLibrary
{
    public class EnterLicenseDialogPage : DialogPage<EnterLicensePageContent>
    {
        public EnterLicenseDialogPage()
        {
            this.Title = "Enter License Key";
            this.DialogTitle = this.Title;
            this.DialogOkCaption = "Enter License";
            this.InitializeComponent();
            this.StartupSize = new Size(576, 420);
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            int days = CustomApplication.LicenseKeyFile.TrialDaysLeft;
            // TrialDaysLeft of -1 marks an ended trial, so Try is disabled. A value of 1 gets the
            // singular wording. Any other value, including 0, gets the plural form, so 5 shows
            // "You have 5 more days left of your trial period".
            if (days == -1)
            {
                this.Content._mTry.IsEnabled = false;
                ExtensionMethods_FrameworkElement.SetControlValue(this.Content._mRemaining, "Your trial period has ended".Paren());
            }
            else if (days == 1)
            {
                ExtensionMethods_FrameworkElement.SetControlValue(this.Content._mRemaining, "You have 1 more day left of your trial period".Fmt(days).Paren());
            }
            else
            {
                ExtensionMethods_FrameworkElement.SetControlValue(this.Content._mRemaining, "You have {0} more days left of your trial period".Fmt(days).Paren());
            }
        }

        public override bool AcceptInput()
        {
            // The key is written to storage before its status is published globally.
            CustomApplication.LicenseKeyFile.WriteKeyToStorage(CustomApplication.LicenseKeyFile.CurrentKey);
            GlobalVariables.LicenseKeyStatus = CustomApplication.LicenseKeyFile.CurrentKey.CurrentStatus;
            return base.AcceptInput();
        }

        public override bool ValidateInput()
        {
            // A key that fails ValidateLicenseKey stops validation before the base checks run.
            if (!this.ValidateLicenseKey(Content._mLicenseKey, CustomApplication.LicenseKeyFile))
            {
                return false;
            }
            return base.ValidateInput();
        }

        protected bool OnPurchaseCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            PurchaseLicenseDialogPage page = new PurchaseLicenseDialogPage();
            Dialog dialog = new Dialog(page);
            dialog.Run(this.CustomWindow);
            // The key box is filled only when the purchase dialog returned a key.
            if (!page.LicenseKey.IsNull())
            {
                this.Content._mLicenseKey.Text = page.LicenseKey;
            }
            return true;
        }

        protected bool OnTryCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Try stays available while TrialDaysLeft is 0 or more, which matches the button
                // being disabled at -1.
                cc.IsEnabled = (CustomApplication.LicenseKeyFile.TrialDaysLeft >= 0);
                return true;
            }
            UM.Format("The software will now run in Trial Mode.\n\nCertain functionality might be disabled, see \"Tools \\ About\" for details.");
            bool yes = UM.ConfirmOKCancel();
            if (yes)
            {
                GlobalVariables.LicenseKeyStatus = LicenseKeyStatus.InTrial;
                // The global status becomes InTrial even though the window's DialogResult is
                // false.
                this.CustomWindow.DialogResult = false;
            }
            return true;
        }

        public override bool OnCommand(CommandContext cc)
        {
            if (cc.IsItemCommand("Try"))
            {
                return this.OnTryCommand(cc);
            }
            if (cc.IsItemCommand("Purchase"))
            {
                return this.OnPurchaseCommand(cc);
            }
            return base.OnCommand(cc);            
        }
    }
}
