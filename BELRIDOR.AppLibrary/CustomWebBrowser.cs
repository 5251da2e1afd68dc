/*
 * Hosts a WPF WebBrowser as this control's content and connects it to the application's command
 * routing and routed events. The inner browser's Navigated and LoadCompleted events are raised
 * again as bubbling BrowserNavigated and BrowserLoadCompleted events. Links with the
 * "mcconceptlink" scheme are cancelled and raised as ConceptLink instead. A counter shared by the
 * Navigating and LoadCompleted handlers records pending loads and drives the Stop command. On
 * Loaded, a hook on the host window's message procedure catches left-button presses in the
 * browser's native child window and moves focus here. OnCommand dispatches select-all, find and
 * browser navigation commands, and the find commands take part only when IsSearchable is true.
 */
using System;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using mshtml;

using BELRIDOR.FoundationLibrary;

using Microsoft.Win32;

namespace BELRIDOR.AppLibrary
{
    /// <summary/>
    /// <remarks/>
    public class CustomWebBrowser : UserControl, ICommandResponder, IFindTextTarget
    {
        /// <summary>
        /// Created once in the constructor and set as this control's Content. Every command and
        /// event handler below works on this instance.
        /// </summary>
        private WebBrowser _mInternalBrowser;
        /// <summary>
        /// Counts Navigating events since the last LoadCompleted. For example, two navigations in a
        /// row raise it to 2, and the next load completion resets it to 0. A value above 0 enables
        /// the Stop command.
        /// </summary>
        private int _mLoadCompleted;

        /// <summary/>
        /// <remarks/>
        public Point LastLocation { get; set; }

        #region WndProc
        private HwndSource _hwndSource;
        /// <summary>
        /// The delegate is kept in a field so that RemoveHook is given the same instance that
        /// AddHook received.
        /// </summary>
        private HwndSourceHook _wndProcHandler;
        private IntPtr HookHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // handled is always left false, so every message still reaches normal window
            // processing.
            handled = false;
            // While the control is not visible, all messages pass through untouched.
            if (!IsVisible) return IntPtr.Zero;

            WpfWin32Wrapper.Msgs m = (WpfWin32Wrapper.Msgs)msg;
            switch (m)
            {
                // Clicks inside the browser's native child window reach WPF only as
                // WM_PARENTNOTIFY, whose wParam low word carries the child's mouse message.
                case WpfWin32Wrapper.Msgs.WM_PARENTNOTIFY:
                    {
                        short low = BitHelpers.LoWord(wParam.ToInt32());
                        WpfWin32Wrapper.Msgs lowMsg = (WpfWin32Wrapper.Msgs)low;
                        switch (lowMsg)
                        {
                            case WpfWin32Wrapper.Msgs.WM_LBUTTONDOWN:
                                // The hook sees clicks for the whole window, so focus is taken
                                // only when the press falls inside this control's bounds.
                                LastLocation = WpfWin32Wrapper.GetMousePosition();
                                if (this.ContainsMouse(LastLocation)) Focus();
                                break;
                        }
                    }
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary/>
        /// <remarks/>
        protected void OnHookupToWin32(object sender, RoutedEventArgs e)
        {
            // Hooks the message procedure of the top-level window that currently contains this
            // control.
            Window w = Window.GetWindow(this);
            _hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(w).Handle);
            _wndProcHandler = HookHandler;
            _hwndSource.AddHook(_wndProcHandler);
        }

        /// <summary/>
        /// <remarks/>
        protected void OnUnhookupFromWin32(object sender, EventArgs e)
        {
            // Removes the hook added in OnHookupToWin32. The null check skips removal when no hook
            // was ever added.
            if (_hwndSource != null) _hwndSource.RemoveHook(_wndProcHandler);
        }
        #endregion

        #region Text finding.
        /// <summary/>
        /// <remarks/>
        public bool IsReadOnly { get { return true; } }

        /// <summary/>
        /// <remarks/>
        public bool FindText(IFindTextSource options)
        {
            // Every search reports no match.
            return false;
        }

        /// <summary/>
        /// <remarks/>
        public int ReplaceAllText(IFindTextSource options)
        {
            throw new NotSupportedException();
        }

        /// <summary/>
        /// <remarks/>
        public bool ReplaceText(IFindTextSource options)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region ConceptLink Event

        /// <summary/>
        /// <remarks/>
        public static readonly RoutedEvent ConceptLinkEvent = EventManager.RegisterRoutedEvent("ConceptLinkEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebBrowser));

        /// <summary/>
        /// <remarks/>
        public event RoutedEventHandler ConceptLink { add { AddHandler(ConceptLinkEvent, value); } remove { RemoveHandler(ConceptLinkEvent, value); } }

        /// <summary/>
        /// <remarks/>
        public ConceptLinkRoutedEventArgs RaiseConceptLinkEvent(string concept)
        {
            // The args are returned so the caller can inspect them after all handlers have run.
            ConceptLinkRoutedEventArgs args = new ConceptLinkRoutedEventArgs(ConceptLinkEvent, this, concept);
            RaiseEvent(args);
            return args;
        }
        #endregion

        #region Commands.

        /// <summary/>
        /// <remarks/>
        protected bool OnNavigateBrowseBackCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Back and forward are enabled from the inner browser's own navigation history.
                cc.IsEnabled = _mInternalBrowser.CanGoBack;
                return true;
            }
            _mInternalBrowser.GoBack();
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnNavigateBrowseForwardCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = _mInternalBrowser.CanGoForward;
                return true;
            }
            _mInternalBrowser.GoForward();
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnNavigateBrowseStopCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Stop is enabled only while a navigation has started and not yet completed
                // (counter above 0). Executing it does nothing.
                cc.IsEnabled = _mInternalBrowser == null ? false : (_mLoadCompleted > 0 );
                return true;
            }
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewRefreshCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Refresh is enabled only when a Source is set, and it reloads by navigating to
                // that same Source again.
                cc.IsEnabled = _mInternalBrowser == null ? false : _mInternalBrowser.Source != null;
                return true;
            }
            _mInternalBrowser.Navigate(_mInternalBrowser.Source);
            return true;
        }
        #endregion

        #region BrowserNavigated Event

        /// <summary/>
        /// <remarks/>
        public static readonly RoutedEvent BrowserNavigatedEvent = EventManager.RegisterRoutedEvent("BrowserNavigatedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebBrowser));

        /// <summary/>
        /// <remarks/>
        public event RoutedEventHandler BrowserNavigated { add { AddHandler(BrowserNavigatedEvent, value); } remove { RemoveHandler(BrowserNavigatedEvent, value); } }

        /// <summary/>
        /// <remarks/>
        public BrowserNavigatedEventRoutedEventArgs RaiseBrowserNavigatedEvent(System.Windows.Navigation.NavigationEventArgs sargs)
        {
            BrowserNavigatedEventRoutedEventArgs args = new BrowserNavigatedEventRoutedEventArgs(BrowserNavigatedEvent, this, sargs);
            RaiseEvent(args);
            return args;
        }
        #endregion

        #region IsSearchable property.
        /// <summary/>
        /// <remarks/>
        public static readonly DependencyProperty IsSearchableProperty = DependencyProperty.RegisterAttached("IsSearchable", typeof(Boolean), typeof(CustomWebBrowser), 
            new FrameworkPropertyMetadata(IsDefaultSearchable, FrameworkPropertyMetadataOptions.None, null, null));

        /// <summary/>
        /// <remarks/>
        public static bool IsDefaultSearchable
        {
            get { return false; }
        }

        /// <summary/>
        /// <remarks/>
        public bool IsSearchable
        {
            get { return (bool)GetValue(IsSearchableProperty); }
            set { SetValue(IsSearchableProperty, value); }
        }

        /// <summary/>
        /// <remarks/>
        private static object IsSearchableReadCallBack(DependencyObject d, object value)
        {
            return value;
        }
        #endregion

        #region BrowserLoadCompleted
        /// <summary/>
        /// <remarks/>
        public static readonly RoutedEvent BrowserLoadCompletedEvent = EventManager.RegisterRoutedEvent("BrowserLoadCompletedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebBrowser));

        /// <summary/>
        /// <remarks/>
        public event RoutedEventHandler BrowserLoadCompleted { add { AddHandler(BrowserLoadCompletedEvent, value); } remove { RemoveHandler(BrowserLoadCompletedEvent, value); } }

        /// <summary/>
        /// <remarks/>
        public BrowserLoadCompletedEventRoutedEventArgs RaiseBrowserLoadCompletedEvent(System.Windows.Navigation.NavigationEventArgs sargs)
        {
            BrowserLoadCompletedEventRoutedEventArgs args = new BrowserLoadCompletedEventRoutedEventArgs(BrowserLoadCompletedEvent, this, sargs);
            RaiseEvent(args);
            return args;
        }
        #endregion

        /// <summary/>
        /// <remarks/>
        public WebBrowser InternalBrowser
        {
            get { return _mInternalBrowser; }
        }

        /// <summary/>
        /// <remarks/>
        public Boolean Is404
        {
            get
            {
                // Counts as 404 when there is no HTML document, when the unencoded URL contains
                // "404" anywhere, or when nameProp starts with "404". A URL such as ".../item4040"
                // therefore also counts.
                HTMLDocumentClass mydoc = _mInternalBrowser.Document as HTMLDocumentClass;
                if (mydoc == null) { return true; }
                if (mydoc.IHTMLDocument4_get_URLUnencoded().Contains("404")) { return true; }
                if (mydoc.nameProp.StartsWith("404")) { return true; }
                return false;
            }
        }

        /// <summary/>
        /// <remarks/>
        public CustomWebBrowser()
        {
            // Both the wrapper and the inner browser are focusable, so focus can land on either.
            Focusable = true;
            _mInternalBrowser = new WebBrowser();
            _mInternalBrowser.Focusable = true;
            Content = _mInternalBrowser;
            // The window hook can only be installed once the control is in a window, which is why
            // it waits for Loaded.
            Loaded += OnHookupToWin32;
            _mInternalBrowser.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(_mInternalBrowser_LoadCompleted);
            _mInternalBrowser.Navigating += new System.Windows.Navigation.NavigatingCancelEventHandler(_mInternalBrowser_Navigating);
            _mInternalBrowser.Navigated += new System.Windows.Navigation.NavigatedEventHandler(_mInternalBrowser_Navigated);
        }

        void _mInternalBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null)
            {
                if (e.Uri.Scheme == "mcconceptlink")
                {
                    String url = e.Uri.PathAndQuery;
                    // Cancelling stops the browser from trying to load the custom scheme itself.
                    e.Cancel = true;
                    Focus();
                    RaiseConceptLinkEvent(url);
                }
            }

            // Counted for every Navigating event, including cancelled ones.
            _mLoadCompleted++;
        }

        void _mInternalBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The counter is reset and the page patched before the event is raised, so
            // BrowserLoadCompleted handlers see the patched document.
            _mLoadCompleted = 0;
            PatchHtml();
            RaiseBrowserLoadCompletedEvent(e);
        }

        /// <summary/>
        /// <remarks/>
        protected void PatchHtml()
        {
            // Patch the google help pages hiding a DIV.
            try
            {
                // Scans the document's links for the first element with class "whtbtnshow" and
                // hides one of its ancestors. Any exception, such as a missing ancestor, is
                // swallowed, so pages without that structure load unchanged.
                HTMLDocumentClass mydoc = _mInternalBrowser.Document as HTMLDocumentClass;

                if (mydoc != null)
                {
                    IHTMLDocument2 doc = _mInternalBrowser.Document as IHTMLDocument2;
                    if (doc != null)
                    {
                        foreach (Object o in doc.links)
                        {
                            IHTMLElement e = o as IHTMLElement;
                            if (e != null)
                            {
                                // We need to get rid of the "Switch to old Google Help"
                                if (e.className == "whtbtnshow")
                                {
                                    // Walks nine parentElement steps up from the link, sets that
                                    // ancestor's display to "none", and stops after the first
                                    // match.
                                    e.parentElement.parentElement.parentElement.parentElement.parentElement.parentElement.parentElement.parentElement.parentElement.style.display = "none";
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        void _mInternalBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            RaiseBrowserNavigatedEvent(e);
        }

        /// <summary/>
        /// <remarks/>
        public void Navigate(IUrl url)
        {
            // The IUrl is converted with ToSystemUri before it is handed to the inner browser.
            InternalBrowser.Navigate(url.ToSystemUri());
        }

        /// <summary/>
        /// <remarks/>
        public void SelectPrimary()
        {
            try
            {
                // Reads Document inside a try and throws the value away, ignoring any exception,
                // before taking focus.
                Object document = InternalBrowser.Document;
            }
            catch (Exception)
            {
            }
            Focus();
        }

        /// <summary/>
        /// <remarks/>
        public virtual object GetFirstResponder()
        {
            return this;
        }

        /// <summary/>
        /// <remarks/>
        public virtual Boolean OnCommand(CommandContext cc)
        {
            // EditSelectAllCommand
            if (cc.Command is EditSelectAllCommand) return OnEditSelectAllCommand(cc);
            // Only find-load-selection and find-next are dispatched here. The replace handlers
            // below are not reached from OnCommand.
            if (cc.Command is EditFindLoadSelectionCommand) return OnEditFindLoadSelectionCommand(cc);
            if (cc.Command is EditFindNextCommand) return OnEditFindNextCommand(cc);

            // NavigationCommands
            if (cc.IsSystemCommandWrapper(NavigationCommands.BrowseBack)) return OnNavigateBrowseBackCommand(cc);
            if (cc.IsSystemCommandWrapper(NavigationCommands.BrowseForward)) return OnNavigateBrowseForwardCommand(cc);
            if (cc.IsSystemCommandWrapper(NavigationCommands.BrowseStop)) return OnNavigateBrowseStopCommand(cc);
            if (cc.IsSystemCommandWrapper(NavigationCommands.Refresh)) return OnViewRefreshCommand(cc);
            return false;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnEditFindLoadSelectionCommand(CommandContext cc)
        {
            // When the page is not searchable, returning false leaves the command unhandled by
            // this control.
            if (!IsSearchable) return false;
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }

            // Opens the find pane with this browser as the target.
            new PaneOpenFindPaneCommand().ExecuteOn(this);
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnEditFindNextCommand(CommandContext cc)
        {
            if (!IsSearchable) return false;
            if (cc.InUpdate)
            {
                // Find-next is enabled only while a find pane exists, and executing it forwards
                // the same command to that pane.
                cc.IsEnabled = FindTextPane.Current != null;
                return true;
            }
            cc.Command.ExecuteOn(FindTextPane.Current);
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnEditFindReplaceAllCommand(CommandContext cc)
        {
            if (!IsSearchable) return false;
            if (cc.InUpdate)
            {
                cc.IsEnabled = FindTextPane.Current != null;
                return true;
            }
            cc.Command.ExecuteOn(FindTextPane.Current);
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnEditFindReplaceNextCommand(CommandContext cc)
        {
            if (!IsSearchable) return false;
            if (cc.InUpdate)
            {
                cc.IsEnabled = FindTextPane.Current != null;
                return true;
            }
            cc.Command.ExecuteOn(FindTextPane.Current);
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnEditSelectAllCommand(CommandContext cc)
        {
            // Select-all reports enabled and handled but does not change the page's selection.
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            return true;
        }
    }
}
