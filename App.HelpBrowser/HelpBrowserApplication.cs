/*
 * Entry point and application object for the help browser. Main sets branding, creates the
 * application, initializes it and starts Run. The constructor fills static GlobalVariables, the
 * icon source and the 128x128 application image. The application supplies its editor through
 * CreateEditor and adds its own file icon registration after the base extension registration.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using System;
using System.Windows;
namespace App.HelpBrowser
{
    public class HelpBrowserApplication : CustomApplication
    {
        /// <summary>
        /// WPF needs its UI thread in a single-threaded apartment.
        /// </summary>
        [System.STAThread()]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            Branding.Company = Manufacturer.NorreVel;
            Branding.Name = Brand.NorreVel;
            int argCount = System.Environment.GetCommandLineArgs().Length;
            HelpBrowserApplication application = new HelpBrowserApplication();
            // Initialization has to finish before Run starts the message loop.
            application.MainInitializeComponent();
            application.Run();
        }
        public HelpBrowserApplication() : base()
        {
            CustomApplication.IconSource = new Url("embedded:$exe$/HelpBrowser.ico");
            GlobalVariables.RegistryRoot = "DocViewer";
            GlobalVariables.ProgramFileSystemFolder = "Doc Viewer";
            GlobalVariables.ProgramShortTitle = "Doc Viewer";
            GlobalVariables.ProgramVersion = "1";
            GlobalVariables.ReleaseStatus = ReleaseStatus.Beta;
            this.ApplicationNewsDocumentFile = "News_V1.0.xaml";
            CheckForUpdatesProductCode = "{B9E093E3-8872-4AE9-A4FC-740C3C67460B}";
            BELRIDOR.AppLibrary.ImageLoader.Default.Image_Application128x128 = BELRIDOR.AppLibrary.ImageLoader.Default.GetSource(new Url("embedded:$exe$/Application/HelpBrowser128x128.png"));
        }
        protected override void InitializeComponent()
        {
        }
        protected override Editor CreateEditor()
        {
            return new HelpBrowserMdiEditor();
        }
        protected override void RegisterFileExtensions1()
        {
            // Base registration runs first, then the help-browser file icon installer is
            // registered as well.
            base.RegisterFileExtensions1();
            ((FileIconInstaller)(new HelpBrowserFileIconInstaller())).Register();
        }
    }
}
