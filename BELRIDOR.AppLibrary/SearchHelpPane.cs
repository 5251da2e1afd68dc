/*
 * Searches the loaded help system's search databases and lists the matches in a grid; selecting a
 * match opens its topic. EditSearchCommand both starts and cancels a search, and it starts a
 * BackgroundWorker whose completion calls LoadResults. SearchWorker holds the current worker, so
 * results from a replaced or canceled worker are dropped. WithinLoading keeps selection handling
 * from reacting while the grid is refilled or a topic is opening. A note over the grid shows the
 * empty, searching or canceled state, and the pane's own note shows when there is no search
 * database.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BELRIDOR.FoundationLibrary;



namespace BELRIDOR.AppLibrary
{
	public class SearchHelpPane : HelpPane 
	{
		static string _smEmptyMessage = "There are no search results".Paren();

		#region Properties

		DockPanel InnerDock { get; set; }
		ComboBox InputField { get; set; }

		ToggleButton SearchButton { get; set; }

		public NoteContainer NoteContainer { get; set; }
		public DataGridView DataGridView { get; set; }
		public BackgroundWorker SearchWorker { get; set; }

		public DataGridViewRow SelectedItem
		{
			get
			{
				return DataGridView.SelectedItem as DataGridViewRow;
			}
		}

		#endregion

		#region Constructor

		public SearchHelpPane()
		{
			DesiredDock = PaneDockStyle.Left;
			Title = "Help Search";
			Name = PaneNames.HelpSearchPaneName;
			ContextHelpId = "Help_Search_Window";
            EnableAutoFocus = true;
			EnableToolBar = true;
		}
		#endregion

		#region Methods

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void InitializeToolBar(CustomToolBar item)
		{
			new EditSearchCommand().AddTo(item, this);
			new HelpAddToFavoriteSearchesCommand().AddTo(item, this);
		}

		protected override UIElement CreateContentControl()
		{
			InnerDock = new DockPanel();

			var label01 = new Label { Content = "Search for:" };
			DockPanel.SetDock(label01, Dock.Top);
			InnerDock.Children.Add(label01);
	
			var dock01 = new DockPanel();
			DockPanel.SetDock(dock01, Dock.Top);
			InnerDock.Children.Add(dock01);

			InputField = new ComboBox
				{
					HorizontalAlignment = HorizontalAlignment.Stretch,
					VerticalAlignment = VerticalAlignment.Center,
					IsEditable = true,
					Name = "registry_items_SearchSearch",
				};

			dock01.Children.Add(InputField);

			NoteContainer = new NoteContainer();
			InnerDock.Children.Add(NoteContainer);

			DataGridView = new DataGridView();
			NoteContainer.Container = DataGridView;

			DataGridView.AddColumn("Title", "Topic");
			DataGridView.AddColumn("Phrase", "Phrase");
			DataGridView.AddColumn("UIRanking", "Ranking");
			DataGridView.AddColumn("ComputedRanking", "Internal Ranking");

			// The handlers are registered on the pane, so selection, text and key events that
			// bubble up from the combo box and grid reach them.
			AddHandler(Selector.SelectionChangedEvent, new RoutedEventHandler(OnSelectedItemChanged));
			AddHandler(TextBoxBase.TextChangedEvent, new RoutedEventHandler(OnInputChanged));
			AddHandler(PreviewKeyDownEvent, new RoutedEventHandler(OnPreviewKeyDownEvent));

			return InnerDock;
		}

		/// <summary>
		/// Without a search database the pane's own note replaces the content; otherwise the grid
		/// starts out showing the empty-results note.
		/// </summary>
		protected override void LoadHelpSystem()
		{
			if (!LoadedHelpSystem.HasSearchDatabase)
			{
				NoteText = "This help system does not contain an search database".Paren();
				ShowNote = true;
				return;
			}

			ShowNote = false;
			NoteContainer.ShowNote = true;
			NoteContainer.NoteText = _smEmptyMessage;
		}

		/// <summary>
		/// Cancels any running search before setting the phrase. With SearchWorker then null, the
		/// search command starts a new search instead of canceling one.
		/// </summary>
		public override bool BeginSearch(string phrase)
		{
			if (SearchWorker != null)
			{
				SearchWorker.CancelAsync();
				SearchWorker.Dispose();
				SearchWorker = null;
			}

			InputField.SetControlValue(phrase);

			new EditSearchCommand().ExecuteOn(this);

			return true;
		}
		void FireItemSelected()
		{
			var dgvr = (DataGridViewRow) DataGridView.SelectedItem;
			var searchMatch = (SearchMatch) dgvr.Tag;

			OpenTopic(searchMatch.Topic);
		}

		void OnInputChanged(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Return starts or cancels a search and is marked handled; other keys that come from a
		/// TextBox are passed to DataGridView.HandleKeyEvents.
		/// </summary>
		void OnPreviewKeyDownEvent(object sender, RoutedEventArgs re)
		{
			KeyEventArgs e = (KeyEventArgs)re;

			if (e.Key == Key.Return)
			{
				new EditSearchCommand().ExecuteOn(this);
				e.Handled = true;
				return;
			}

			if (e.OriginalSource is TextBox)
				DataGridView.HandleKeyEvents(e);
		}

		void OnSelectedItemChanged(object sender, RoutedEventArgs e)
		{
			// Ignores changes raised while results load or a topic is opening, and reacts only to
			// events whose original source is the grid.
			if (WithinLoading > 0)
				return;

			DataGridView gv = e.OriginalSource as DataGridView;

			if (gv == null)
				return;

			try
			{
				++WithinLoading;
				FireItemSelected();
			}
			finally
			{
				--WithinLoading;
			}
		}

		void LoadResults(SearchQuery query)
		{
			// A worker that was canceled or replaced no longer equals SearchWorker, so its late
			// completion is ignored.
			if (query.ExecContext.BackgroundWorker != SearchWorker)
				return;

			NoteContainer.ShowNote = false;

			SearchWorker = null;

			ApplicationTracker.Default.TrackHelpSearchPhrase(query.QuerySource);

			// Every finished search is tracked, and a search with no matches is also tracked as a
			// no-result phrase; the previous rows stay in the grid under the note.
			if (query.Result.Count == 0)
			{
				ApplicationTracker.Default.TrackHelpSearchPhraseWithNoResult(query.QuerySource);
				NoteContainer.NoteText = _smEmptyMessage;
				NoteContainer.ShowNote = true;
				return;
			}

			try
			{
				++WithinLoading;

				DataGridView.Items.Clear();

				foreach (var match in query.Result)
					DataGridView.AddRow(match);
			}
			finally
			{
				--WithinLoading;
			}
		}

		protected bool OnEditSearchCommand(CommandContext cc)
		{
			var hs = RootHelpSystem;

			if (cc.InUpdate)
			{
				// Because && binds tighter than ||, this is enabled when a search can start (a
				// search database and non-empty text) or when a worker exists that can be
				// canceled; it shows checked while that worker is busy.
				cc.IsEnabled = hs != null && hs.HasSearchDatabase && !InputField.Text.IsNull() || SearchWorker != null;
				cc.IsChecked = SearchWorker != null && SearchWorker.IsBusy;
				return true;
			}

			// Invoking the command while a worker exists cancels the search instead of starting
			// one.
			if (SearchWorker != null)
			{
				SearchWorker.CancelAsync();
				SearchWorker.Dispose();
				SearchWorker = null;

				NoteContainer.NoteText = "Search was canceled".Paren();
				NoteContainer.ShowNote = true;
				return true;
			}

			SaveSettings();

			var phrase = InputField.Text;
			SearchWorker = new BackgroundWorker { WorkerSupportsCancellation = true };

			var query = new SearchQuery(phrase);
			// The query gets a new ExecContext built from the pane's context and carrying this
			// worker, which LoadResults later compares with SearchWorker.
			query.ExecContext = new ExecContext(ExecContext);
			query.ExecContext.BackgroundWorker = SearchWorker;

			NoteContainer.NoteText = "Searching".Ellipses().Paren();
			NoteContainer.ShowNote = true;

			// The search runs on a worker thread. RunWorkerCompleted calls LoadResults on the
			// thread that called RunWorkerAsync when that thread has a synchronization context, as
			// the WPF UI thread does.
			SearchWorker.DoWork += (a, b) => query.Search(hs.SearchDatabases);
			SearchWorker.RunWorkerCompleted += (a, b) => LoadResults(query);

			SearchWorker.RunWorkerAsync();
			return true;
		}

		protected bool OnHelpAddToFavoriteSearchesCommand(CommandContext cc)
		{
			var hs = RootHelpSystem;

			if (cc.InUpdate)
			{
				cc.IsEnabled = hs != null && !InputField.Text.IsNull();
				return true;
			}

			hs.AddFavoriteSearchPhrase(InputField.Text);
			new HelpPaneOpenFavoritesPaneCommand().ExecuteOn(this);

			return true;
		}

		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is EditSearchCommand)
				return OnEditSearchCommand(cc);


			if (cc.Command is HelpAddToFavoriteSearchesCommand)
				return OnHelpAddToFavoriteSearchesCommand(cc);

			return base.OnCommand(cc);
		}
		#endregion
	}
}
