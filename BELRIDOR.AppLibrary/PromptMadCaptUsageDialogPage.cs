/*
 * A dialog page titled with a fixed greeting and a startup size of 575 by 309. It accepts input
 * only when the hash of the lowercased password entry matches one of three fixed values, and
 * otherwise reports a message and rejects the input.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PromptTorbeTraUsageDialogPage : DialogPage<PromptTorbeTraUsageContent>
    {

        public PromptTorbeTraUsageDialogPage()
        {
            Title = "Hello TorbeTra!";
            StartupSize = new Size(575, 309);

            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {


            base.InitializeComponent1();

        }

        public override bool ValidateInput()
        {


            // ToLower makes the check case-insensitive; the value compared is String.GetHashCode
            // of that lowercased text.
            var xpassword1 = Content._mPassword.GetControlString().ToLower().GetHashCode();
            var xpassword4 = 508827071;
            var xpassword2 = -1177453894;
            var xpassword3 = 1041367360;

            // On a mismatch the message goes through UM and validation stops with false; a match
            // still has to pass the base validation.
            if ((xpassword1 != xpassword2) && (xpassword1 != xpassword3) && (xpassword1 != xpassword4)) 
            {
                UM.Format("Sorry, that is not the correct password");
                UM.ReportException();
                return false;
            }

            return base.ValidateInput();
        }


    }

}
