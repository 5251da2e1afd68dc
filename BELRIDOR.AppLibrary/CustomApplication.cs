/*
 * Hosts the application object and the shared static state the rest of the library reads, such as
 * update endpoints, license file, resources, operate-on target and help window. SharedInitialize
 * runs once from the static constructor to set update endpoints. LoadResources loads the theme
 * dictionary, either straight from the assembly when no WPF Application exists or by merging into
 * the running application's resources. MainInitializeComponent must be called at startup: it loads
 * resources, fills unset news and title settings, hooks unhandled exceptions and, for normal
 * applications, builds the main window and editor through the virtual factory hooks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.IO.IsolatedStorage;
using System.Diagnostics.Contracts;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ServiceModel;
using mshtml;
using System.Windows.Baml2006;
using System.Xaml;
using System.Linq;

using BELRIDOR.FoundationLibrary;
using System.IO.Packaging;
using System.Windows.Resources;

namespace BELRIDOR.AppLibrary
{
    public class CustomApplication : Application
    {
        #region Fields
        
        /// <summary>
        /// Fallback returned by Current only while no WPF Application exists.
        /// </summary>
        private static CustomApplication _smCurrent;
        private static bool _smSharedInitialize = false;
        /// <summary>
        /// Backing field for OperateOnElement; the getter may reset it to null.
        /// </summary>
        private static DependencyObject _smOperateOnElement;

        #endregion

        #region Methods
        
        /// <summary>
        /// StartupUrl is only filled when still unset. Argument 1 (argument 0 is the executable
        /// path) is taken if it names an existing file or starts with one of the listed schemes;
        /// otherwise the "file" option is used, which may leave it null.
        /// </summary>
        protected virtual void ParseCommandLine()
        {
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            if (StartupUrl == null)
            {
                if (commandLineArgs.Length > 1)
                {
                    string url = commandLineArgs[1];
                    if (System.IO.File.Exists(url) ||
                        url.StartsWith("email:") ||
                        url.StartsWith("https:") ||
                        url.StartsWith("http:") )
                    {
                        StartupUrl = new Url(url);
                    }
                }

                if (StartupUrl == null)
                {
                    StartupUrl = CommandLine.GetUrl("file");
                }
            }

            // The current flag is the default, so this switch can turn debug mode on but never
            // off.
            if (CommandLine.GetBool("debug-mode", GlobalVariables.IsInDebugMode))
            {
                GlobalVariables.IsInDebugMode = true;
            }

            string value = CommandLine.GetString("release-status");
            if (value != null)
                GlobalVariables.ReleaseStatus = (ReleaseStatus)Enum.Parse(typeof(ReleaseStatus), value);

            if (CommandLine.GetBool("launch-debugger", false))
            {
                System.Diagnostics.Debugger.Launch();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Prefers WPF's Application.Current; that yields null if the running application is not a
        /// CustomApplication. The set value is used only when no Application exists.
        /// </summary>
        public static new CustomApplication Current
        {
            get { return Application.Current == null ? _smCurrent : Application.Current as CustomApplication; }
            set { _smCurrent = value; }
        }
        
        public static IUrl HelpSystemSource { get; set; }
        
        public static CustomWindow HelpSystemWindow { get; set; }

        public static bool HasLoadedResources { get; set; }


        public static ResourceDictionary DefaultResources { get; set; }

        /// <summary>
        /// Without a running Application, callers get the dictionary LoadResources read directly
        /// from the assembly.
        /// </summary>
        public static ResourceDictionary CurrentResources
        {
            get
            {
                if (Application.Current == null)
                {
                    return DefaultResources;

                }
                return Application.Current.Resources;
            }
        }
        
        public static OperateOn OperateOn { get; set; }

        /// <summary>
        /// Reading this property has side effects. A stored element whose Parent is null has left
        /// the document and is dropped. The same happens to a FrameworkElement whose
        /// InlineUIContainer has no parent. When the element is dropped and the mode was Element,
        /// the mode falls back to Text.
        /// </summary>
        public static DependencyObject OperateOnElement { get { /* match to up to 2 parents */

                if (_smOperateOnElement == null)
                {
                    return null;
                }
                if (_smOperateOnElement is FrameworkContentElement)
                {
                    FrameworkContentElement fce = _smOperateOnElement as FrameworkContentElement;
                    if (fce.Parent == null)
                    {
                        _smOperateOnElement = null;
                        if (OperateOn == OperateOn.Element)
                        {
                            OperateOn = OperateOn.Text;
                        }
                    }
                }
                if (_smOperateOnElement is FrameworkElement)
                {
                    FrameworkElement fe = _smOperateOnElement as FrameworkElement;
                    if (fe.Parent == null)
                    {
                        _smOperateOnElement = null;
                        if (OperateOn == OperateOn.Element)
                        {
                            OperateOn = OperateOn.Text;
                        }
                    }
                    else
                    {
                        if (fe.Parent is InlineUIContainer)
                        {
                            InlineUIContainer iui = fe.Parent as InlineUIContainer;
                            if (iui.Parent == null)
                            {
                                _smOperateOnElement = null;
                                if (OperateOn == OperateOn.Element)
                                {
                                    OperateOn = OperateOn.Text;
                                }
                            }
                        }
                    }
                }
                return _smOperateOnElement; } set { _smOperateOnElement = value; } }

        /// <summary>
        /// Casts the main window directly, so a main window that is not a CustomWindow throws
        /// InvalidCastException.
        /// </summary>
        public CustomWindow CustomMainWindow
        {
            get
            {
                if (Current == null)
                {
                    return null;
                }
                return (CustomWindow)Current.MainWindow;
            }
        }

        public string ApplicationNewsDocumentAddress { get; set; }

        public string ApplicationNewsDocumentFile { get; set; }

        public string ApplicationNewsDocumentFolder { get; set; }

        public string ApplicationNewsServer { get; set; }
        
        public string CompanyNewsDocument { get; set; }
        
        public SplashScreen SplashScreen { get; set; }

        public IUrl StartupUrl { get; set; }

        public SqlCompactDependencyType SqlCompactDependency { get; set; }

        /// <summary>
        /// Null until a CustomWindow main window exists; the exception handler relies on this.
        /// </summary>
        public UserMessenger UM
        {
            get
            {
                CustomWindow cw = CustomMainWindow;
                if (cw == null)
                {
                    return null;
                }
                return cw.UM;
            }
        }

        #endregion

        #region Check for updates

        public static LicenseKeyFile LicenseKeyFile { get; set; }
        public static IUrl CheckForUpdatesUrl { get; set; }

        public static IUrl CheckForUpdatesUrlLocal { get; set; }

        public static IUrl CheckForUpdatesUrlPrimary { get; set; }
        
        public static string CheckForUpdatesProductCode { get; set; }

        public static BackgroundWorker CheckForUpdatesWorker { get; set; }
        
        public static UpdateFile LastUpdateFile { get; set; }       
        
        public static UpdateFile CheckForUpdatesNewVersion { get; set; }
        
        public static DispatcherTimer CheckForUpdatesTimer { get; set; }

        public static IUrl IconSource { get; set; }

        #endregion

        public static bool AllowDeveloperUI { get; set; }
        
        public static bool CheckTorbeTraUsage { get; set; }
        
        /// <summary>
        /// Sets both flags to true and runs SharedInitialize before any static member is first
        /// used.
        /// </summary>
        static CustomApplication()
        {
            AllowDeveloperUI = true;
            CheckTorbeTraUsage = true;
            SharedInitialize();
        }
        
        /// <summary>
        /// Factory hook; MainInitializeComponent places the result in the main window's content
        /// panel.
        /// </summary>
        protected virtual Editor CreateEditor()
        {
            return new TextEditor();
        }
        
        /// <summary>
        /// Factory hook for the main window; InitializeWindow then sees it before its own
        /// InitializeComponent.
        /// </summary>
        protected virtual CustomWindow CreateWindow()
        {
            return new CustomWindow();
        }
        
        protected virtual void InitializeWindow(CustomWindow w)
        {

        }

        protected virtual void InitializeComponent()
        {
            /* in generated code */
        }

        /// <summary>
        /// The flag is set before loading starts, so a second call returns at once even if the
        /// first failed partway.
        /// </summary>
        public static void LoadResources()
        {
            if (HasLoadedResources)
            {
                return;
            }
            HasLoadedResources = true;

            ApplicationType type = GlobalVariables.ApplicationType;
            
            ResourceDictionary resources = new ResourceDictionary();
            // The module name, cut by UpToLastCharacter('.'), forms the pack URI that points at
            // Themes/Generic.xaml.
            string app = typeof(Editor).Assembly.ManifestModule.Name.UpToLastCharacter('.');
            string uri = "pack://application:,,,/{0};component/Themes/Generic.xaml".Fmt(app);
            // With no Application, the compiled theme entry is read from the assembly's embedded
            // resources. It is stored only in DefaultResources and merged nowhere. If no entry
            // matches, DefaultResources is an empty dictionary.
            if (Application.Current == null)
            {

                Stream assemblyStream = typeof(Editor).Assembly.GetManifestResourceStream("BELRIDOR.AppLibrary.g.resources");
                using (Stream stream = assemblyStream)
                {
                    using (System.Resources.ResourceReader reader = new ResourceReader(stream))
                    {
                        System.Collections.IDictionaryEnumerator d = reader.GetEnumerator();
                        while (d.MoveNext())
                        {
                            // Stops at the first entry with this exact key.
                            if (((string)d.Key) == "themes/generic.baml")
                            {
                                Stream s = (Stream)d.Value;
                                using (Baml2006Reader reader2 = new Baml2006Reader(s))
                                {
                                    resources = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(reader2);
                                    break;

                                }
                            }
                        }
                    }
                    DefaultResources = resources;

                }
                return;
            }
            // Loading goes through Source only when an Application is running.
            resources.Source = new Uri(uri);

            // additional resources

            if (type == ApplicationType.OfficeAddIn)
            {
                Stream assemblyStream = typeof(Editor).Assembly.GetManifestResourceStream("BELRIDOR.AppLibrary.g.resources");
                using (Stream stream = assemblyStream)
                using (ResourceReader reader = new ResourceReader(stream))
                {
                    var enumerator = reader.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        string name = enumerator.Key.ToString();
                        // For add-ins, each compiled entry under controls/ or themes/ is loaded
                        // and merged into the application resources one by one.
                        if (name.Contains("controls/") || name.Contains("themes/"))
                        {
                            if (name.Contains(".baml"))
                            {
                                Stream s = (Stream)enumerator.Value;
                                using (Baml2006Reader reader2 = new Baml2006Reader(s))
                                {
                                    resources = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(reader2);

                                    Application.Current.Resources.MergedDictionaries.Add(resources);
                                }
                            }
                        }
                    }
                }
            }

            // When the type is not OfficeAddIn, this merges the Generic.xaml dictionary whose
            // Source was set above.
            Application.Current.Resources.MergedDictionaries.Add(resources);
        }

        /// <summary>
        /// The guard makes repeated calls no-ops. A ResourceManager is created only if none was
        /// assigned.
        /// </summary>
        public static void SharedInitialize()
        {
            if (_smSharedInitialize)
            {
                return;
            }
            _smSharedInitialize = true;

            if (FileSystem.ResourceManager == null)
            {
                FileSystem.ResourceManager = new ResourceManager();
            }

            // The primary update address depends on the branding company: one endpoint for no
            // branding and for the first named company, another for any other company.
            if (Branding.Company == Manufacturer.None)
            {
                CheckForUpdatesUrlPrimary = new Url("http://www.vendor-one.example/updates/CheckVersion.aspx");
            }
            else if (Branding.Company == Manufacturer.JallatoMedia)
            {
                CheckForUpdatesUrlPrimary = new Url("http://www.vendor-one.example/updates/CheckVersion.aspx");
            }
            else
            {
                CheckForUpdatesUrlPrimary = new Url("http://www.vendor-two.example/updates/CheckVersion.aspx");

            }
            CheckForUpdatesUrlLocal = new Url("http://localhost/updates/CheckVersion.aspx");
            
            // The active update address starts as the primary one; the local address is only
            // stored.
            CheckForUpdatesUrl = CheckForUpdatesUrlPrimary;



        }

        /// <summary>
        /// Order matters: resources load before InitializeComponent so generated code can resolve
        /// them. Each news setting, and the title, is filled only if still null. The news address
        /// joins server, "news", folder and file with slashes, so it is built after all three
        /// defaults. Only normal applications parse the command line, register extensions and build
        /// the UI. The editor's WithinLoading counter stays raised from its InitializeComponent
        /// until after Show. The window's RegistryRoot is the editor's root plus "_Window", so
        /// window settings are kept apart from the editor's.
        /// </summary>
        public void MainInitializeComponent()
        {
            LoadResources();

            InitializeComponent();
            if (ApplicationNewsDocumentFolder == null)
            {
                ApplicationNewsDocumentFolder = GlobalVariables.RegistryRoot;
            }

            if (ApplicationNewsDocumentFile == null)
            {
                switch (GlobalVariables.ReleaseStatus)
                {
                    default:
                        ApplicationNewsDocumentFile = "News_V1.0.xaml_Alpha";
                        break;
                    case ReleaseStatus.Beta:
                        ApplicationNewsDocumentFile = "News_V1.0_Beta.xaml";
                        break;
                    case ReleaseStatus.Final:
                        ApplicationNewsDocumentFile = "News_V1.0.xaml";
                        break;
                }
            }
            if (ApplicationNewsServer == null)
            {
                if (Branding.Company == Manufacturer.ValriRex)
                {
                    ApplicationNewsServer = "www.vendor-two.example";
                }
                else if (Branding.Company == Manufacturer.JallatoMedia)
                {
                    ApplicationNewsServer = "www.vendor-one.example";
                }
                else
                {
                    ApplicationNewsServer = "www.vendor-one.example";
                }

            }
            if (CompanyNewsDocument == null)
            {
                if (Branding.Company == Manufacturer.ValriRex)
                {
                    CompanyNewsDocument = "http://{0}/news/ValriRex/News_001.xaml".Fmt(ApplicationNewsServer);
                }
                else if (Branding.Company == Manufacturer.JallatoMedia)
                {
                    CompanyNewsDocument = "http://{0}/news/JallatoMedia/News_001.xaml".Fmt(ApplicationNewsServer);
                }
                else
                {
                    CompanyNewsDocument = "http://{0}/news/Company/News_001.xaml".Fmt(ApplicationNewsServer);
                }
            }

            if (GlobalVariables.ProgramTitle == null)
            {
                GlobalVariables.ProgramTitle = GlobalVariables.CompanyShort + " " + GlobalVariables.ProgramShortTitle + " V" + GlobalVariables.ProgramVersion;
            }

            if (ApplicationNewsDocumentAddress == null &&
                ApplicationNewsDocumentFile != null)
            {
                ApplicationNewsDocumentAddress = "http://{0}/news/{1}/{2}".Fmt(ApplicationNewsServer, 
                    ApplicationNewsDocumentFolder, ApplicationNewsDocumentFile);
            }

            DispatcherUnhandledException += CustomApplication_DispatcherUnhandledException;

            if (GlobalVariables.ApplicationType == ApplicationType.Normal)
            {
                ParseCommandLine();

                TryRegisterFileExtensions();

                CustomWindow w = CreateWindow();
                InitializeWindow(w);
                w.InitializeComponent();

                Editor control = CreateEditor();

                control.WithinLoading++;
                control.InitializeComponent();

                w.Title = control.Title;
                w.RegistryRoot = control.RegistryRoot + "_Window";
                w.ContentPanel = control;
                if (control.StartupSize.HasValue)
                {
                    w.StartupSize = control.StartupSize;
                }
                w.LoadSettings();
                w.Show();

                /* loading end, otherwise the intial size will not be correctly reported */
                control.WithinLoading--;
            }
        }

        private void CustomApplication_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            /* make sure that an exception that occurs after the main window has closed  
             * is treated by the default .NET mechanism, in the exception module */

            if (UM != null)
            {
                // Hands the exception to the main window's messenger for display.
                UM.ReportOpenableException("Something", e.Exception);

                // Marking it handled keeps the application running after the report.
                e.Handled = true;
            }
        }
     
        protected override void OnExit(ExitEventArgs e)
        {
            // Saves the shared persistent storage before the base shutdown processing.
            PersistentStorage.Shared.Save();

            base.OnExit(e);
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            CustomWindow w = MainWindow as CustomWindow;
            // Ending the session is cancelled only when a pane exists and refuses to close.
            e.Cancel = w != null && w.Pane != null && !w.Pane.ConfirmCanClose();

            base.OnSessionEnding(e);
        }
        
        /// <summary>
        /// Expiry is checked first, so an expired copy is disabled even during a trial. A trial
        /// skips the license check. Otherwise a failed license check disables.
        /// </summary>
        public bool CheckDisabled()
        {
            if (OnCheckExpired())
            {
                return true;
            }

            if (GlobalVariables.LicenseKeyStatus == LicenseKeyStatus.InTrial)
            {
                return false;
            }

            if (OnCheckLicense() == false)
            {
                return true;
            }

            return false;
        }

        public bool OnCheckExpired()
        {
            return this.CheckExpired();
        }

        /// <summary>
        /// Virtual so subclasses can replace the license test that CheckDisabled uses.
        /// </summary>
        public virtual bool OnCheckLicense()
        {
            return this.CheckLicense();
        }

        public static void LoadLicenseFile(BELRIDOR.FoundationLibrary.IUrl url)
        {
            LicenseKeyFile = new LicenseKeyFile();
            ((BaseFile)LicenseKeyFile).Load(url);
        }

        /// <summary>
        /// The path is resolved as a relative URI against the application's resources.
        /// </summary>
        public static void LoadLicenseFileFromEmbeddedResource(string path)
        {
            StreamResourceInfo sri = Application.GetResourceStream(
                new Uri(path, UriKind.Relative));
            LicenseKeyFile = new LicenseKeyFile();
            LicenseKeyFile.Load(sri.Stream);
        }

        /// <summary>
        /// Any exception from registration is swallowed so startup continues.
        /// </summary>
        protected void TryRegisterFileExtensions()
        {
            try
            {
                RegisterFileExtensions1();
            }
            catch (Exception)
            {
                ;
            }
        }

        /// <summary>
        /// Does nothing unless overridden.
        /// </summary>
        protected virtual void RegisterFileExtensions1()
        {
        }


        #region Nested type: SqlCompactDependencyType

        public enum SqlCompactDependencyType
        {
            None,
            Mandatory
        }

        #endregion
    }
}
