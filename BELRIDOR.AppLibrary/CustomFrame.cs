/*
 * Hosts navigated content in a WPF frame and adds command handling, link rewriting for documents
 * inside zip files, and animated page transitions. Navigate(IUrl) records CurrentUrl and saves the
 * flow document reader's viewing mode and zoom. It then either loads zipped XAML or HTML itself or
 * hands a system URI to the base frame. The Navigating handler records the content being left in
 * PreviousContent, turns concept links into a routed event and redirects relative links inside
 * zips. Navigated reapplies the saved reader settings as a style, and LoadCompleted compiles the
 * new content and prepares or starts a transition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Xml.Linq;
using mshtml;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class CustomFrame : Frame,
        ITransitionHost,
        ICommandResponder,
        IFindTextTarget
    {
        #region CurrentUrl

        /// <summary>
        /// Set only by Navigate(IUrl). Navigate compares against it to skip repeat navigation
        /// within a zip, and the Navigating handler resolves relative links against it.
        /// </summary>
        public IUrl CurrentUrl { get; private set; }

        #endregion

        #region Dependency Property: IsSearchable
        /// <summary>
        /// Registered in the static constructor as an attached bool with default false. While it is
        /// false, the find handlers return false and leave the command unhandled.
        /// </summary>
        static public readonly DependencyProperty IsSearchableProperty;

        /// <summary>
        /// Follows the two-phase pattern used by every handler here: when cc.InUpdate is set, only
        /// the enabled state is reported, otherwise the action runs. Returning true marks the
        /// command as handled by this frame.
        /// </summary>
        protected bool OnEditFindLoadSelectionCommand(CommandContext cc)
        {
            if (!IsSearchable)
            {
                return false;
            }
            else if (cc.InUpdate)
            {
                cc.IsEnabled = true;
            }
            else
            {
                new PaneOpenFindPaneCommand().ExecuteOn(this);
            }
            return true;
        }

        protected bool OnEditFindNextCommand(CommandContext cc)
        {
            if (!IsSearchable)
            {
                return false;
            }
            else if (cc.InUpdate)
            {
                // Enabled only while a find pane exists, because execution forwards the command to
                // FindTextPane.Current.
                cc.IsEnabled = FindTextPane.Current != null;
            }
            else
            {
                // The same command is re-executed on the find pane, which does the search; this
                // frame's own FindText returns false.
                cc.Command.ExecuteOn(FindTextPane.Current);
                return true;
            }
            return true;
        }

        protected bool OnEditFindReplaceAllCommand(CommandContext cc)
        {
            if (!IsSearchable)
            {
                return false;
            }
            else if (cc.InUpdate)
            {
                // Same rule as find next: the command is enabled only while a find pane exists to
                // receive it.
                cc.IsEnabled = FindTextPane.Current != null;
            }
            else
            {
                cc.Command.ExecuteOn(FindTextPane.Current);
                return true;
            }
            return true;
        }

        protected bool OnEditFindReplaceNextCommand(CommandContext cc)
        {
            if (!IsSearchable)
            {
                return false;
            }
            else if (cc.InUpdate)
            {
                // Enabled only while FindTextPane.Current is non-null, since execution hands the
                // command to that pane.
                cc.IsEnabled = FindTextPane.Current != null;
            }
            else
            {
                cc.Command.ExecuteOn(FindTextPane.Current);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Always reported as enabled, but executing it does nothing here; it still returns true,
        /// so the command counts as handled.
        /// </summary>
        protected bool OnEditSelectAllCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
            }
            return true;
        }

        /// <summary>
        /// Supplies the default value passed to the IsSearchableProperty registration.
        /// </summary>
        public static bool IsDefaultSearchable
        {
            get
            {
                return false;
            }
        }

        public bool IsSearchable
        {
            get { return (bool)GetValue(IsSearchableProperty); }
            set { SetValue(IsSearchableProperty, value); }
        }

        private static object IsSearchableReadCallBack(DependencyObject d, object value)
        {
            return value;
        }
        #endregion

        protected bool OnNavigateBrowseBackCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // The enabled state mirrors CanGoBack from the frame's journal.
                cc.IsEnabled = CanGoBack;
            }
            else
            {
                GoBack();
            }
            return true;
        }

        protected bool OnNavigateBrowseForwardCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // The enabled state mirrors CanGoForward from the frame's journal.
                cc.IsEnabled = CanGoForward;
            }
            else
            {
                GoForward();
            }
            return true;
        }

        protected bool OnNavigateBrowseStopCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // _mLoadCompleted counts navigations begun since the last LoadCompleted, so stop
                // is enabled only while a load is pending. For example, one Navigating that
                // reaches the increment sets it to 1, and LoadCompleted resets it to 0.
                cc.IsEnabled = (this != null && _mLoadCompleted > 0);
            }
            else
            {
                StopLoading();
            }
            return true;
        }

        protected bool OnViewRefreshCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Refresh needs a Source to reload, so it is disabled when the frame has none.
                cc.IsEnabled = Source != null;
            }
            else
            {
                Refresh();
            }
            return true;
        }

        /// <summary>
        /// The frame itself is the object that receives commands first.
        /// </summary>
        public virtual object GetFirstResponder()
        {
            return this;
        }

        /// <summary>
        /// Concrete command types are tested before wrapped system navigation commands. The first
        /// match decides the result, and any other command returns false, which reports it as
        /// unhandled.
        /// </summary>
        public virtual bool OnCommand(CommandContext cc)
        {
            if (cc.Command is ViewToggleEnableTransitionsCommand)
            {
                return OnViewToggleEnableTransitionsCommand(cc);
            }
            else if (cc.Command is EditSelectAllCommand)
            {
                return OnEditSelectAllCommand(cc);
            }
            else if (cc.Command is EditFindLoadSelectionCommand)
            {
                return OnEditFindLoadSelectionCommand(cc);
            }
            else if (cc.Command is EditFindNextCommand)
            {
                return OnEditFindNextCommand(cc);
            }
            else if (cc.IsSystemCommandWrapper(NavigationCommands.BrowseBack))
            {
                return OnNavigateBrowseBackCommand(cc);
            }
            else if (cc.IsSystemCommandWrapper(NavigationCommands.BrowseForward))
            {
                return OnNavigateBrowseForwardCommand(cc);
            }
            else if (cc.IsSystemCommandWrapper(NavigationCommands.BrowseStop))
            {
                return OnNavigateBrowseStopCommand(cc);
            }
            else if (cc.IsSystemCommandWrapper(NavigationCommands.Refresh))
            {
                return OnViewRefreshCommand(cc);
            }
            return false;
        }

        /// <summary>
        /// Handlers are attached on this frame to CustomWebBrowser.ConceptLinkEvent, the same
        /// routed event that RaiseConceptLinkEvent raises.
        /// </summary>
        public event RoutedEventHandler ConceptLink
        {
            add
            {
                AddHandler(CustomWebBrowser.ConceptLinkEvent, value);
            }
            remove
            {
                RemoveHandler(CustomWebBrowser.ConceptLinkEvent, value);
            }
        }

        /// <summary>
        /// The frame is the event source, and the args are returned so that the caller can read
        /// what the handlers set on them.
        /// </summary>
        public ConceptLinkRoutedEventArgs RaiseConceptLinkEvent(string concept)
        {
            ConceptLinkRoutedEventArgs args = new ConceptLinkRoutedEventArgs(
                CustomWebBrowser.ConceptLinkEvent, this, concept);
            RaiseEvent(args);
            return args;
        }

        private Storyboard CurrentStoryboard { get; set; }

        /// <summary>
        /// Registering with IsDefaultSearchable makes each frame non-searchable until IsSearchable
        /// is set, so the find handlers decline by default.
        /// </summary>
        static CustomFrame()
        {
            IsSearchableProperty = DependencyProperty.RegisterAttached("IsSearchable", typeof(bool), typeof(CustomFrame),
                new FrameworkPropertyMetadata(IsDefaultSearchable, FrameworkPropertyMetadataOptions.None, null, null));
        }

        /// <summary>
        /// When set, the Navigating handler saves the outgoing content's input into it before that
        /// content is replaced.
        /// </summary>
        public UserInputFile CurrentInput { get; set; }

        #region EnableTransitions

        public bool EnableTransitions { get; set; }
        #endregion EnableTransitions
        #region PreviousContent

        /// <summary>
        /// The content shown before the current navigation; LoadCompleted uses it as the side a
        /// transition starts from.
        /// </summary>
        public object PreviousContent { get; set; }
        #endregion PreviousContent
        #region OriginalContent

        /// <summary>
        /// The real destination of a transition, recorded in LoadCompleted so that the Navigating
        /// handler can tell it apart from the TransitionPage shown in between.
        /// </summary>
        public object OriginalContent { get; set; }
        #endregion OriginalContent
        #region StartOriginalContent

        /// <summary>
        /// When non-null, it replaces the PreviousContent captured in the Navigating handler.
        /// </summary>
        public object StartOriginalContent { get; set; }
        #endregion StartOriginalContent
        #region DefaultTransition

        /// <summary>
        /// Copied into UsedTransition by LoadCompleted whenever UsedTransition is still null.
        /// </summary>
        public AnimationFactory DefaultTransition { get; set; }
        #endregion DefaultTransition
        #region UsedTransition

        /// <summary>
        /// LoadCompleted fills this only while it is null, so once chosen the transition is reused
        /// by later loads. Navigating stops it when the incoming content is not its transition
        /// page.
        /// </summary>
        public AnimationFactory UsedTransition { get; set; }
        #endregion UsedTransition

        #region DocumentCompiler
        /// <summary>
        /// Optional. When set, Navigate compiles zipped non-Silverlight XAML pages with it, and
        /// LoadCompleted appends its variable sources to the runtime compile.
        /// </summary>
        public DocumentCompiler DocumentCompiler { get; set; }
        #endregion

        /// <summary>
        /// Transitions start enabled. WPF raises the hooked events in the order Navigating,
        /// Navigated, LoadCompleted for each navigation.
        /// </summary>
        public CustomFrame()
        {
            this.EnableTransitions = true;
            this.Navigating += CustomFrame_Navigating;
            this.Navigated += CustomFrame_Navigated;
            this.LoadCompleted += CustomFrame_LoadCompleted;
        }

        void CustomFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // The settings exist only after Navigate has saved them from a FlowDocumentReader.
            // They become an implicit style keyed by the reader type, so a reader created
            // afterwards picks up the stored zoom and viewing mode.
            if (PersistentSettings.Shared.GetString("Frame/ViewingMode", null) != null)
            {
                Style zs = new Style(typeof(FlowDocumentReader));
                zs.SetProperty(FlowDocumentReader.ZoomProperty, PersistentSettings.Shared.GetDouble("Frame/Zoom"));
                zs.SetProperty(FlowDocumentReader.ViewingModeProperty, PersistentSettings.Shared.GetEnum<FlowDocumentReaderViewingMode>("Frame/ViewingMode", FlowDocumentReaderViewingMode.Scroll));
                if (CustomApplication.CurrentResources.Contains(typeof(FlowDocumentReader)))
                {
                    CustomApplication.CurrentResources.Remove(typeof(FlowDocumentReader));
                }
                CustomApplication.CurrentResources[typeof(FlowDocumentReader)] = zs;
            }

            FlowDocumentReader fdr = this.LookupVisualDecendent<FlowDocumentReader>();

            if (this.EnableTransitions)
            {
                // If we get a new input document, the back stack should be removed.
                bool x = false;
                // Back-stack pruning happens only once a transition has been chosen. Finding any
                // journal entry with a null Source removes one back entry, the most recent, even
                // when several such entries exist.
                if (UsedTransition != null)
                {
                    if (this.BackStack != null)
                    {
                        foreach (JournalEntry je in this.BackStack)
                        {
                            if (je.Source == null)
                            {
                                x = true;
                                break;
                            }
                        }
                    }
                    if (x)
                    {
                        RemoveBackEntry();
                    }
                }
            }
        }

        void CustomFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            #region If either are not null, then we are now aborting a transition.
            // The transition is stopped whenever the incoming content is anything other than its
            // own transition page, so a new navigation cuts a running animation short.
            if (UsedTransition != null && UsedTransition.TransitionPage != e.Content)
            {
                UsedTransition.Stop();
            }
            #endregion

            #region EnableTransitions
            if (EnableTransitions)
            {
                // if the current content is already a transition page, the OriginalContent is the intended PreviousContent.
                if (this.Content is TransitionPage)
                {
                    PreviousContent = OriginalContent;
                    // Returning here also skips the concept-link check, input saving, the load
                    // counter and zip link resolution for this navigation.
                    return;
                }
                // if the current content is the OriginalContent (from a transition), keep the previous content as is.
                if (this.Content == OriginalContent && OriginalContent != null)
                {
                    // This early return likewise skips everything below, including the increment
                    // of _mLoadCompleted.
                    return;
                }
            }
            #endregion

            // otherwise, the current content is really the current content.
            PreviousContent = this.Content;
            // StartOriginalContent, when set, takes precedence over the content actually
            // displayed.
            if (StartOriginalContent != null)
            {
                PreviousContent = StartOriginalContent;
            }

            Url url = new Url(e.Uri);
            // Concept links are cancelled and turned into a ConceptLink event that carries the
            // URI's path and query. Focus is first pulled back to the frame.
            if (url.Scheme == "mcconceptlink")
            {
                string concept = e.Uri.PathAndQuery;
                e.Cancel = true;
                this.Focus();
                RaiseConceptLinkEvent(concept);
                return;
            }

            // The input is saved before the frame replaces the outgoing content.
            if (this.Content is FrameworkElement && CurrentInput != null)
            {
                (this.Content as FrameworkElement).SaveInput(CurrentInput);
            }

            // Counts this pending load for the stop command; LoadCompleted resets it.
            ++_mLoadCompleted;

            // A relative link from a page inside a zip is resolved against CurrentUrl. The
            // original navigation is cancelled and the resolved URL is sent through
            // Navigate(IUrl), which loads from the zip.
            if (e.Uri != null && !e.Uri.IsAbsoluteUri && CurrentUrl != null && CurrentUrl.IsWithinZipFile)
            {
                IUrl newUrl = new Url(e.Uri).ToResolved(CurrentUrl);
                // Links starting with Content/ from a document whose inner path starts with
                // _XamlHelp are placed under _XamlHelp/ in the same outer zip. For example,
                // Content/a.xaml becomes _XamlHelp/Content/a.xaml.
                if (e.Uri.ToString().StartsWith("Content/"))
                {
                    IUrl dontNeed;
                    IUrl old = CurrentUrl.ExtractZipFile(out dontNeed);
                    if (old.ToString().StartsWith("_XamlHelp"))
                    {
                        newUrl = Url.CreateWithinZip(dontNeed, new Url("_XamlHelp/" + e.Uri.ToString()));
                    }
                }
                e.Cancel = true;
                this.Navigate(newUrl);
                return;
            }

            return;
        }

        /// <summary>
        /// Number of navigations begun since the last completed load; a value above zero enables
        /// the stop command.
        /// </summary>
        int _mLoadCompleted = 0;

        /// <summary>
        /// Runs once the new content is in place. It patches HTML content, restores custom
        /// properties and runs the runtime XAML compiler. It then picks a transition and either
        /// prepares it for real content or, when a TransitionPage has loaded, starts it.
        /// </summary>
        void CustomFrame_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Resetting here marks that no load is pending, which disables the stop command.
            _mLoadCompleted = 0;
            FlowDocumentReader fdr = this.LookupVisualDecendent<FlowDocumentReader>();
            if (this.Content is WebBrowser)
            {
                PatchHtml();
            }

            if (this.Content is DependencyObject)
            {
                (this.Content as DependencyObject).SerializeCustomProperties(SerializationLoop.Unserialize);

                // Variable sources are collected from this frame and its ancestors first, and any
                // from DocumentCompiler are appended after them.
                XamlCompiler xc = new XamlCompiler();
                xc.Mode = BaseCompiler.CompileMode.Runtime;
                foreach (IVariableSource vs in
                    (this as DependencyObject)
                    .EnumerateParentsAndSelf<IVariableSource>())
                {
                    xc.VariableSources.Add(vs);
                }
                if (DocumentCompiler != null)
                {
                    xc.VariableSources.AddRange(DocumentCompiler.VariableSources);
                }
                xc.Compile(this.Content as DependencyObject);
            }

            // If UsedTransition is not explicitly set, we can grab the default
            if (UsedTransition == null)
            {
                UsedTransition = DefaultTransition;
            }
            // If UsedTransition (even after DefaultTransition was examined) is not explicitly assigned, we choose an automatic transition if there is content.
            if (UsedTransition == null && this.Content != null)
            {
                // TryCreate may still return null, in which case the check below runs no
                // transition for this load.
                UsedTransition = AnimationFactory.TryCreate(this.Content as object);
            }

            if (EnableTransitions && UsedTransition != null)
            {
                object content = this.Content;
                // Preparation needs real content that is not a TransitionPage, differs from the
                // recorded OriginalContent and has a PreviousContent to animate from. For example,
                // going from page A to page B: B loads, OriginalContent becomes B, and the
                // transition is prepared from A to B. When a TransitionPage later loads, the else
                // branch begins the animation.
                if (!(this.Content is TransitionPage) && OriginalContent != this.Content && PreviousContent != null && this.Content != null)
                {
                    OriginalContent = this.Content;
                    UsedTransition.PrepareTransition(this, PreviousContent, this.Content);
                }
                else if (this.Content is TransitionPage)
                {
                    UsedTransition.BeginTransition();
                }
            }
        }

        /// <summary>
        /// Finds the first link whose class is whtbtnshow and hides the element nine parent levels
        /// above it by setting its display to none. Any exception from the HTML document model,
        /// including a missing ancestor, is caught and ignored, so the page still shows.
        /// </summary>
        protected void PatchHtml()
        {
            if (this.Content is WebBrowser)
            {
                WebBrowser webBrowser = this.Content as WebBrowser;
                try
                {
                    HTMLDocumentClass doc = webBrowser.Document as HTMLDocumentClass;
                    if (doc != null)
                    {
                        IHTMLDocument2 htmldoc = webBrowser.Document as IHTMLDocument2;
                        if (htmldoc != null)
                        {
                            foreach (var link in htmldoc.links)
                            {
                                IHTMLElement ihtmle = link as IHTMLElement;
                                if (ihtmle != null)
                                {
                                    if (ihtmle.className == "whtbtnshow")
                                    {
                                        ihtmle.parentElement.parentElement
                                            .parentElement.parentElement
                                            .parentElement.parentElement
                                            .parentElement.parentElement
                                            .parentElement.style.display = "none";
                                        // Only the first matching link is processed.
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
        }

        #region - used to reconfigure tool-bars on Frame control (remove options).
        /// <summary>
        /// Setting this applies it at once through Reconfigure. Reconfigure also runs from
        /// OnApplyTemplate and OnRender, so the value takes effect once the template elements
        /// exist.
        /// </summary>
        public bool EnableSystemToolBar
        {
            get { return _mEnableSystemToolBar; }
            set { _mEnableSystemToolBar = value; Reconfigure(); }
        }
        bool _mEnableSystemToolBar = true;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Reconfigure();
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            Reconfigure();
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Looks up the template element named PageCountAndButtons and shows or collapses the
        /// nearest Grid above it. If either element is absent, nothing changes.
        /// </summary>
        private void Reconfigure()
        {
            FrameworkElement page = this.LookupVisualDecendentByName("PageCountAndButtons");
            if (page != null)
            {
                Grid g = page.FindVisualAncestor<Grid>();
                if (g != null)
                {
                    if (EnableSystemToolBar)
                    {
                        g.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        g.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Zipped XAML is loaded, compiled and shown as Content directly. Zipped HTML-like files
        /// are saved to a temporary .htm file that the base frame then navigates to. Everything
        /// else goes to the base frame as a system URI.
        /// </summary>
        public void Navigate(IUrl url)
        {
            if (url.Equals(CurrentUrl) && url.IsWithinZipFile)
            {
                // Avoid needless navigation, which in the case of zipped documents, will
                // reset history.
                return;
            }

            // Set before any loading, so that links followed from the new page are resolved
            // against this address.
            CurrentUrl = url;

            FlowDocumentReader fdr = this.LookupVisualDecendent<FlowDocumentReader>();
            if (fdr != null)
            {
                // The Navigated handler turns these saved values into a style for the next reader.
                PersistentSettings.Shared.Set("Frame/ViewingMode", fdr.ViewingMode);
                PersistentSettings.Shared.Set("Frame/Zoom", fdr.Zoom);
            }

            if (url.IsWithinZipFile)
            {
                IUrl outerUrl = null;
                // Only the outer zip URL is used from this call; it decides the Silverlight
                // handling below.
                url.ExtractZipFile(out outerUrl);
                if (url.HasExtensionIn(FileExtensions.Xaml.Extensions))
                {
                    ZipFile zipFile = FileSystem.Default.AcquireZipFile(url);
                    XamlPageFile page = null;

                    if (page == null)
                    {
                        page = new XamlPageFile();

                        page.Load(url);
                        // Silverlight pages get their HyperlinkButton Content moved into element
                        // text. Other pages are compiled with DocumentCompiler when one is set.
                        if (outerUrl.HasExtensionIn(FileExtensions.Silverlight.Extensions))
                        {
                            foreach (XElement xe in page.Root.XDescendants("HyperlinkButton"))
                            {
                                // Content must be of hyperlinkbutton, instead of as attribute, or it will not work in Silverlight.
                                string content = xe.GetString("Content");
                                xe.Value = content;
                                xe.SetAttribute("Content", (string)null);
                            }
                        }
                        else if (DocumentCompiler != null)
                        {
                            DocumentCompiler.Compile(page);
                        }

                        page.LoadInternalWithPatchedResources();
                        // The loaded page is stored as the zip's cached document for this URL.
                        zipFile.SetCachedDocument(url, page);
                    }
                    this.Content = page.Content;
                    return;
                }
                else if (url.HasExtensionIn(FileExtensions.HtmlLike.Extensions))
                {
                    ZipFile zipFile = FileSystem.Default.AcquireZipFile(url);
                    XHtmlFile htmlFile = null;
                    IUrl tempUrl = null;

                    if (htmlFile == null)
                    {
                        htmlFile = new XHtmlFile();

                        htmlFile.Load(url);
                        zipFile.SetCachedDocument(url, htmlFile);

                        // The HTML is saved to a temporary file. Its DisposableUrl wrapper is
                        // added to ThingsToDispose of the enclosing editor, or of the main
                        // window's root editor when none is found.
                        tempUrl = FileSystem.Default.GenerateTemporary("htm");
                        DisposableUrl due = new DisposableUrl(tempUrl);
                        Editor ed = this.FindEditor();
                        if (ed == null)
                        {
                            ed = CustomApplication.Current.CustomMainWindow.RootEditor;
                        }
                        ed.ThingsToDispose.Add(due);
                        htmlFile.Save(tempUrl);
                    }
                    // The base frame shows the temporary copy, so CurrentUrl keeps the zipped
                    // address while Source holds the temporary one.
                    base.Navigate(tempUrl.ToSystemUri());
                    return;
                }
            }
            base.Navigate(url.ToSystemUri());
        }

        public void SelectPrimary()
        {
            this.Focus();
        }

        #region EnableTransitions
        /// <summary>
        /// During update, the checked state mirrors EnableTransitions; execution flips it. The
        /// navigation handlers read the flag, so the change applies from the next navigation.
        /// </summary>
        protected bool OnViewToggleEnableTransitionsCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsChecked = EnableTransitions;
            }
            else
            {
                EnableTransitions = !EnableTransitions;
            }
            return true;
        }
        #endregion
        #region IFindTextTarget Members

        /// <summary>
        /// The frame reports itself as read-only and declines find. FindText returns false, and
        /// both replace methods throw NotSupportedException.
        /// </summary>
        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool FindText(IFindTextSource options)
        {
            return false;
        }

        public int ReplaceAllText(IFindTextSource options)
        {
            throw new NotSupportedException();
        }

        public bool ReplaceText(IFindTextSource options)
        {
            throw new NotSupportedException();
        }
        #endregion
        #region ITransitionHost Members

        /// <summary>
        /// These explicit implementations give the transition the frame's rendered size.
        /// </summary>
        double ITransitionHost.ActualHeight
        {
            get
            {
                return this.ActualHeight;
            }
        }

        double ITransitionHost.ActualWidth
        {
            get
            {
                return this.ActualWidth;
            }
        }
        #endregion
    }
}
