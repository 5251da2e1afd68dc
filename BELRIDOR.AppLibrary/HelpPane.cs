/*
 * Base pane for the help UI. It remembers which HelpSystem it last loaded and, on each refresh,
 * either shows a note (import in progress, import failure, no help system, expired, not invited,
 * already submitted) and stops, or reloads content and rebuilds the toolbar. Help commands are
 * routed through OnCommand, and each handler reports enablement during the update pass and acts
 * otherwise. Opening topics, searching and concept links are delegated to other panes located with
 * FindPane, which are opened by command when they are absent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using BELRIDOR.FoundationLibrary;
using System.ServiceModel;
using BELRIDOR.AppLibrary.BasicServiceReference;

namespace BELRIDOR.AppLibrary
{
	public class HelpPane : Pane
	{
		public virtual IUrl CurrentTopic { get; set; }
		/// <summary>
		/// True only when a help system is loaded and its doc set type reports itself as mobile.
		/// </summary>
		public Boolean InPhoneOrEmulator {get { return RootHelpSystem != null && RootHelpSystem.DocSetType.IsMobile(); } }

		public TopicMetaData CurrentMeta;
		/// <summary>
		/// Status seen at the last refresh; CheckRefreshStatus compares it with
		/// LoadedHelpSystem.SubmitStatus to detect a status change that needs re-evaluation.
		/// </summary>
		public SubmitStatus CurrentSubmitStatus;

		public HelpPane()
		{
			EnableSend = false;
			// Concept links raised as routed events by a CustomWebBrowser inside this pane are
			// caught here and handled by OnConceptLink.
			AddHandler(CustomWebBrowser.ConceptLinkEvent, new RoutedEventHandler(OnConceptLink));
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void InitializeToolBar(CustomToolBar item)
		{
			base.InitializeToolBar(item);
		}

		protected static String _smNoHelpSystem = "Can't find a help system for this application".Paren();
		protected static String _smImportingHelpSystem = "Preparing the help system for 1st use".Paren();

		/// <summary>
		/// Checks are ordered: an import in progress, then an import failure, then a missing help
		/// system; each shows a note and returns without loading. After that, the block runs when
		/// the root help system changed or its submit status differs from the last one recorded.
		/// </summary>
		protected override void CheckRefreshStatus()
		{
			base.CheckRefreshStatus();
			InitializeComponent();
			HelpSystem rhs = RootHelpSystem;
			if(RootPane.ImportingHelpSystem)
			{
				NoteText = _smImportingHelpSystem;
				ShowNote = true;
				return;
			}
			if(RootPane.ImportingHelpSystemException != null)
			{
				NoteText = "Help import failed".Colon() + " " + RootPane.ImportingHelpSystemException.Message;
				ShowNote = true;
				return;
			}
			if(rhs == null)
			{
				// Records null so that a help system appearing later compares unequal and triggers
				// a reload.
				LoadedHelpSystem = rhs;
				NoteText = _smNoHelpSystem;
				ShowNote = true;
				return;
			}

			Boolean reload = rhs != LoadedHelpSystem;
			if(reload || LoadedHelpSystem.SubmitStatus != CurrentSubmitStatus) 
			{
				LoadedHelpSystem = rhs;
				CurrentSubmitStatus = SubmitStatus.Pending;

				if(rhs != null)
				{
					if(rhs.SubmitStatus == SubmitStatus.Pending)
					{
						// A pending doc set whose expiration date is strictly before today becomes
						// Expired; one expiring today stays Pending.
						if(rhs.DocSetExpirationDate != null)
						{
							if(rhs.DocSetExpirationDate.Value < DateTime.Today)
							{
								rhs.SubmitStatus = SubmitStatus.Expired;
							}
						}
					}

					// Recording the status here means a later refresh with the same system and
					// status skips this block.
					CurrentSubmitStatus = rhs.SubmitStatus;
					if(rhs.SubmitStatus == SubmitStatus.Expired)
					{
						NoteText = "This {0} expired on {1}".Fmt(rhs.DocSetType.ToUIString(), rhs.DocSetExpirationDate.Value);
						ShowNote = true;
						return;
					}
					else if(rhs.SubmitStatus == SubmitStatus.NotInvited)
					{
						NoteText = "You are not invited to this {0}.".Fmt(rhs.DocSetType.ToUIString());
						ShowNote = true;
						return;
					}
					else if(rhs.DownloadedSubmitStatus != null)
					{
						if(rhs.DownloadedSubmitStatus.Value == SubmitStatus.Submitted) 
						{
							NoteText = "You have already submitted this {0}.".Fmt(rhs.DocSetType.ToUIString());
							ShowNote = true;
							return;
						}
					}
					// A submitted doc set returns before loading content or rebuilding the
					// toolbar.
					if(rhs.SubmitStatus == SubmitStatus.Submitted) return;
				}

				// Content is reloaded only when the help system itself changed; a status-only
				// change just rebuilds the toolbar.
				if(reload) LoadHelpSystem();

				if(ToolBar != null) { ToolBar.Items.Clear(); InitializeToolBar(ToolBar); }
			}
		}

		/// <summary>
		/// Hook for subclasses, called from CheckRefreshStatus when a different help system is
		/// seen; it does nothing here.
		/// </summary>
		protected virtual void LoadHelpSystem()
		{
		}

		protected override void OnPaneLoadedAndDocked1()
		{
			CheckRefreshStatus();
		}

		/// <summary>
		/// Each command handler has two phases: during the update pass it sets IsEnabled and
		/// returns, otherwise it acts. The action phase dereferences rhs and relies on the update
		/// pass having enabled the command only when it is non-null.
		/// </summary>
		protected Boolean OnHelpAddToFavoriteTopicsCommand(CommandContext cc) 
		{
			HelpSystem rhs = RootHelpSystem;
			if(cc.InUpdate) { cc.IsEnabled = rhs != null && rhs.CurrentTopic != null; return true; }
			rhs.AddFavoriteTopic(rhs.CurrentTopic);
			new HelpPaneOpenFavoritesPaneCommand().ExecuteOn(this);
			return true;
		}

		protected Boolean OnHelpOpenThisTopicCommand(CommandContext cc) 
		{
			HelpSystem rhs = RootHelpSystem;
			IUrl url = cc.Command.Argument as IUrl;
			if(cc.InUpdate) { cc.IsEnabled = url != null && rhs != null ; return true; }
			OpenTopic(url);
			return true;
		}

		protected Boolean OnHelpSyncTocCommand(CommandContext cc) 
		{ 
			HelpSystem rhs = RootHelpSystem;
			// The manual sync button is hidden while auto-sync is on.
			if(cc.InUpdate) { cc.IsEnabled = rhs != null && CurrentTopic != null; cc.IsVisible = rhs == null || !rhs.IsAutoSyncTocEnabled; return true; }
			new HelpPaneOpenTocPaneCommand().ExecuteOn(this);
			TocHelpPane tocPane = RootPane.FindPane<TocHelpPane>();
			if(tocPane != null)	tocPane.SelectLink(CurrentTopic);
			return true;
		}

		protected Boolean OnHelpToggleAutoSyncTocCommand(CommandContext cc) 
		{
			HelpSystem rhs = RootHelpSystem;
			if(cc.InUpdate) { cc.IsEnabled = rhs != null; cc.IsChecked = rhs != null && rhs.IsAutoSyncTocEnabled; return true; }
			// The toggle is persisted immediately through SaveSettings.
			rhs.IsAutoSyncTocEnabled = !rhs.IsAutoSyncTocEnabled;
			rhs.SaveSettings();
			return true;
		}

		protected Boolean OnNavigateSubmitCommand(CommandContext cc) 
		{
			HelpSystem rhs = RootHelpSystem;
			// Submission is possible only while the status is Pending; if the topic pane's input
			// fails validation, the command is aborted and nothing is sent.
			if(cc.InUpdate) { cc.IsEnabled = rhs != null && rhs.SubmitStatus == SubmitStatus.Pending; return true; }
			TopicHelpPane pane = this.FindPane<TopicHelpPane>();
			if(pane != null && !pane.ValidateInput()) { cc.IsAborted = true; return true; }
	
			SubmitInput();
			return true;
		}

		protected Boolean OnNavigateToSubmitPageCommand(CommandContext cc) 
		{
			HelpSystem rhs = RootHelpSystem;
			if(cc.InUpdate) { cc.IsEnabled = rhs != null && rhs.SubmitStatus == SubmitStatus.Pending && rhs.SubmitPage != null; return true; }
			OpenTopic(rhs.SubmitPage);
			return true;
		}

		/// <summary>
		/// The first matching command wins. Submit and GotoSubmitPage can also arrive as item
		/// commands named by string; anything unmatched goes to the base pane.
		/// </summary>
		public override Boolean OnCommand(CommandContext cc) 
		{
			if(cc.Command is HelpOpenThisTopicCommand) return OnHelpOpenThisTopicCommand(cc);
			if(cc.Command is HelpAddToFavoriteTopicsCommand) return OnHelpAddToFavoriteTopicsCommand(cc);
			if(cc.Command is HelpToggleAutoSyncTocCommand) return OnHelpToggleAutoSyncTocCommand(cc);
			if(cc.Command is HelpSyncTocCommand) return OnHelpSyncTocCommand(cc);
			if(cc.Command is NavigateSubmitCommand || cc.IsItemCommand("Submit")) return OnNavigateSubmitCommand(cc);
			if(cc.Command is NavigateToSubmitPageCommand || cc.IsItemCommand("GotoSubmitPage")) return OnNavigateToSubmitPageCommand(cc);
			return base.OnCommand(cc);
		}

		/// <summary>
		/// Builds a BasicHttpBinding client to the doc-input server on each call and sends
		/// CurrentInput serialized to a string.
		/// </summary>
		protected Boolean SubmitInput() 
		{
			HelpSystem rhs = RootHelpSystem;

			BasicHttpBinding binding = new BasicHttpBinding();
			binding.Name = "BasicServices"; 
			String address = WebServiceAddresses.DocInputServer;
			EndpointAddress endPoint = new EndpointAddress(address);

			BasicWebServiceSoapClient client = new BasicWebServiceSoapClient(binding, endPoint);

			client.SubmitDocInput(rhs.CurrentInput.SaveToString());

      		return true;
		} 

		/// <summary>
		/// The URL is made absolute against the help system's folder and recorded both here and on
		/// the help system. The topic pane is opened if it is missing or hidden. Returns false when
		/// no topic pane can be found or the current page fails validation, in which case that pane
		/// is focused instead. The file is reopened only when its path differs from the current
		/// one.
		/// </summary>
		public Boolean OpenTopic(IUrl url)
		{
			url = url.ToAbsolute(RootHelpSystem.SourceUrl.ToFolder());
			CurrentTopic = url;
			RootHelpSystem.CurrentTopic = url;
			Pane pane = FindPane(PaneNames.HelpTopicPaneName);
			if(pane == null || !pane.IsVisible)
			{
				new HelpPaneOpenTopicPaneCommand().ExecuteOn(this);
				pane = FindPane(PaneNames.HelpTopicPaneName);
			}
			if(pane != null)
			{
				if(!pane.ValidateInput())
				{
					pane.BringToFrontAndFocus();
					return false;
				}
				if(!Url.EqualPaths(pane.CurrentUrl, RootHelpSystem.CurrentTopic))
				{
					pane.OpenFile(RootHelpSystem.CurrentTopic, true);
					return true;
				} 
				else 
				{	
					pane.BringToFrontAndFocus();
					return true;
				} 
			}
			return false;
		}

		public virtual Boolean BeginSearch(String phrase)
		{
			RootHelpSystem.CurrentSearch = phrase;
			SearchHelpPane pane = this.FindPane<SearchHelpPane>();
			// The pane is looked up again after the open command because that command may create a
			// new instance.
			if(pane == null || !pane.IsVisible)	new HelpPaneOpenSearchPaneCommand().ExecuteOn(this);
			pane = this.FindPane<SearchHelpPane>();
			return pane != null && pane.BeginSearch(phrase);
		}

		/// <summary>
		/// Marks the event handled, then shows a message when the concept maps to no topics;
		/// otherwise it opens a context menu with one open-topic command per mapped URL.
		/// </summary>
		void OnConceptLink(Object sender, RoutedEventArgs e)
		{
			ConceptLinkRoutedEventArgs ee = e as ConceptLinkRoutedEventArgs;
			e.Handled = true;
			HelpSystem rhs = RootHelpSystem;
			if(rhs == null) { PromptNoHelpSystem("See Also Link"); return; }	
			IUrlList tt = rhs.LookupConcept(ee.Concept);
			if(tt.Count == 0) { UM.Format("Found no topics associated with the concept \"{0}\"", ee.Concept); UM.ConfirmOK(); return; }
			CustomContextMenu cm = new CustomContextMenu();
			foreach(IUrl p in tt) new HelpOpenThisTopicCommand(p).AddTo(cm, this);
			cm.IsOpen = true;
		}

		protected void PromptNoHelpSystem(String what)
		{
			UM.Format("{0}: No help system is loaded", what);
			UM.ConfirmOK();
		}
	}
}
