/*
 * Shows the help system's favourite topics and saved searches in two expandable grids in a
 * left-docked pane. Left-clicking a row opens the topic or starts the search, and the delete
 * command removes the selected row. LoadItems binds the grids directly to the help system's
 * FavoriteTopics and FavoriteSearches collections; their change events update the empty-list notes
 * and save settings. The toolbar and the shared context menu both reach delete through OnCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class FavoritesHelpPane : HelpPane
    {
        /// <summary>
        /// Only delete is handled here; every other command goes to the base pane.
        /// </summary>
        public override bool OnCommand(CommandContext cc) {
            if (cc.Command is EditDeleteCommand)
                return OnEditDeleteCommand(cc);
            return base.OnCommand(cc);
        }

        /// <summary>
        /// During the update pass, delete is enabled when either grid has a selection. When it
        /// runs, a focused grid wins; with neither focused, topics come before searches. So with a
        /// topic and a search both selected and no grid focused, the topic is removed.
        /// </summary>
        protected bool OnEditDeleteCommand(CommandContext cc) {
            HelpSystem hs = RootHelpSystem;
            if (cc.InUpdate) {
                cc.IsEnabled = SelectedSearch != null || SelectedTopic != null;
                return true;
            }
            if (TopicsDataGridView.IsFocused)
                TopicsDataGridView.RemoveSelected();
            else if (SearchesDataGridView.IsFocused)
                SearchesDataGridView.RemoveSelected();
            else if  (SelectedTopic != null)
                TopicsDataGridView.RemoveSelected();
            else if (SelectedSearch != null)
                SearchesDataGridView.RemoveSelected();
            return true;
        }

        #region Visual Framework

        private DockPanel InnerDock    { get; set; }
        private StackPanel StackPanel  { get; set; }

        public Expander TopicsNoteExpander   { get; set; }
        public Expander SearchesNoteExpander { get; set; }

        public NoteContainer TopicsNoteContainer   { get; set; }
        public NoteContainer SearchesNoteContainer { get; set; }

        public DataGridView TopicsDataGridView   { get; set; }
        public DataGridView SearchesDataGridView { get; set; }

        #endregion

        /// <summary>
        /// The phrase is the selected row's ToString(); null when no row is selected.
        /// </summary>
        public string SelectedSearch {
            get { 
                if (SearchesDataGridView.SelectedItem == null)
                    return null;
                return SearchesDataGridView.SelectedItem.ToString();
            } 
        }

        /// <summary>
        /// Gives the Url of the selected UIUrl row, or null when no row is selected.
        /// </summary>
        public IUrl SelectedTopic  {
            get {
                if (TopicsDataGridView.SelectedItem == null)
                    return null;
                return (TopicsDataGridView.SelectedItem as UIUrl).Url;
            }
        }

        /// <summary>
        /// Built once and shared by every instance of the pane.
        /// </summary>
        static string _smEmptySearchesMessage = "There are no saved searches".Paren();
        static string _smEmptyTopicsMessage   = "There are no saved topics".Paren();

        public FavoritesHelpPane() {
            this.DesiredDock            = PaneDockStyle.Left;
            this.Title                  = "Help Favorites";
            this.Name                   = PaneNames.HelpFavoritesPaneName;
            this.ContextHelpId          = "Help_Favorites_Window";
            this.EnableAutoFocus        = false;
            this.EnableToolBar          = true;
        }

        protected override void InitializeComponent1() {
            base.InitializeComponent1();
        }

        protected override void InitializeToolBar(CustomToolBar item) {
            new EditDeleteCommand().AddTo(item, this);
        }

        protected override UIElement CreateContentControl() {
            InnerDock  = new DockPanel();

            StackPanel  = new StackPanel();
            StackPanel.Orientation = Orientation.Vertical;
            InnerDock.Children.Add(StackPanel);

            TopicsNoteContainer = new NoteContainer();
            TopicsNoteContainer.Margin = new Thickness(16, 0, 8, 0);
            TopicsDataGridView  = new DataGridView();
            TopicsNoteContainer.Container   = TopicsDataGridView;
            TopicsNoteExpander      = new Expander();
            TopicsNoteExpander.Name         = "registry_true_FavoriteTopicsExpander";
            TopicsNoteExpander.IsExpanded   = true;
            TopicsNoteExpander.Header       = "Topics";
            TopicsNoteExpander.Content      = TopicsNoteContainer;
            TopicsNoteExpander.Margin       = new Thickness(0, 16, 0, 16);
            StackPanel.Children.Add(TopicsNoteExpander);

            SearchesNoteContainer = new NoteContainer();
            SearchesNoteContainer.Margin = new Thickness(16, 0, 8, 0);
            SearchesDataGridView  = new DataGridView();
            SearchesNoteContainer.Container = SearchesDataGridView;
            SearchesNoteExpander   = new Expander();
            SearchesNoteExpander.Name       = "registry_true_FavoriteSearchesExpander";
            SearchesNoteExpander.IsExpanded = true;
            SearchesNoteExpander.Header     = "Searches";
            SearchesNoteExpander.Content    = SearchesNoteContainer;
            StackPanel.Children.Add(SearchesNoteExpander);

            TopicsDataGridView.AddColumn("Title", "Topic");
            // Both grids share one handler, which tells them apart by e.Source; handledEventsToo
            // is false, so clicks already handled inside a grid are not seen.
            TopicsDataGridView.AddHandler(MouseUpEvent, new RoutedEventHandler(OnSelectedItemChanged), false);

            SearchesDataGridView.AddColumn("Value", "Search Phrase");
            SearchesDataGridView.AddHandler(MouseUpEvent, new RoutedEventHandler(OnSelectedItemChanged), false);

            // One menu instance serves both grids; which grid loses a row is decided by the focus
            // and selection checks in OnEditDeleteCommand.
            CustomContextMenu contextMenu = new CustomContextMenu();
            new EditDeleteCommand().AddTo(contextMenu, this);

            TopicsDataGridView.ContextMenu = contextMenu;
            SearchesDataGridView.ContextMenu = contextMenu;

            return InnerDock;
        }

        /// <summary>
        /// Only the pane-wide note is hidden; each list's own empty note is set in LoadItems.
        /// </summary>
        protected override void LoadHelpSystem() {
            this.ShowNote = false;
            LoadItems();
        }

        /// <summary>
        /// Note texts are set even while hidden, so they are in place when a collection later
        /// becomes empty; ShowNote is true exactly when the count is 0.
        /// </summary>
        private void LoadItems() {
            HelpSystem hs = LoadedHelpSystem;
            TopicsNoteContainer.ShowNote          = hs.FavoriteTopics.Count == 0;
            TopicsNoteContainer.NoteText          = _smEmptyTopicsMessage;
            SearchesNoteContainer.ShowNote        = hs.FavoriteSearches.Count == 0;
            SearchesNoteContainer.NoteText        = _smEmptySearchesMessage;
            TopicsDataGridView.ItemsSource          = hs.FavoriteTopics;
            SearchesDataGridView.ItemsSource        = hs.FavoriteSearches;
            hs.FavoriteTopics.CollectionChanged    += OnCollectionChanged;
            hs.FavoriteSearches.CollectionChanged  += OnCollectionChanged;
        }

        /// <summary>
        /// Runs on each change to either collection: recomputes both empty notes and saves
        /// settings, so each add or delete is stored at once.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            HelpSystem hs = RootHelpSystem;
            TopicsNoteContainer.ShowNote       = hs.FavoriteTopics.Count == 0;
            SearchesNoteContainer.ShowNote     = hs.FavoriteSearches.Count == 0;
            hs.SaveSettings();
        }

        /// <summary>
        /// Only the left button acts, and a click on a grid with no selected row does nothing.
        /// </summary>
        private void OnSelectedItemChanged(object sender, RoutedEventArgs e) {
            MouseButtonEventArgs me = (MouseButtonEventArgs) e;
            if (me.ChangedButton != MouseButton.Left)
                return;
            if (e.Source == TopicsDataGridView) {
                if (SelectedTopic != null)
                    OpenTopic(SelectedTopic);
                return;
            }
            if (e.Source == SearchesDataGridView) {
                if (SelectedSearch != null)
                    BeginSearch(SelectedSearch);
                return;
            }
        }
    }
}
