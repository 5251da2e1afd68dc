/*
 * A WPF window base class that serves as the console, log sink and command responder for the panes
 * it hosts. InitializeComponent builds three cached panes, runs the subclass hook
 * InitializeComponent1, assembles a dock of menu, status bar, bottom dock and content panel, then
 * calls EndInitializeComponent1 and picks an icon. On first activation it closes the splash screen
 * and, for the main window, runs startup checks that can shut the application down. A Win32
 * message hook installed on Loaded follows caption drags so the window's pane can be docked into
 * its owner's pane container through PaneDragTargetWindow. Position and size persist through
 * PersistentSettings keyed by RegistryRoot, loaded on request and saved on close.
 */
using BELRIDOR.FoundationLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
    public class CustomWindow : Window, IConsole, IConsoleLog, IResponderController, ICommandResponder
    {
        protected Exception _mSavedException;
        /// <summary>
        /// The three pane fields are assigned only in InitializeComponent, so the logging members
        /// below need that call to have run first.
        /// </summary>
        ErrorListPane _mErrorListPane;
        OutputPane _mOutputPane;
        PropertiesPane _mPropertiesPane;
        Panel _mContentPanel;
        /// <summary>
        /// Inner and root pane containers under the cursor during a drag; SetDragTarget compares
        /// new hits against them to decide whether to re-target, and StartDragging and StopDragging
        /// reset both to null.
        /// </summary>
        public PaneContainer CurrentDragTargetInnerPane;
        public PaneContainer CurrentDragTargetPane;
        HwndSource _hwndSource;
        /// <summary>
        /// The hook delegate is kept in a field so that OnUnhookupFromWin32 can remove the same
        /// instance that OnHookupToWin32 added.
        /// </summary>
        HwndSourceHook _wndProcHandler;
        /// <summary>
        /// Overrides the settings key when set; while null, RegistryRoot falls back to the type
        /// name.
        /// </summary>
        string _mRegistryRoot;
        /// <summary>
        /// Lazily created by Settings and discarded whenever RegistryRoot is assigned.
        /// </summary>
        PersistentSettings _mSettings;

        /// <summary>
        /// Called from OnContextMenuOpened when the menu is empty or AutoRebuildContentMenu is set;
        /// subclasses override to add or replace items. The status bar toggle appears only when
        /// EnableStatusBar is true, and the debug item only in debug mode.
        /// </summary>
        public virtual void BuildContextMenu( ContextMenu menu )
        {
            new ImageCaptureWindowCommand().AddTo( menu, this );
            new WindowResetSizeCommand().AddTo( menu, this );

            if ( EnableStatusBar )
                new WindowToggleStatusBarCommand().AddTo( menu, this );

            Command.AddSeparator( menu );
            new MenuMiscAdvancedCommand().AddTo( menu, this );

            if ( GlobalVariables.IsInDebugMode )
            {
                Command.AddSeparator( menu );
                new MenuContextDebugCommand().AddTo( menu, this );
            }
        }

        /// <summary>
        /// Looked up on every access through Custom.GetExecContext, and the exception properties
        /// below forward to it.
        /// </summary>
        public virtual ExecContext ExecContext
        {
            get { return Custom.GetExecContext( this ); }
        }

        public Exception LastException
        {
            get { return this.ExecContext.LastException; }
        }

        public string LastExceptionString
        {
            get { return this.ExecContext.LastExceptionString; }
        }

        public Exception SavedException
        {
            get { return _mSavedException; }
            set { _mSavedException = value; }
        }

        public IConsoleLog ConsoleLog
        {
            get { return this; }
        }

        /// <summary>
        /// No progress bar is offered; callers receive null.
        /// </summary>
        public IConsoleProgressBar ConsoleProgressBar
        {
            get { return null; }
        }

        /// <summary>
        /// Null until InitializeComponent creates the status bar, and stays null when
        /// EnableStatusBar or EnableContentDock is false.
        /// </summary>
        public IConsoleStatusBar ConsoleStatusBar
        {
            get { return this.StatusBar; }
        }

        public ErrorListPane ErrorListPane
        {
            get { return _mErrorListPane; }
        }

        public OutputPane OutputPane
        {
            get { return _mOutputPane; }
        }

        public PropertiesPane PropertiesPane
        {
            get { return _mPropertiesPane; }
        }

        /// <summary>
        /// Always false here; a subclass overrides it to report cancellation.
        /// </summary>
        public virtual bool CheckAborted()
        {
            return false;
        }

        public virtual void ClearLog( string tab )
        {
            _mOutputPane.ClearLog( tab );
        }

        public virtual void IndentLog( string tab, int dc )
        {
            _mOutputPane.IndentLog( tab, dc );
        }

        /// <summary>
        /// Wraps the text as the entry's LongMessage and routes it through the LogEntry overload.
        /// </summary>
        public virtual void Log( string tab, string message )
        {
            LogEntry entry = new LogEntry();
            entry.LongMessage = message;
            Log( tab, entry );
        }

        /// <summary>
        /// Entries for the exception log go to the error list pane under the entry's
        /// ExceptionSource; all other tabs go to the output pane. Afterwards the matching pane is
        /// raised, or opened in the root pane container when it is not found. That raising happens
        /// only when the content panel is a Pane. Debug and Trace entries are recorded without
        /// raising the output pane.
        /// </summary>
        public virtual void Log( string tab, LogEntry entry )
        {
            if ( tab == ExecContext.ExceptionLogName )
            {
                _mErrorListPane.Log( entry.ExceptionSource, entry );

                if ( Pane != null )
                {
                    // An existing error list pane is focused; otherwise a command opens one
                    // scrolled to this entry's source.
                    Pane pane = Pane.FindPane( PaneNames.ErrorListPaneName );

                    if ( pane != null )
                        pane.BringToFrontAndFocus();
                    else
                        new PaneOpenErrorListPaneCommand( entry.ExceptionSource ).ExecuteOn( this.RootPaneContainer );
                }
            }
            else
            {
                _mOutputPane.Log( tab, entry );

                // Debug and Trace tabs are excluded here, so only other tabs bring the output pane
                // forward.
                if ( tab != ExecContext.DebugLogName
                    && tab != ExecContext.TraceLogName
                    && Pane != null )
                {
                    Pane pane = Pane.FindPane( PaneNames.OutputPaneName );

                    if ( pane != null )
                        pane.BringToFrontAndFocus();
                    else
                        new PaneOpenOutputPaneCommand( tab ).ExecuteOn( this.RootPaneContainer );
                }
            }
        }

        /// <summary>
        /// Returns null; subclasses that build panes by name override it.
        /// </summary>
        public virtual Pane CreatePane( string name )
        {
            return null;
        }

        /// <summary>
        /// The window is its own first responder, so commands reach OnCommand here.
        /// </summary>
        public virtual object GetFirstResponder()
        {
            return this;
        }

        /// <summary>
        /// Dispatches by command type to the three handlers, each of which also answers update
        /// queries. Unknown commands return false so they are left unclaimed.
        /// </summary>
        public virtual bool OnCommand( CommandContext cc )
        {
            if ( cc.Command is WindowResetSizeCommand )
                return OnWindowResetSizeCommand( cc );

            if ( cc.Command is WindowOpenXamlCommand )
                return OnWindowOpenXamlCommand( cc );

            if ( cc.Command is WindowToggleStatusBarCommand )
                return OnWindowToggleStatusBarCommand( cc );

            return false;
        }

        /// <summary>
        /// Backed by a dependency property; OnClosing reads it to decide between dialog
        /// cancellation and a normal pane close.
        /// </summary>
        public bool IsModal
        {
            get { return (bool)this.GetValue( Custom.IsModalProperty ); }
            set { this.SetValue( Custom.IsModalProperty, value ); }
        }

        /// <summary>
        /// These flags are read during InitializeComponent, so they must be set before it runs. The
        /// constructor turns on the status bar, menu, content dock and context menu; the bottom
        /// dock stays off.
        /// </summary>
        public bool EnableStatusBar { get; set; }
        public bool EnableMenu { get; set; }
        public bool EnableContentDock { get; set; }
        public bool EnableBottomDock { get; set; }
        public bool EnableContextMenu { get; set; }
        public bool AutoRebuildContentMenu { get; set; }
        public virtual bool EnableDragDocking { get; set; }
        /// <summary>
        /// Set on the first OnActivated so the first-time work there runs once.
        /// </summary>
        public bool WasActivated { get; internal set; }
        protected bool HasInitializedComponent { get; set; }

        public event EventHandler WindowFirstTimeActivated;

        /// <summary>
        /// Updated by OnGotFocusEvent for every keyboard focus change inside the window.
        /// </summary>
        public DependencyObject LastFocus { get; internal set; }
        /// <summary>
        /// Used by LoadSettings1 when no saved position or size exists, and StartupSize also by the
        /// reset-size command.
        /// </summary>
        public Point? StartupLocation { get; set; }
        public Size? StartupSize { get; set; }
        public Pane Caller { get; set; }
        public bool EnableAutoCenterOnCaller { get; set; }
        public CustomWindow HelpSystemPaneOwner { get; set; }
        public CustomMenu Menu { get; private set; }
        public StatusBar StatusBar { get; private set; }
        public DockPanel BottomDock { get; private set; }
        public DockPanel ContentDock { get; private set; }
        public int WithinLoading { get; set; }
        public int WithinSetControl { get; set; }

        /// <summary>
        /// The setter removes the previous panel from ContentDock before adding the new one, so the
        /// dock holds at most one content panel. It is added after the menu, status bar and bottom
        /// dock, making it the dock's last child and so, by DockPanel's default, the one that fills
        /// the remaining space. StopDragging assigns null to detach the pane.
        /// </summary>
        public Panel ContentPanel
        {
            get { return _mContentPanel; }

            set
            {
                if ( _mContentPanel != null )
                    ContentDock.Children.Remove( _mContentPanel );

                _mContentPanel = value;

                if ( value != null && ContentDock != null )
                    ContentDock.Children.Add( value );
            }
        }
        public CustomWindow CustomOwner { get { return Owner as CustomWindow; } }
        /// <summary>
        /// Null whenever the content panel is not a Pane.
        /// </summary>
        public Pane Pane {  get { return ContentPanel is Pane ? ContentPanel as Pane : null; } }

        /// <summary>
        /// Any container I'm in, else root, else if I'm root, then me.
        /// </summary>
        public Editor RootEditor
        {
            get
            {
                // A window that has a CustomWindow owner takes that owner's answer; a non-custom
                // owner gives null.
                if ( Owner == null && ContentPanel is Editor )
                    return ContentPanel as Editor;

                // else container or root, whichever first

                if ( CustomOwner != null )
                    return CustomOwner.RootEditor;

                return null;
            }
        }

        /// <summary>
        /// A docked pane yields its dock's root container, a PaneContainer content panel is
        /// returned as is, and anything else gives null.
        /// </summary>
        public PaneContainer RootPaneContainer
        {
            get
            {
                if ( ContentPanel is Pane && ( ContentPanel as Pane ).PaneDock != null )
                    return ( PaneContainer )( ContentPanel as Pane ).PaneDock.Root;

                if ( ContentPanel is PaneContainer )
                    return ( PaneContainer )ContentPanel;

                return null;
            }
        }

        /// <summary>
        /// Follows the owner chain to the top window; the result is null if the chain reaches an
        /// owner that is not a CustomWindow.
        /// </summary>
        public CustomWindow RootWindow
        {
            get
            {
                if ( Owner == null )
                    return this;

                if ( CustomOwner != null )
                    return CustomOwner.RootWindow;

                return null;
            }
        }

        /// <summary>
        /// Without a running Application there are no application resources to inherit, so the
        /// defaults are loaded and a clone is merged into this window's own resources. The Win32
        /// hook is attached on Loaded, when the window handle exists, and removed on Closed. The
        /// focus handler is registered with handledEventsToo so focus moves are recorded even when
        /// handled elsewhere.
        /// </summary>
        public CustomWindow()
        {
            if ( Application.Current == null )
            {
                CustomApplication.LoadResources();
                Resources.MergedDictionaries.Add( CustomApplication.DefaultResources.Clone() );
            }

            HelpSystemPaneOwner = this;
            EnableStatusBar = true;
            EnableMenu = true;
            EnableContentDock = true;
            EnableContextMenu = true;
            EnableAutoCenterOnCaller = true;

            Loaded += OnHookupToWin32;
            Closed += OnUnhookupFromWin32;

            AddHandler( Keyboard.GotKeyboardFocusEvent, new RoutedEventHandler( OnGotFocusEvent ), true );
        }

        /// <summary>
        /// Default gives no content panel; subclasses return the panel placed in ContentDock.
        /// </summary>
        protected virtual Panel CreateContentPanel()
        {
            return null;
        }

        /// <summary>
        /// called at the end of InitializeComponent
        /// </summary>
        protected virtual void EndInitializeComponent1()
        {
        }

        /// <summary>
        /// Calls after the first return at once. The properties, output and error list panes are
        /// built before InitializeComponent1 so that subclass code can use them, and the dock is
        /// built after it so subclasses can still change the Enable flags there. With
        /// EnableContentDock false no menu, status bar, content panel or context menu is created.
        /// For the icon, the IconSource URI is tried as a bitmap frame; if that throws, the file is
        /// decoded as an icon and its first frame used; with no IconSource the executable's icon is
        /// used.
        /// </summary>
        public void InitializeComponent()
        {
            if ( HasInitializedComponent ) // this was called earlier in webbrowser case, when initializing webbrowser pane
                return;

            HasInitializedComponent = true;

            if ( Title.IsNull() )
                Title = GlobalVariables.ProgramTitle;

            // req'd by CreateContentPanel productions ( e.g. <PushLogonComponent> inspector )

            _mPropertiesPane = new PropertiesPane();
            _mPropertiesPane.InitializeComponent();
            _mPropertiesPane.EnableClose = true;
            _mPropertiesPane.IsCachedPane = true;

            _mOutputPane = new OutputPane();
            _mOutputPane.InitializeComponent();
            _mOutputPane.EnableClose = true;
            _mOutputPane.IsCachedPane = true;
            _mOutputPane.RegisterLog( "Standard", "Application" ); // displayed to user, marking application feedback
            _mOutputPane.RegisterLog( "Trace", "Trace" );
            _mOutputPane.RegisterLog( "Debug", "Debug" );

            _mErrorListPane = new ErrorListPane();
            _mErrorListPane.InitializeComponent();
            _mErrorListPane.EnableClose = true;
            _mErrorListPane.IsCachedPane = true;
            _mErrorListPane.RegisterLog( "Standard", "Application" );

            // base InitializeComponent typically initializes page variables,
            // controls, openes browser, navigates home page ( triggering loading )

            InitializeComponent1();

            if ( EnableContentDock )
            {
                ContentDock = new DockPanel();
                Content = ContentDock;

                if ( EnableMenu )
                {
                    Menu = new CustomMenu();
                    ContentDock.Children.Add( Menu );
                    DockPanel.SetDock( Menu, System.Windows.Controls.Dock.Top );

                    InitializeMenu( Menu );
                }

                if ( EnableStatusBar )
                {
                    StatusBar = new StatusBar();
                    ContentDock.Children.Add( StatusBar );

                    DockPanel.SetDock( StatusBar, System.Windows.Controls.Dock.Bottom );
                    InitializeStatusBar( StatusBar );
                }

                if ( EnableBottomDock )
                {
                    BottomDock = new DockPanel();
                    ContentDock.Children.Add( BottomDock );
                    DockPanel.SetDock( BottomDock, System.Windows.Controls.Dock.Bottom );
                }

                // most of the time no content panel yet. child classes create it in this method.

                //     ContentDock
                //         Menu <DockPanel>..........
                //         StatusBar <DockPanel>..........
                //         BottomDock <DockPanel>..........
                //         ContentPanel <Panel>.........

                ContentPanel = CreateContentPanel();

                if ( EnableContextMenu )
                {
                    ContextMenu = new CustomContextMenu();
                    ContextMenu.Opened += OnContextMenuOpened;
                }
            }

            // base InitializeComponent1 typically opens up panes, navigates home

            EndInitializeComponent1();

            // base might have set icon from inspector string rep

            if ( Icon == null )
            {
                if ( CustomApplication.IconSource != null )
                {
                    try
                    {
                        Icon = BitmapFrame.Create( CustomApplication.IconSource.ToSystemUri(), BitmapCreateOptions.None,
                            BitmapCacheOption.OnLoad );
                    }
                    catch ( Exception )
                    {
                        IconBitmapDecoder dec = new IconBitmapDecoder(
                            FileSystem.Default.OpenFile( CustomApplication.IconSource ),
                            BitmapCreateOptions.None, BitmapCacheOption.Default );

                        Icon = dec.Frames[ 0 ];
                    }
                }
                else
                    Icon = ImageLoader.Default.GetFileSystemIconFrame( Url.ExecutablePath );
            }
        }

        /// <summary>
        /// Opened also arrives from nested menus, so only the context menu's own event is handled.
        /// Items are rebuilt when the menu is empty or AutoRebuildContentMenu is set; if
        /// BuildContextMenu adds nothing, an About item is added so the menu never opens empty.
        /// </summary>
        private void OnContextMenuOpened( object sender, RoutedEventArgs e )
        {
            if ( e.OriginalSource == ContextMenu )
            {
                if ( ContextMenu.Items.Count == 0 || AutoRebuildContentMenu )
                {
                    ContextMenu.Items.Clear();

                    BuildContextMenu( ContextMenu );

                    if ( ContextMenu.Items.Count == 0 )
                        new PaneOpenAboutPaneCommand().AddTo( ContextMenu, this );

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Subclass hook that runs after the cached panes exist and before the dock is built.
        /// </summary>
        protected virtual void InitializeComponent1()
        {
        }

        /// <summary>
        /// Subclass hook to fill the menu; called only when the content dock and menu are enabled.
        /// </summary>
        protected virtual void InitializeMenu( CustomMenu menu )
        {
        }

        /// <summary>
        /// Subclass hook to fill the status bar; called only when the content dock and status bar
        /// are enabled.
        /// </summary>
        protected virtual void InitializeStatusBar( StatusBar bar )
        {
        }

        /// <summary>
        /// Everything after the base call runs on the first activation only.
        /// </summary>
        protected override void OnActivated( EventArgs e )
        {
            base.OnActivated( e );

            if ( !WasActivated )
            {
                // no other place to turn off the splash screen
                if ( CustomApplication.Current != null
                     && CustomApplication.Current.SplashScreen != null )
                {
                    // A zero timespan closes the splash screen at once; clearing the reference
                    // stops another window from closing it again.
                    CustomApplication.Current.SplashScreen.Close( new TimeSpan( 0 ) );
                    CustomApplication.Current.SplashScreen = null;
                }

                WasActivated = true;
                this.RegisterCommands();

                // The startup checks run only for the application's main window, only when a
                // CustomApplication exists, and not for an Office add-in.
                if ( GlobalVariables.ApplicationType != FoundationLibrary.ApplicationType.OfficeAddIn
                     && CustomApplication.Current != null
                     && this == Application.Current.MainWindow )
                {
                    // An expired application shuts down and returns, skipping the rest of the
                    // first-time work, including the event below.
                    if ( CustomApplication.Current.OnCheckExpired() )
                    {
                        Application.Current.Shutdown();
                        return;
                    }

                    // When the compact database library is mandatory, it is loaded from the
                    // application folder and a static call creates a connection; any exception in
                    // either step counts as the dependency being absent.
                    if ( CustomApplication.Current.SqlCompactDependency == CustomApplication.SqlCompactDependencyType.Mandatory )
                    {
                        Url sqlCompactLView = new Url( "app:BELRIDOR.LinqSqlLibrary.dll" );

                        try
                        {
                            System.Reflection.Assembly.LoadFrom( sqlCompactLView.ToFileSystemPath() );
                            AssemblyHelpers.CallStatic<object>( "BELRIDOR.LinqSqlLibrary.SqlServerCompactDatabase", "CreateCompactConnection", null );
                        }
                        catch ( Exception )
                        {
                            ApplicationTracker.Default.TrackNoSqlCompact();

                            // The user is told the program needs the compact database; both OK and
                            // Cancel end in shutdown, and OK first opens the download page.
                            UM.Format( "{0} needs \"Microsoft SQL Compact\" with at least SP1 to run.\n\nClick 'OK' to navigate to Microsoft's download page.".Fmt(
                                GlobalVariables.ProgramTitle ) );

                            if ( UM.ConfirmOKCancel() )
                            {
                                // Web Install

                                UM.TrySendFile( null, new Url( "http://www.microsoft.com/Sqlserver/2005/en/us/compact-downloads.aspx" ) );
                                CustomApplication.Current.Shutdown();
                                return;
                            }

                            CustomApplication.Current.Shutdown();
                            return;
                        }
                    }

                    // A false license check shuts down without returning here; an exception also
                    // shuts down and returns at once.
                    if ( CustomApplication.LicenseKeyFile != null )
                    {
                        try
                        {
                            bool ok = CustomApplication.Current.OnCheckLicense();

                            if ( !ok )
                                Application.Current.Shutdown();
                        }
                        catch ( Exception ) // background check or non-interactive app
                        {
                            Application.Current.Shutdown();
                            return;
                        }
                    }

                    // torbetra

                    if ( ( Environment.UserDomainName.ContainsIgnoreCase( "torbetra" ) ||
                        CommandLine.GetBool( "torbetra-mode", false ) )
                        && CustomApplication.CheckTorbeTraUsage
                        && ( CustomApplication.LicenseKeyFile == null || GlobalVariables.IsInTrialMode ) )
                    {
                        // The usage dialog is shown when the domain name or the command-line flag
                        // matches, the usage check is enabled, and there is no license key file or
                        // the app is in trial mode; any result other than true shuts the
                        // application down.
                        GenericDialog<PromptTorbeTraUsageDialogPage> dialog = new GenericDialog<PromptTorbeTraUsageDialogPage>();
                        ApplicationTracker.Default.TrackCustomEvent( "UsageOld", "Usage" );

                        if ( !dialog.Run( this ).IsTrue() )
                        {
                            Application.Current.Shutdown();
                            return;
                        }
                    }
                }

                // enable anyone to plug into our first time activiation

                if ( this.Pane != null )
                    this.Pane.OnWindowFirstTimeActivated( e );

                // Raised after the Pane's own first-activation hook, and only on first activation.
                if ( WindowFirstTimeActivated != null )
                    WindowFirstTimeActivated( this, e );

                if ( GlobalVariables.ApplicationType != FoundationLibrary.ApplicationType.OfficeAddIn
                     && CustomApplication.Current != null
                     && this == Application.Current.MainWindow )
                {
                    // The update check starts only after every startup check above has passed.
                    Application.Current.StartCheckForUpdates( CheckTime.Startup );
                }
            }
        }

        /// <summary>
        /// Settings are written after the window has closed, so the final position and size are
        /// saved.
        /// </summary>
        protected override void OnClosed( EventArgs e )
        {
            base.OnClosed( e );

            SaveSettings();
        }

        /// <summary>
        /// Nothing happens if the base or a handler already cancelled. A modal window closed
        /// without a DialogResult gives each descendant Pane a chance to cancel, stopping at the
        /// first that does. Otherwise the content pane's BeginClose decides; when it returns false
        /// the close is cancelled and DialogResult is cleared, inside a try because WPF throws when
        /// DialogResult is set on a window not shown as a dialog.
        /// </summary>
        protected override void OnClosing( System.ComponentModel.CancelEventArgs e )
        {
            base.OnClosing( e );

            if ( e.Cancel )
                return;

            if ( IsModal && DialogResult == null )
            {
                // GenericDialog runs its own dialog cancel
                foreach ( Pane pane in this.EnumerateLogicalDecendents<Pane>() )
                {
                    pane.OnWindowCancelled( e );

                    if ( e.Cancel )
                        break;
                }

                return;
            }

            if ( Pane != null )
            {
                bool canCancel = Pane.BeginClose();

                if ( !canCancel )
                {
                    // user wasn't prompted because pane bailed early

                    try { DialogResult = null; }
                    catch ( Exception ) { }

                    e.Cancel = true;
                }
            }
        }

        private void OnGotFocusEvent( object sender, RoutedEventArgs e )
        {
            // OriginalSource is the element that actually received focus, not the window the
            // handler is attached to.
            DependencyObject control = ( DependencyObject )e.OriginalSource;
            LastFocus = control;
        }

        protected override void OnPreviewKeyDown( KeyEventArgs e )
        {
            base.OnPreviewKeyDown( e );

            // Escape during a drag ends it in Cancel mode, so no docking is performed.
            if ( e.Key == Key.Escape && IsDragging )
            {
                StopDragging( EndMode.Cancel );
            }
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public UserMessenger UM
        {
            get { return UserMessenger.Get( this ); }
        }

        /// <summary>
        /// Walks the visual tree upward to the first Window. A starting Pane with no visual parent
        /// is retried once through its Owner, and Window.GetWindow is a last resort; null means no
        /// window was found.
        /// </summary>
        public static UserMessenger FindUM( DependencyObject c )
        {
            DependencyObject p = c;
            bool triedOwner = false;

            while ( p != null )
            {
                if ( p is Window )
                    return UserMessenger.Get( p as Window );

                DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent( p );

                if ( parent == null )
                {
                    // a pane might not have parents

                    if ( c is Pane && !triedOwner )
                    {
                        p = ( c as Pane ).Owner;
                        triedOwner = true;
                    }
                    else
                        p = null;
                }
                else
                    p = parent;
            }

            Window cp = Window.GetWindow( c );

            if ( cp != null )
                return UserMessenger.Get( cp );

            return null;
        }

        /// <summary>
        /// Answers update queries as always enabled. On execution it serializes the content dock
        /// with XamlWriter and opens the text in the root editor as a xaml document.
        /// </summary>
        protected bool OnWindowOpenXamlCommand( CommandContext cc )
        {
            if ( cc.InUpdate )
            {
                cc.IsEnabled = true;
                return true;
            }

            object thing = this;
            thing = ContentDock;

            string xaml = XamlWriter.Save( thing );

            Url view = new Url( "open:tag" );
            view.OpenAs = "xaml";
            view.Tag = xaml;

            RootEditor.OpenFile( view, true );
            return true;
        }

        /// <summary>
        /// True from StartDragging until StopDragging; the message hook and the Escape key test it.
        /// </summary>
        public bool IsDragging { get; set; }

        /// <summary>
        /// Searches the subpanes of the owner's root container and returns the first pane container
        /// whose bounds hold the screen point, or null.
        /// </summary>
        public PaneContainer FindTargetPane( Point screen )
        {
            CustomWindow rw = ( CustomWindow )Owner;

            if ( rw.RootPaneContainer == null )
                return null;

            foreach ( Pane p in rw.RootPaneContainer.PaneDock.Subpanes )
            {
                PaneContainer container = p.PaneContainer as PaneContainer;

                if ( container != null && container.ContainsMouse( screen ) )
                    return container;
            }

            return null;
        }

        /// <summary>
        /// Returns the owner's root container only when the point lies inside it; with no owner or
        /// no root container, null.
        /// </summary>
        public PaneContainer FindTargetRootPane( Point screen )
        {
            if ( Owner == null )
                return null;

            CustomWindow rw = ( CustomWindow )Owner;

            if ( rw.RootPaneContainer == null )
                return null;

            if ( rw.RootPaneContainer.ContainsMouse( screen ) )
                return rw.RootPaneContainer;
            else
                return null;
        }

        protected void SetDragTarget( Point screen )
        {
            // 1) Search for target -- needs to be a pane (window) container
            // 2) High-light the target -- reset if needed

            CustomWindow rw = ( CustomWindow )Owner;

            // ---------------------------
            // 1) Search for windows target
            // ---------------------------

            PaneContainer foundRootPane = FindTargetRootPane( screen );

            // Inner panes are searched only once the point is inside the owner's root container.
            PaneContainer foundInnerPane = null;
            if ( foundRootPane != null )
                foundInnerPane = FindTargetPane( screen );

            // -------------------------------
            // 2) Determine highlight mode
            // -------------------------------

            // if the current windows and pane does not change simply place the
            // target for boundary and return.

            if ( CurrentDragTargetInnerPane == foundInnerPane && CurrentDragTargetPane == foundRootPane )
            {
                // With the same targets as before, only the dock indicator moves under the cursor;
                // an empty target does nothing.
                if ( CurrentDragTargetInnerPane != null || CurrentDragTargetPane != null )
                    PaneDragTargetWindow.Default.SetTargetDock( screen );

                return;
            }

            CurrentDragTargetInnerPane = foundInnerPane;
            CurrentDragTargetPane = foundRootPane;

            // The cursor has left the root container, so the highlight target is cleared.
            if ( CurrentDragTargetPane == null )
            {
                PaneDragTargetWindow.Default.SetTarget( null );
                PaneDragTargetWindow.Default.SetInnerTarget( foundInnerPane );
            }
            else
            {
                // A new root target opens the indicator window and points it at the root and inner
                // containers.
                PaneDragTargetWindow.Default.Open();
                PaneDragTargetWindow.Default.SetTarget( CurrentDragTargetPane );
                PaneDragTargetWindow.Default.SetInnerTarget( foundInnerPane );
                PaneDragTargetWindow.Default.SetTargetDock( screen );
            }
        }

        protected void StartDragging( Point screen )
        {
            // Earlier targets are cleared so the first SetDragTarget call always counts as a
            // change.
            IsDragging = true;
            CurrentDragTargetInnerPane = null;
            CurrentDragTargetPane = null;
            PaneDragTargetWindow.Default.Open();
        }

        protected void StopDragging( EndMode endMode )
        {
            IsDragging = false;
            // The indicator is hidden in every end mode, including Cancel.
            PaneDragTargetWindow.Default.Hide();

            // When detaching the pane from the root window and there is no existing root window
            // the current target will be empty.

            if ( CurrentDragTargetPane != null && endMode == EndMode.Commit )
            {
                // Docking happens only on Commit with a target and a chosen dock style; otherwise
                // the window keeps its pane.
                if ( PaneDragTargetWindow.Default.SelectedPaneDockStyle != null )
                {
                    PaneDock pdock = CurrentDragTargetPane.PaneDock;
                    IPaneContainer destination = RootPaneContainer;

                    IPaneContainer target = PaneDragTargetWindow.Default.SelectedTarget;
                    // Clearing the content panel detaches this window's root pane container from
                    // the window before the dock moves it into the target.
                    ContentPanel = null;

                    pdock.DockPane( target, destination, PaneDragTargetWindow.Default.SelectedPaneDockStyle.Value );

                    destination.BringToFront( destination );
                    destination.SelectPrimary();
                }        
            }

            // Targets are reset so a later drag starts fresh.
            CurrentDragTargetInnerPane = null;
            CurrentDragTargetPane = null;
        }

        /// <summary>
        /// Cursor position relative to the window, recorded on a caption press and added to later
        /// move positions.
        /// </summary>
        public Point DownLocation { get; set; }

        /// <summary>
        /// Always returns zero; handled is set true only for the right-click messages, so all other
        /// messages keep their default processing.
        /// </summary>
        IntPtr HookHandler( IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled )
        {
            handled = false;

            switch ( msg )
            {
                // WM_MOVE
                case 0x0003:

                    if ( IsDragging )
                    {
                        // lParam packs x in the low 16 bits and y in the next 16; the short casts
                        // keep negative coordinates. For 0x00C8FF9C, x is (short)0xFF9C = -100 and
                        // y is 0xC8 = 200.
                        short xPos = ( short )( lParam.ToInt64() & 0xFFFF );
                        short yPos = ( short )( lParam.ToInt64() >> 16 );

                        // Note initial mouse-click locaation local to window,
                        // while new move location is global.

                        Point screen = new Point( xPos, yPos );
                        screen.Offset( DownLocation.X, DownLocation.Y );

                        SetDragTarget( screen );
                    }

                    break;

                // WM_EXITSIZEMOVE
                case 0x0232:
                    
                    if (IsDragging)
                    {
                        // StopDragging is queued on the dispatcher so docking runs after the move
                        // loop's message has been processed.
                        this.Dispatcher.BeginInvoke(
                            ( Action )( () =>
                            {
                                StopDragging(EndMode.Commit);
                            } ) );
                    }
                    
                    break;

                // WM_NCLBUTTONDOWN
                case 0xA1:

                    short x = ( short )( lParam.ToInt64() & 0xFFFF );
                    short y = ( short )( lParam.ToInt64() >> 16 );

                    Point localForMouseCursor = new Point( x, y );

                    // PointFromScreen needs the window loaded. DownLocation is recorded on every
                    // caption press, but dragging starts only when EnableDragDocking is true.
                    if ( IsLoaded )
                    {
                        DownLocation = this.PointFromScreen( localForMouseCursor );

                        if ( EnableDragDocking )
                            StartDragging( localForMouseCursor );
                    }

                    break;

                // WM_NCRBUTTONDOWN
                case 0xa4:

                    // Only hit-test value 2 with a context menu present opens it, after
                    // OnConfigureContextMenu; marking the message handled keeps it from default
                    // processing.
                    if ( wParam.ToInt32() == 0x2 && ContextMenu != null )
                    {
                        short xPos2 = ( short )( lParam.ToInt64() & 0xFFFF );
                        short yPos2 = ( short )( lParam.ToInt64() >> 16 );

                        OnConfigureContextMenu();
                        ContextMenu.IsOpen = true;
                        handled = true;
                    }

                    break;

                // WM_NCRBUTTONUP
                case 0xa5:

                    // The matching button-up with hit-test value 2 is also marked handled.
                    if ( wParam.ToInt32() == 0x2 )
                    {
                        handled = true;
                    }

                    break;

                // These two messages are accepted and left unhandled.
                case 0xA2:

                    break;

                case 0xA3:

                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Subclass hook run just before the context menu opens from the window frame.
        /// </summary>
        protected virtual void OnConfigureContextMenu()
        {
        }

        protected void OnHookupToWin32( object sender, RoutedEventArgs e )
        {
            WindowInteropHelper helper = new WindowInteropHelper( this );

            // The HwndSource for this window's handle receives every Win32 message before WPF.
            _hwndSource = HwndSource.FromHwnd( helper.Handle );
            _wndProcHandler = new HwndSourceHook( HookHandler );
            _hwndSource.AddHook( _wndProcHandler );
        }

        protected void OnUnhookupFromWin32( object sender, EventArgs e )
        {
            // Guarded because Closed can occur without Loaded having installed the hook.
            if ( _hwndSource != null )
                _hwndSource.RemoveHook( _wndProcHandler );
        }

        /// <summary>
        /// Restores StartupSize when set; otherwise the window sizes itself to its content.
        /// </summary>
        protected bool OnWindowResetSizeCommand( CommandContext cc )
        {
            if ( cc.InUpdate )
            {
                cc.IsEnabled = true;
                return true;
            }

            if ( StartupSize.HasValue )
            {
                Height = StartupSize.Value.Height;
                Width = StartupSize.Value.Width;
            }
            else
                SizeToContent = SizeToContent.WidthAndHeight;

            return true;
        }

        /// <summary>
        /// Returns false when the status bar is disabled, leaving the command unclaimed. Update
        /// queries report whether it exists and is visible; execution hides it when checked and
        /// shows it otherwise.
        /// </summary>
        protected bool OnWindowToggleStatusBarCommand( CommandContext cc )
        {
            if ( !EnableStatusBar )
                return false;

            if ( cc.InUpdate )
            {
                cc.IsEnabled = ( StatusBar != null );
                cc.IsChecked = StatusBar != null && StatusBar.Visibility == Visibility.Visible;
                return true;
            }

            if ( cc.IsChecked )
                StatusBar.Visibility = Visibility.Collapsed;
            else
                StatusBar.Visibility = Visibility.Visible;

            return true;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public string RegistryRoot
        {
            // Falls back to the full type name, so each window class keeps its own settings unless
            // a root is assigned.
            get
            {
                if ( _mRegistryRoot == null )
                    return GetType().ToString();

                return _mRegistryRoot;
            }

            set
            {
                _mRegistryRoot = value;
                // Dropping the cached settings makes the next Settings access use the new root.
                _mSettings = null;
            }
        }

        public PersistentSettings Settings
        {
            get
            {
                // Created on first use under the shared store with the current RegistryRoot.
                if ( _mSettings == null )
                    _mSettings = new PersistentSettings( PersistentSettings.Shared, RegistryRoot );

                return _mSettings;
            }
        }

        public void LoadSettings()
        {
            LoadSettings1();
        }

        /// <summary>
        /// A saved Top wins over StartupLocation. Saved sizes of zero are ignored, and
        /// SizeToContent turns manual only when both are nonzero. With a Caller and no
        /// StartupLocation the window is centred on it: a caller at x 100 and width 400 with a
        /// 200-wide window gives Left = 100 + 200 - 100 = 200.
        /// </summary>
        protected virtual void LoadSettings1()
        {
            if ( Settings.GetDouble( "Top" ) != null )
            {
                double top = Settings.GetDouble( "Top", 0 );
                double left = Settings.GetDouble( "Left", 0 );

                Top = top;
                Left = left;
            }
            else if ( StartupLocation != null )
            {
                Top = StartupLocation.Value.Y;
                Left = StartupLocation.Value.X;
                WindowStartupLocation = WindowStartupLocation.Manual;
            }

            if ( Settings.GetDouble( "Width" ) != null )
            {
                double width = Settings.GetDouble( "Width", 0 );
                double height = Settings.GetDouble( "Height", 0 );

                if ( width != 0 )
                    Width = width;

                if ( height != 0 )
                    Height = height;

                if ( width != 0 && height != 0 )
                    SizeToContent = SizeToContent.Manual;
            }
            else if ( StartupSize != null )
            {
                SizeToContent = SizeToContent.Manual;
                Height = StartupSize.Value.Height;
                Width = StartupSize.Value.Width;
            }

            // center on the caller, if any

            if ( Caller != null )
            {
                if ( StartupLocation == null && EnableAutoCenterOnCaller )
                {
                    Rect rect = Caller.GetScreenBounds();

                    if ( rect.Width > 0 ) // control was loaded enough to give a screen location
                    {
                        WindowStartupLocation = WindowStartupLocation.Manual;

                        Left = rect.X + rect.Width / 2 - Width / 2;
                        Top = rect.Y + rect.Height / 2 - Height / 2;
                    }
                }
            }
        }

        /// <summary>
        ///  writes window and pane locations and sizes.
        /// </summary>
        public void SaveSettings()
        {
            // Window bounds are written first, then the pane layout when the content pane is
            // docked.
            SaveSettings1();

            if ( this.Pane != null && this.Pane.PaneDock != null )
                this.Pane.SavePaneLayout();
        }

        /// <summary>
        /// Subclasses override this to save more values; calling base keeps the bounds.
        /// </summary>
        protected virtual void SaveSettings1()
        {
            Settings.Set( "Top", Top );
            Settings.Set( "Left", Left );

            Settings.Set( "Width", Width );
            Settings.Set( "Height", Height );
        }

        /// <summary>
        /// Same walk as FindUM but stops at the first CustomWindow and returns its StatusBar, which
        /// may be null; there is no Window.GetWindow fallback.
        /// </summary>
        public static StatusBar FindStatusBar( DependencyObject c )
        {
            DependencyObject p = c;
            bool triedOwner = false;

            while ( p != null )
            {
                if ( p is CustomWindow )
                    return ( p as CustomWindow ).StatusBar;

                DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent( p );

                if ( parent == null )
                {
                    // a pane might not have parents

                    if ( c is Pane && !triedOwner )
                    {
                        p = ( c as Pane ).Owner;
                        triedOwner = true;
                    }
                    else
                        p = null;
                }
                else
                    p = parent;
            }

            return null;
        }

        // IConsole

        Dispatcher IConsole.Dispatcher
        {
            // Explicit implementation so IConsole callers reach the window's dispatcher.
            get { return this.Dispatcher; }
        }
    }
}
