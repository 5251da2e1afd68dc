/*
 * Implements help panes built around the root help system. HelpPane tracks that help system and
 * its submit status. When the help system is missing, expired, not invited or already submitted,
 * it shows a note instead of content. It rebuilds its toolbar and content when the help system or
 * the status changes. Topic navigation, search, favorites and TOC syncing find or open sibling
 * panes and hand the work to them. Submitting stamps the current input with user and doc set
 * details and uploads it through a progress dialog, using a submission service client when one is
 * returned and a basic SOAP client otherwise. Commands arrive through OnCommand, where each
 * handler either reports enablement during an update pass or performs the action.
 * BrowseSequenceHelpPane fills a tree with browse-sequence links that open topics when clicked.
 */
namespace BELRIDOR.AppLibrary
{
    using BELRIDOR.FoundationLibrary;
    using global::System;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Windows.Input;
    using global::System.ServiceModel;
    using global::BELRIDOR.WebAppLibrary.BasicServiceReference;
    using global::BELRIDOR.WebAppLibrary.SubmissionServiceReference;
    
    // This class implements the standard help pane.

    public class HelpPane : Pane
    {
        public TopicMetaData CurrentMeta;
        /// <summary>
        /// Last submit status this pane rendered for; CheckRefreshStatus compares it with the
        /// loaded help system's status to notice a change even when the help system object itself
        /// is the same.
        /// </summary>
        public BELRIDOR.FoundationLibrary.SubmitStatus CurrentSubmitStatus = BELRIDOR.FoundationLibrary.SubmitStatus.Pending;
        public HelpPane()
        {
            EnableSend = false;
        }

        /// <summary>
        /// Shown as the pane's note by CheckRefreshStatus when there is no root help system.
        /// </summary>
        protected static string _smNoHelpSystem = "(Can't find a help system for this application)".Paren();
        protected static string _smImportingHelpSystem = "(Preparing the help system for 1st use)".Paren();

        private IUrl _mCurrentTopic;

         /// <summary>
         /// Fills in the identifying fields of the current input, then uploads it asynchronously
         /// behind a dialog that has no close button until something fails. It returns true as soon
         /// as the dialog is started, whatever the outcome of the upload.
         /// </summary>
         protected bool SubmitInput()
        {
            HelpSystem hs = RootHelpSystem;

            hs.CurrentInput.UserGuid = Application.Current.GetUserGuid();
            hs.CurrentInput.DocSetId = hs.DocSetId;
            hs.CurrentInput.DocSetFriendlyName = hs.DocSetFriendlyName;
            hs.CurrentInput.DocSetExpirationDate = hs.DocSetExpirationDate; 
            // Upload time is local time taken when submission begins, not when the service
            // receives it.
            hs.CurrentInput.UploadTime = DateTime.Now;

            hs.CurrentInput.SubmissionServer = hs.SubmissionServer;
            hs.CurrentInput.ReportRecipients = hs.ReportRecipients;

            // A non-null client selects the submission service path; null falls through to the
            // basic web service below.
            var c = GetServiceClient(hs);

            if (c != null)
            {
                var cw = new GenericDialog<UploadDialogPage>();
                cw.ShowAcceptBar = false;
                cw.HasCloseButton = false;
                cw.Title = "Submitting...";
                cw.Page.Content._mLabel.Text = "Submitting your answers...";

                // The handler is attached before the call is started so the completion event
                // cannot be missed; on error the dialog stays open with a close button and the
                // error text, and on success it closes, marks the help system submitted and
                // optionally opens the confirmation page.
                c.ImportDataCompleted += (sender, e) =>
                    {
                        if (e.Error != null)
                        {
                            cw.HasCloseButton = true;
                            cw.Page.Content._mLabel.Text = "Upload failed";
                            cw.Page.Content._mProgress.IsIndeterminate = false;
                            cw.Page.Content._mError.Visibility = Visibility.Visible;
                            cw.Page.Content._mError.Text = e.Error.ToLongString("Submit");
                        }
                        else
                        {
                            cw.Close();
                            // Marking Submitted makes OnNavigateSubmitCommand disable itself, and
                            // the next CheckRefreshStatus sees the status differ from
                            // CurrentSubmitStatus.
                            hs.SubmitStatus = SubmitStatus.Submitted; // Not pending anymore.

                            if (hs.OnSubmittedPage != null)
                            {
                                OpenTopic(hs.OnSubmittedPage);
                            }
                        }
                    };

                // The request is only sent once the dialog is open, so the progress UI is visible
                // before any completion callback can close it or write an error into it.
                cw.DialogOpened += (a, b) =>
                    {
                        cw.Page.Content._mError.Visibility = Visibility.Collapsed;

                        try
                        {
                           // SaveToString runs here, so a failure while building the input XML is
                           // caught below rather than reported through e.Error.
                           c.ImportDataAsync(hs.CurrentInput.SaveToString());  
                        }
                        catch (Exception ex)
                        {
                            cw.HasCloseButton = true;
                            cw.Page.Content._mLabel.Text = "Oops, something went wrong";
                            cw.Page.Content._mProgress.IsIndeterminate = false;
                            cw.Page.Content._mError.Visibility = Visibility.Visible;
                            cw.Page.Content._mError.Text = ex.ToLongString("Generate Input XML");
                        }
                    };

                cw.Run(this);
            }

            // Reached only when no service client was returned; it repeats the same dialog flow
            // against a fixed basic web service endpoint.
            if( c == null )
            {
                // Try the old way

                var cw = new GenericDialog<UploadDialogPage>();
                cw.ShowAcceptBar = false;
                cw.HasCloseButton = false;
                cw.Title = "Uploading...";
                cw.Page.Content._mLabel.Text = "Uploading your answers...";

                // Set up the call to the web service.

                var binding = new BasicHttpBinding();
                binding.Name = "BasicServices";
                var address = new EndpointAddress("http://www.surveyhost.example/basicservice/Asmx.BasicService.asmx");
                var bc = new BasicWebServiceSoapClient(binding, address);
                
                // Same success and failure handling as the submission service path, but for the
                // basic service's SubmitDocInput call.
                bc.SubmitDocInputCompleted += (sender, e) =>
                {
                    if (e.Error != null)
                    {
                        cw.HasCloseButton = true;
                        cw.Page.Content._mLabel.Text = "Upload failed";
                        cw.Page.Content._mProgress.IsIndeterminate = false;
                        cw.Page.Content._mError.Visibility = Visibility.Visible;
                        cw.Page.Content._mError.Text = e.Error.ToLongString("Upload");
                    }
                    else
                    {
                        cw.Close();
                        hs.SubmitStatus = SubmitStatus.Submitted; // Not pending anymore.

                        if( hs.OnSubmittedPage != null )
                        {
                            OpenTopic(hs.OnSubmittedPage);
                        }
                    }
                };
                
                // Closes the dialog on success or shows a "Hello world failed" error, in the same
                // way as the submit handler.
                bc.HelloWorldCompleted += (sender, e) =>
                {
                    if (e.Error != null)
                    {
                        cw.HasCloseButton = true;
                        cw.Page.Content._mLabel.Text = "Hello world failed";
                        cw.Page.Content._mProgress.IsIndeterminate = false;
                        cw.Page.Content._mError.Visibility = Visibility.Visible;
                        cw.Page.Content._mError.Text = e.Error.ToLongString("Hello world");
                    }
                    else
                    {
                        cw.Close();
                    }
                };

                cw.DialogOpened += (a, b) =>
                {
                    cw.Page.Content._mError.Visibility = Visibility.Collapsed;

                    try
                    {
                        bc.SubmitDocInputAsync(hs.CurrentInput.SaveToString());
                    }
                    catch (Exception ex)
                    {
                        cw.HasCloseButton = true;
                        // The endpoint address is included in the message so the user can see
                        // which server the send failed for.
                        cw.Page.Content._mLabel.Text = "Oops, something went wrong when sending to {0}".Fmt(bc.Endpoint.Address);
                        cw.Page.Content._mProgress.IsIndeterminate = false;
                        cw.Page.Content._mError.Visibility = Visibility.Visible;
                        cw.Page.Content._mError.Text = ex.ToLongString("Upload Input XML");
                    }
                };

                cw.Run(this);
            }

            return true;
        }

        /// <summary>
        /// Shows the HelloWorld result, or the error, in a browser alert. If reading e.Result
        /// throws, an empty result is shown instead.
        /// </summary>
        private void c_HelloWorldCompleted(object sender, HelloWorldCompletedEventArgs e)
        {
            if(e.Error != null)
            {
                this.BrowserAlert(e.Error.ToLongString("HelloWorld"));
            }
            else
            {
                string result = "";
                try
                {
                    result = e.Result;
                }
                catch (Exception) {}
                this.BrowserAlert("c_HelloWorldCompleted:" + result);
            }
        }

        // Current topic

        public virtual IUrl CurrentTopic
        {
            get { return _mCurrentTopic; }
            set { _mCurrentTopic = value; }
        }

        // Construction

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }


        protected override void InitializeToolBar(CustomToolBar item)
        {
            base.InitializeToolBar(item);
        }

        // See Pane.CheckRefreshStatus()

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();
            // InitializeComponent runs on every refresh check, before the help system state is
            // examined.
            InitializeComponent();

            // See if help system is ready for display yet.

            HelpSystem hs = RootHelpSystem;

            // With no help system, LoadedHelpSystem is set to null, so a later non-null help
            // system counts as a change and triggers a reload.
            if (hs == null)
            {
                LoadedHelpSystem = hs;
                NoteText = _smNoHelpSystem;
                ShowNote = true;
            }
            else
            {
                // See if the help system has changed since we loaded it.

                bool Reload = (hs != LoadedHelpSystem);

                // Also, see if the submit state has changed and we need to update the context-sensitive stuff (even if the help system hasnt changed)....

                if (Reload || LoadedHelpSystem.SubmitStatus != CurrentSubmitStatus)
                {
                    LoadedHelpSystem = hs;
                    CurrentSubmitStatus = SubmitStatus.Pending;
                    
                    if (hs != null)
                    {
                        // A pending doc set whose expiration date is before today is switched to
                        // Expired; for example, a date of yesterday triggers this, but a date of
                        // today does not.
                        if (hs.SubmitStatus == SubmitStatus.Pending && hs.DocSetExpirationDate.HasValue && hs.DocSetExpirationDate.Value < DateTime.Today)
                        {
                            hs.SubmitStatus = SubmitStatus.Expired; // Override the load status....
                        }

                        // Recorded before the early returns below, so an unchanged status will not
                        // rerun this block on the next check.
                        CurrentSubmitStatus = hs.SubmitStatus;

                        // Expired, not-invited and already-submitted states each show a note and
                        // return, skipping LoadHelpSystem and the toolbar rebuild.
                        if (hs.SubmitStatus == SubmitStatus.Expired)
                        {
                            NoteText = "This {0} expired on {1}".Fmt(hs.DocSetType.ToUIString(), hs.DocSetExpirationDate.Value);
                            ShowNote = true;
                            return;
                        }

                        if (hs.SubmitStatus == SubmitStatus.NotInvited)
                        {
                            NoteText = "You are not invited to this {0}.".Fmt(hs.DocSetType.ToUIString());
                            ShowNote = true;
                            return;
                        }

                        // This uses the status downloaded with the doc set, so a submission made
                        // earlier elsewhere blocks the pane even while the local status is still
                        // pending.
                        if (hs.DownloadedSubmitStatus.HasValue && hs.DownloadedSubmitStatus.Value == SubmitStatus.Submitted)
                        {
                            NoteText = "You have already submitted this {0}.".Fmt(hs.DocSetType.ToUIString());
                            ShowNote = true;
                            return;
                        }

                        if (hs.SubmitStatus == SubmitStatus.Submitted)
                        {
                            return; // All ok!
                        }
                    }
                  

                    // The help system contents are reloaded only when the help system object
                    // changed; a status-only change just rebuilds the toolbar.
                    if (Reload)
                    {
                        LoadHelpSystem();
                    }
                    
                    if (ToolBar != null)
                    {
                        // The toolbar is cleared first so InitializeToolBar does not add its
                        // commands a second time.
                        ToolBar.Items.Clear();
                        InitializeToolBar(ToolBar);
                    }
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to fill their content from LoadedHelpSystem; CheckRefreshStatus
        /// calls it when the help system object changes.
        /// </summary>
        protected virtual void LoadHelpSystem()
        {
        }

        protected override void OnPaneLoadedAndDocked1()
        {
            // The first refresh check happens once the pane is loaded and docked, which is when
            // the root help system can be looked up.
            CheckRefreshStatus();
        }

        // Open a topic in the topic pane

        public bool OpenTopic(IUrl url)
        {
            // Both this pane and the root help system record the requested topic before any pane
            // is opened, so the topic pane can read it from the help system.
            CurrentTopic = url;
            RootHelpSystem.CurrentTopic = url;

            Pane p = FindPane(PaneNames.HelpTopicPaneName);

            // Opens the topic pane when it is missing or hidden, then looks it up again because
            // the command may have created a new pane.
            if (p == null || !p.IsVisible)
            {
                new HelpPaneOpenTopicPaneCommand().ExecuteOn(this);
            }

            p = FindPane(PaneNames.HelpTopicPaneName);

            if (p != null)
            {
                // If the topic page currently shown has invalid input, navigation stops and that
                // pane is brought forward so the user can correct it; the method then returns
                // false.
                if (!p.ValidateInput())
                {
                    p.BringToFrontAndFocus();
                    return false; 
                }

                // The file is opened only when its path differs from the pane's current URL;
                // opening the same topic again only focuses the pane and returns false.
                if (!Url.EqualPaths(p.CurrentUrl, RootHelpSystem.CurrentTopic))
                {
                    p.OpenFile(RootHelpSystem.CurrentTopic, true);
                    return true;
                }

                p.BringToFrontAndFocus();
            }

            return false; // Nothing was done!
        }

        // Begin a search of the help system

        public virtual bool BeginSearch(string phrase)
        {
            // Same find, open if needed, then find again pattern as OpenTopic, but the search
            // itself is handed to the search pane.
            var s = FindPane<SearchHelpPane>();

            if (s == null || !s.IsVisible)
            {
                new HelpPaneOpenSearchPaneCommand().ExecuteOn(this);
            }

            s = FindPane<SearchHelpPane>();

            if (s != null)
            {
                return s.BeginSearch(phrase);
            }

            return false; // Nothing was done!
        }

        // No help system has been loaded

        protected void PromptNoHelpSystem(string what)
        {
            UM.Format("{0}: No help system is loaded", what);
            UM.ConfirmOK();
        }

        // Add a favorite topic to the help system and visit the favorites pane

        protected bool OnHelpAddToFavoriteTopicsCommand(CommandContext cc)
        {
            HelpSystem hs = RootHelpSystem;

            // During an update pass the command is enabled only when there is a help system with a
            // current topic; the execute branch below reads hs directly.
            if (cc.InUpdate)
            {
                cc.IsEnabled = (hs != null && hs.CurrentTopic != null);
                return true;
            }

            hs.AddFavoriteTopic(hs.CurrentTopic);
            new HelpPaneOpenFavoritesPaneCommand().ExecuteOn(this);
            return true;
        }

        // Open a topic

        protected bool OnHelpOpenThisTopicCommand(CommandContext cc)
        {
            HelpSystem hs = RootHelpSystem;
            var index = cc.Command.Argument as IUrl;

            if (cc.InUpdate)
            {
                cc.IsEnabled = (index != null && hs != null);
                return true;
            }

            OpenTopic(index);
            return true;
        }

        // Sync this topic with the table of contents pane

        protected bool OnHelpSyncTocCommand(CommandContext cc)
        {
            HelpSystem hs = RootHelpSystem;

            if (cc.InUpdate)
            {
                cc.IsEnabled = (hs != null && CurrentTopic != null);
                // The manual sync command is hidden while auto sync is on, since the table of
                // contents then follows the current topic itself.
                cc.IsVisible = (hs == null || !hs.IsAutoSyncTocEnabled);
                return true;
            }

            new HelpPaneOpenTocPaneCommand().ExecuteOn(this);

            // The TOC pane is looked up from the root pane after the open command, and the current
            // topic's link is selected in it.
            TocHelpPane p = RootPane.FindPane<TocHelpPane>();

            if (p != null)
            {
                p.SelectLink(CurrentTopic);
            }   

            return true;
        }

        // Enable/disable the auto sync TOC option

        protected bool OnHelpToggleAutoSyncTocCommand(CommandContext cc)
        {
            HelpSystem hs = RootHelpSystem;

            if (cc.InUpdate)
            {
                cc.IsEnabled = (hs != null);
                cc.IsChecked = (hs != null && hs.IsAutoSyncTocEnabled);
                return true;
            }

            // The toggled setting is persisted straight away with SaveSettings.
            hs.IsAutoSyncTocEnabled = !hs.IsAutoSyncTocEnabled;
            hs.SaveSettings();
            return true;
        }

        // Submit the answers (or whatever)

        protected bool OnNavigateSubmitCommand(CommandContext cc)
        {
            HelpSystem hs = RootHelpSystem;

            if (cc.InUpdate)
            {
                // Only a pending doc set can be submitted, so submitted, expired and not-invited
                // states disable this command.
                cc.IsEnabled = (hs != null && hs.SubmitStatus == SubmitStatus.Pending); // Cant submit a non-pending doc
                return true;
            }

            // Validate the input first!

            var p = FindPane<TopicHelpPane>();

            // Invalid input on the topic page aborts the command before anything is sent; with no
            // topic pane, submission goes ahead without validation.
            if (p != null && !p.ValidateInput())
            {
                cc.IsAborted = true;
                return true;
            }

            SubmitInput();
            return true;
        }

        protected bool OnNavigateToSubmitPageCommand(CommandContext cc)
        {
            HelpSystem hs = RootHelpSystem;

            if (cc.InUpdate)
            {
                cc.IsEnabled = (hs != null && hs.SubmitStatus == SubmitStatus.Pending && hs.SubmitPage != null);
                return true;
            }

            OpenTopic(hs.SubmitPage);
            return true;
        }

        // See Pane.OnCommand

        public override bool OnCommand(CommandContext cc)
        {
            // Commands are matched by type in this order; Submit and GotoSubmitPage are also
            // matched by item command name, and anything unmatched goes to the base pane.
            if (cc.Command is HelpOpenThisTopicCommand)
            {
                return OnHelpOpenThisTopicCommand(cc);
            }

            if (cc.Command is HelpAddToFavoriteTopicsCommand)
            {
                return OnHelpAddToFavoriteTopicsCommand(cc);
            }

            if (cc.Command is HelpToggleAutoSyncTocCommand)
            {
                return OnHelpToggleAutoSyncTocCommand(cc);
            }

            if (cc.Command is HelpSyncTocCommand)
            {
                return OnHelpSyncTocCommand(cc);
            }

            if (cc.Command is NavigateSubmitCommand || cc.IsItemCommand("Submit"))
            {
                return OnNavigateSubmitCommand(cc);
            }

            if (cc.Command is NavigateToSubmitPageCommand || cc.IsItemCommand("GotoSubmitPage"))
            {
                return OnNavigateToSubmitPageCommand(cc);
            }

            return base.OnCommand(cc);
        }
    }

    //=========================================================================================
    // Browse sequence (changed to a TreeView)....

    public class BrowseSequenceHelpPane : HelpPane
    {
        public BrowseSequenceHelpPane()
        {
            DesiredDock = PaneDockStyle.Left;
            Title = "Browse Sequence";
            Name = PaneNames.HelpBrowseSequencePaneName;
            EnableAutoFocus = false;
            ContextHelpId = "Help_BrowseSequence_Window";
            EnableToolBar = true;

            // Passing false means clicks already marked handled by the tree do not reach
            // OnItemClicked.
            AddHandler(UIElement.MouseLeftButtonUpEvent, new RoutedEventHandler(OnItemClicked), false);
        }

        private TreeView _mTreeView;

        public TreeView TreeView
        {
            get { return _mTreeView; }
            set { _mTreeView = value; }
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        /// <summary>
        /// Base toolbar items are not added, so this pane's toolbar has only the collapse,
        /// expand-all and expand-root commands.
        /// </summary>
        protected override void InitializeToolBar(CustomToolBar item)
        {
            new ViewCollapseAllCommand().AddTo(item, this);
            new ViewExpandAllCommand().AddTo(item, this);
            new ViewExpandRootCommand().AddTo(item, this);
        }

        protected override UIElement CreateContentControl()
        {
            // The same tree instance is stored as both TreeView and CollapsibleControl.
            TreeView = new CustomTreeView();
            CollapsibleControl = TreeView;
            return TreeView;
        }

        protected override void LoadHelpSystem()
        {
            // Without a browse sequence the pane shows a note and leaves the tree as it was.
            if (!LoadedHelpSystem.HasBrowseSequence)
            { 
                NoteText = ("This help system does not contain a Browse Sequence").Paren();
                ShowNote = true; 
                return; 
            }

            ShowNote = false;
            // The tree is cleared before the help system fills it, so a reload does not add the
            // sequence a second time.
            TreeView.Items.Clear();
            LoadedHelpSystem.LoadBrowseSequence(this);
        }

        private void OnItemClicked(object sender, RoutedEventArgs e)
        {
            // The handler is registered for MouseLeftButtonUp, so the arguments are cast to the
            // mouse button type; only a click whose original source is a TocTreeViewItem with a
            // link opens a topic.
            var ue = (MouseButtonEventArgs)e;
            TocTreeViewItem tn = ue.OriginalSource as TocTreeViewItem;

            if(tn != null && tn.Link != null)
            {
                OpenTopic(tn.Link);
            }
        }
    }
}
