/*
 * Starts the installer as a desktop application with its own branding and program settings, shows
 * its windows without a status bar, and uses a multi-document editor to host installer documents.
 */
using System.Windows;
using System;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace App.Installer
{
    public class InstallerApplication : CustomApplication
    {
        [STAThread]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            Branding.Company = Manufacturer.RallaLio;
            Branding.Name = Brand.Installer;

            InstallerApplication application = new InstallerApplication();
            application.MainInitializeComponent();
            application.Run();
        }

        protected override void InitializeWindow(CustomWindow w)
        {
            base.InitializeWindow(w);
            w.EnableStatusBar = false;
        }

        protected override void InitializeComponent()
        {
            GlobalVariables.RegistryRoot = "Installer";
            GlobalVariables.ProgramShortTitle = "Installer";
            GlobalVariables.ProgramVersion = "1";
            GlobalVariables.ReleaseStatus = ReleaseStatus.Alpha;
        }

        /// <summary>
        /// The application creates this multi-document editor, and that editor creates an
        /// InstallerEditor for each installer file it opens.
        /// </summary>
        protected override Editor CreateEditor()
        {
            return new InstallerMdiEditor();
        }
    }
}
