/*
 * A document pane that shows one help topic at a time. The topic is hosted in a CustomWebBrowser
 * for RoboHelp7 help systems and in a CustomFrame otherwise, and whichever host is active is the
 * only child of the Content grid. LoadHelpSystem reopens the topic when the help system's current
 * topic differs from the pane's URL, and OpenFile1 picks the host, navigates and records the topic
 * with the application tracker. Navigation events from either host end in OnNewTopic, which sets
 * CurrentTopic, reads metadata from XAML pages for the previous, next and progress commands, and
 * syncs the contents pane when auto-sync is on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using BELRIDOR.FoundationLibrary;
using FL=BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TopicHelpPane : HelpPane
    {
        /// <summary>
        /// Focus goes to the active browser or frame, or to the pane itself before either has been
        /// added.
        /// </summary>
        public override object GetFirstResponder()
        {
            if (Content.Children.Count == 0)
                return this;
            else
                return Content.Children[0];
        }

        public override bool OnCommand(CommandContext cc)
        {
            if (cc.Command is HelpGotoNextTopicCommand)
                return OnHelpGotoNextTopicCommand(cc);
            else if (cc.Command is HelpGotoPreviousTopicCommand)
                return OnHelpGotoPreviousTopicCommand(cc);
            else if (cc.Command is HelpShowSequenceProgressCommand)
                return OnHelpShowSequenceProgressCommand(cc);
            else
                return base.OnCommand(cc);
        }

        /// <summary>
        /// Enabled only when a help system, metadata and a next topic all exist. The execute branch
        /// reads CurrentMeta without a check, so it expects a preceding update pass to have enabled
        /// it.
        /// </summary>
        protected bool OnHelpGotoNextTopicCommand(CommandContext cc)
        {
            var hs = RootHelpSystem;
            if (cc.InUpdate)
            {
                cc.IsEnabled = (hs != null) && (CurrentMeta != null) && (CurrentMeta.NextTopic != null);
                return true;
            }
            OpenTopic(CurrentMeta.NextTopic);
            return true;
        }
        /// <summary>
        /// Mirrors the next-topic handler, using PreviousTopic instead.
        /// </summary>
        protected bool OnHelpGotoPreviousTopicCommand(CommandContext cc)
        {
            var hs = RootHelpSystem;
            if (cc.InUpdate)
            {
                cc.IsEnabled = (hs != null) && (CurrentMeta != null) && (CurrentMeta.PreviousTopic != null);
                return true;
            }
            OpenTopic(CurrentMeta.PreviousTopic);
            return true;
        }
        /// <summary>
        /// Drives a progress control from the metadata: the value is SequenceIndex out of
        /// SequenceLength. On the last topic, which has no next topic, the bar is filled to
        /// SequenceLength and the control disabled, so index 2 of length 5 shows 2/5 while the last
        /// topic shows 5/5. When disabled the bar is zeroed, and executing does nothing.
        /// </summary>
        protected bool OnHelpShowSequenceProgressCommand(CommandContext cc)
        {
            var hs = RootHelpSystem;
            if (cc.InUpdate)
            {
                cc.IsEnabled = (hs != null) && (CurrentMeta != null) && (CurrentMeta.SequenceIndex >= 0);
                if (cc.Command.ProgressControl != null && cc.IsEnabled)
                {
                    var sp = CurrentMeta.SequenceIndex;
                    if (CurrentMeta.NextTopic == null)
                    {
                        sp = CurrentMeta.SequenceLength;
                        cc.IsEnabled = false;
                    }
                    if (cc.Command.ProgressControl.Value != sp)
                    {
                        cc.Command.ProgressControl.Minimum = 0;
                        cc.Command.ProgressControl.Maximum = CurrentMeta.SequenceLength;
                        cc.Command.ProgressControl.Value = sp;
                    }
                }
                else if (cc.Command.ProgressControl != null)
                {
                    cc.Command.ProgressControl.Minimum = 0;
                    cc.Command.ProgressControl.Maximum = 0;
                    cc.Command.ProgressControl.Value = 0;
                }
                return true;
            }
            return true;
        }

        public Grid Content { get; set; }
        public CustomWebBrowser WebBrowser { get; set; }
        public CustomFrame Frame { get; set; }
        /// <summary>
        /// Copied into the frame; LoadHelpSystem sets it from a XAML help system's info file, or to
        /// null for other help systems.
        /// </summary>
        public AnimationFactory DefaultTransition { get; set; }

        public TopicHelpPane()
        {
            DesiredDock = PaneDockStyle.Document;
            Title = "Help Topic";
            this.Name = PaneNames.HelpTopicPaneName;
            EnableAutoFocus = true;
            EnableToolBar = true;
            EnableToolBarBottom = false;
            EnableSafeOpen = true;
            // The browser's navigated event is routed, so this handler on the pane catches it from
            // whichever browser is hosted; the frame's Navigated event is hooked directly in
            // UseFrame.
            AddHandler(CustomWebBrowser.BrowserNavigatedEvent, new RoutedEventHandler(OnWebBrowserNavigated));
        }
        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        protected override void InitializeToolBar(CustomToolBar menu)
        {
            new HelpGotoPreviousTopicCommand().AddTo(menu, this);
            new HelpShowSequenceProgressCommand().AddTo(menu, this);
            new HelpGotoNextTopicCommand().AddTo(menu, this);
            Command.AddSeparator(menu);
            new HelpAddToFavoriteTopicsCommand().AddTo(menu, this);
        }
        protected override void InitializeToolBarBottom(CustomToolBar menu)
        {
            new ViewZoomResetCommand().AddTo(menu, this);
            new ViewZoomDecreaseCommand().AddTo(menu, this);
            new ViewZoomIncreaseCommand().AddTo(menu, this);
            Command.AddSeparator(menu);
            new ViewPreviewModeSinglePageCommand().AddTo(menu, this);
            new ViewPreviewModeTwoPageCommand().AddTo(menu, this);
            new ViewPreviewModeScrollPageCommand().AddTo(menu, this);
            Command.AddSeparator(menu);
            new ViewToggleEnableTransitionsCommand().AddTo(menu, this);
        }

        public override void BuildHeaderContextMenu(ContextMenu menu)
        {
            base.BuildHeaderContextMenu(menu);
            Command.AddSeparator(menu);
            new ViewToggleEnableTransitionsCommand().AddTo(menu, this);
        }

        protected override UIElement CreateContentControl()
        {
            Content = new Grid();
            return Content;
        }

        /// <summary>
        /// Creates the frame once and wires its transition and Navigated handler only then. If the
        /// frame is already the child nothing changes; otherwise it replaces the current child,
        /// with the browser kept in its property for reuse.
        /// </summary>
        protected void UseFrame()
        {
            if (Frame == null)
            {
                Frame = new CustomFrame();
                Frame.DefaultTransition = DefaultTransition;
                Frame.Navigated += new NavigatedEventHandler(OnFrameNavigated);
            }
            if (Content.Children.Count > 0 &&
                Content.Children[0] == Frame)
                return;
            Content.Children.Clear();
            Content.Children.Add(Frame);
        }
        /// <summary>
        /// Same lazy creation and swap for the browser; no handler is attached here, because the
        /// constructor's routed handler already covers it.
        /// </summary>
        protected void UseWebBrowser()
        {
            if (WebBrowser == null)
                WebBrowser = new CustomWebBrowser();
            if (Content.Children.Count > 0 &&
                Content.Children[0] == WebBrowser)
                return;
            Content.Children.Clear();
            Content.Children.Add(WebBrowser);
        }

        protected override void LoadHelpSystem()
        {
            // Reopens only when the help system's current topic differs from the pane's URL, so an
            // unchanged topic is not reloaded.
            if (CurrentUrl != LoadedHelpSystem.CurrentTopic)
            {
                DefaultTransition = null;
                if (LoadedHelpSystem is XamlHelpHelpSystem)
                    DefaultTransition = (LoadedHelpSystem as XamlHelpHelpSystem).InfoFile.DefaultTransition;
                if (Frame != null)
                {
                    Frame.UsedTransition = null;
                    Frame.DefaultTransition = DefaultTransition;
                }
                OpenFile(LoadedHelpSystem.CurrentTopic, true);
            }
        }

        /// <summary>
        /// A null URL shows a note. Otherwise the host is chosen by help system type and is always
        /// the grid's first child afterwards, whether just added or kept, which the checks below
        /// rely on.
        /// </summary>
        protected override void OpenFile1(FL.IUrl url)
        {
            if (url == null)
            {
                NoteText = "There is no selected topic".Paren();
                ShowNote = true;
                return;
            }
            // create web browser or frame
            if (LoadedHelpSystem is RoboHelp7HelpSystem)
                UseWebBrowser();
            else
                UseFrame();
            // open topic
            ShowNote = false;
            if (url != null)
            {
                if (WebBrowser != null && Content.Children[0] == WebBrowser)
                    WebBrowser.Navigate(url);
                else if (Content.Children[0] == Frame)
                {
                    // Before each navigation the frame receives the root help system's document
                    // compiler, when a root help system exists.
                    if (RootHelpSystem != null)
                        Frame.DocumentCompiler = RootHelpSystem.DocumentCompiler;
                    Frame.Navigate(url);
                }
            }
            // track help topic usage
            var url1 = url.ToUrl();
            // When the URL carries no title, the title of the page the frame currently holds is
            // used for tracking.
            if(Frame != null && Frame.Content is System.Windows.Controls.Page && url1.Title.IsNull())
                url1.Title = (Frame.Content as System.Windows.Controls.Page).Title;
            ApplicationTracker.Default.TrackHelpTopic(url1);
        }

        void OnWebBrowserNavigated(object sender, RoutedEventArgs e)
        {
            var e1 = (BrowserNavigatedEventRoutedEventArgs)e;
            var url = new FL.Url(e1.SourceArgs.Uri.ToString());
            OnNewTopic(url);
        }

        /// <summary>
        /// Sets CurrentTopic, passes the help system's current input to the frame, and for URLs
        /// with a XAML extension loads the page to build TopicMetaData. A failed load is ignored
        /// and leaves CurrentMeta at its previous value, as other extensions also do. With
        /// auto-sync on, the contents pane, if present, selects the matching entry.
        /// </summary>
        void OnNewTopic(FL.IUrl url)
        {
            CurrentTopic = url;
            if (Frame != null && LoadedHelpSystem != null)
                Frame.CurrentInput = LoadedHelpSystem.CurrentInput;
            if (url.HasExtensionIn(FL.FileExtensions.Xaml.Extensions))
            {
                try
                {
                    var xf = new BELRIDOR.AppLibrary.XamlPageFile();
                    xf.Load(url);
                    CurrentMeta = new TopicMetaData(xf);
                }
                catch (Exception)
                {
                }
            }
            if (RootHelpSystem != null && RootHelpSystem.IsAutoSyncTocEnabled)
            {
                var toc = RootPane.FindPane<TocHelpPane>();
                if (toc != null)
                    toc.SelectLink(url);
            }
        }

        void OnFrameNavigated(object sender, NavigationEventArgs e)
        {
            // Prefers the event's Uri. When none is given and the navigator is a CustomFrame, its
            // CurrentUrl is used instead; otherwise nothing happens.
            if (e.Uri != null)
            {
                var url = new FL.Url(e.Uri.ToString());
                OnNewTopic(url);
            }
            else if (e.Navigator is CustomFrame)
            {
                var frm = e.Navigator as CustomFrame;
                OnNewTopic(frm.CurrentUrl);
            }
        }
    }
}
