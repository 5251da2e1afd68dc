/*
 * A help pane that shows favorite topics and saved searches in two expandable lists. Each list
 * sits in a note container that shows an empty-list message while its collection has no items.
 * CreateContentControl builds the visual tree first. LoadHelpSystem then binds both grids to the
 * help system's favorites collections and subscribes to their changes, so the notes are refreshed
 * and settings are saved after every add or remove. Clicking a topic opens it, and the delete
 * command uses _mLastView, which the focus handlers set, to choose which list loses its selected
 * item.
 */
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
  public class FavoritesHelpPane : HelpPane
  {
    /// <summary>
    /// Set by the focus handlers attached in CreateContentControl to the topics grid or the
    /// searches grid, and read by OnEditDeleteCommand to pick the delete target; it stays null
    /// until either list gets focus.
    /// </summary>
    public UIElement _mLastView;

    DockPanel _mInnerDock;
    private DockPanel InnerDock
    {
      get { return this._mInnerDock; }
      set { this._mInnerDock = value; }
    }
    StackPanel _mStackPanel;
    private StackPanel StackPanel
    {
      get { return this._mStackPanel; }
      set { this._mStackPanel = value; }
    }
    Expander _mTopicsNoteExpander;
    public Expander TopicsNoteExpander
    {
      get { return this._mTopicsNoteExpander; }
      set { this._mTopicsNoteExpander = value; }
    }
    Expander _mSearchesNoteExpander;
    public Expander SearchesNoteExpander
    {
      get { return this._mSearchesNoteExpander; }
      set { this._mSearchesNoteExpander = value; }
    }
    NoteContainer _mTopicsNoteContainer;
    public NoteContainer TopicsNoteContainer
    {
      get { return this._mTopicsNoteContainer; }
      set { this._mTopicsNoteContainer = value; }
    }
    NoteContainer _mSearchesNoteContainer;
    public NoteContainer SearchesNoteContainer
    {
      get { return this._mSearchesNoteContainer; }
      set { this._mSearchesNoteContainer = value; }
    }
    DataGridView _mTopicsDataGridView;
    public DataGridView TopicsDataGridView
    {
      get { return this._mTopicsDataGridView; }
      set { this._mTopicsDataGridView = value; }
    }
    DataGridView _mSearchesDataGridView;
    public DataGridView SearchesDataGridView
    {
      get { return this._mSearchesDataGridView; }
      set { this._mSearchesDataGridView = value; }
    }

    /// <summary>
    /// Searches grid items are strings, so the as-cast gives null both when nothing is selected and
    /// when the selected item is not a string.
    /// </summary>
    public string SelectedSearch
    {
      get
      {
        return SearchesDataGridView.SelectedItem as string;
      }
    }

    // This might be null
    public IUrl SelectedTopic
    {
      get
      {
        return TopicsDataGridView.SelectedItem as IUrl;
      }
    }

    /// <summary>
    /// Only pane metadata is set here; the grids, expanders and note containers stay null until the
    /// framework calls CreateContentControl.
    /// </summary>
    public FavoritesHelpPane()
    {
      DesiredDock = PaneDockStyle.Left;
      Title = "Help Favorites";
      base.Name = PaneNames.HelpFavoritesPaneName;

      // help context id
      ContextHelpId = "Help_Favorites_Window";
      // do not focus this pane when it is activated by a keyboard command
      EnableAutoFocus = false;

      EnableToolBar = true;
    }

    // called before the content control is created
    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();
    }

    // called when the helpPane gets focus and the toolbar is to be initialized
    protected override void InitializeToolBar(CustomToolBar item)
    {
      new EditDeleteCommand().AddTo(item, this);
    }

    /// <summary>
    /// Both messages are built once for the type and assigned to the note containers in LoadItems;
    /// a note shows its message only while its collection is empty.
    /// </summary>
    static string _smEmptySearchesMessage = ("There are no saved searches").Paren();
    static string _smEmptyTopicsMessage = ("There are no saved topics").Paren();

    // called by the framework to create the content element of this pane.
    protected override UIElement CreateContentControl()
    {
      InnerDock = new DockPanel();

      StackPanel = new StackPanel();
      StackPanel.Orientation = Orientation.Vertical;
      InnerDock.Children.Add(StackPanel);

      TopicsNoteContainer = new NoteContainer();
      TopicsNoteContainer.Margin = new Thickness(16, 0, 8, 0);
      TopicsDataGridView = new DataGridView();
      // Focus in the topics grid marks it as the target for the next delete.
      TopicsDataGridView.GotFocus += delegate(object a, RoutedEventArgs b) {  _mLastView = TopicsDataGridView; };
      TopicsNoteContainer.Container = TopicsDataGridView;
      TopicsNoteExpander = new Expander();
      TopicsNoteExpander.Name = "registry_true_FavoriteTopicsExpander";
      TopicsNoteExpander.IsExpanded = true;
      TopicsNoteExpander.Header = "Topics";
      TopicsNoteExpander.Content = TopicsNoteContainer;
      TopicsNoteExpander.Margin = new Thickness(0, 16, 0, 16);
      StackPanel.Children.Add(TopicsNoteExpander);

      SearchesNoteContainer = new NoteContainer();
      // This handler is attached to the container rather than the grid; GotFocus is a routed event
      // that bubbles, so focus inside the searches grid still reaches it and records the grid.
      SearchesNoteContainer.GotFocus += delegate(object a, RoutedEventArgs b) { _mLastView = SearchesDataGridView; };
      SearchesNoteContainer.Margin = new Thickness(16, 0, 8, 0);
      SearchesDataGridView = new DataGridView();
      SearchesNoteContainer.Container = SearchesDataGridView;
      SearchesNoteExpander = new Expander();
      SearchesNoteExpander.Name = "registry_true_FavoriteSearchesExpander";
      SearchesNoteExpander.IsExpanded = true;
      SearchesNoteExpander.Header = "Searches";
      SearchesNoteExpander.Content = SearchesNoteContainer;
      StackPanel.Children.Add(SearchesNoteExpander);

      TopicsDataGridView.AddColumn("Title", "Topic");
      // Both grids send left-button release to the same handler, which acts only on clicks that
      // land inside the topics grid.
      TopicsDataGridView.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnSelectedItemChanged);
      SearchesDataGridView.AddColumn("", "Search Phrase");
      SearchesDataGridView.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnSelectedItemChanged);
      return InnerDock;
    }

    // called when the helpPane is activated and content control has been initialized
    protected override void LoadHelpSystem()
    {
      // The pane-level note is turned off here; LoadItems then shows or hides the separate note
      // for each list.
      this.ShowNote = false;

      LoadItems();
    }

    /// <summary>
    /// Note visibility is set from the current counts here and then kept in step by
    /// OnCollectionChanged, which the two subscriptions at the end attach to both collections.
    /// </summary>
    private void LoadItems()
    {
      HelpSystem hs = LoadedHelpSystem;
      // For example, with 0 favorite topics and 3 saved searches, only the topics note shows its
      // message.
      TopicsNoteContainer.ShowNote = hs.FavoriteTopics.Count == 0;
      TopicsNoteContainer.NoteText = _smEmptyTopicsMessage;
      SearchesNoteContainer.ShowNote = hs.FavoriteSearches.Count == 0;
      SearchesNoteContainer.NoteText = _smEmptySearchesMessage;

      this.TopicsDataGridView.ItemsSource = hs.FavoriteTopics;
      this.SearchesDataGridView.ItemsSource = hs.FavoriteSearches;
      hs.FavoriteTopics.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnCollectionChanged);
      hs.FavoriteSearches.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnCollectionChanged);
    }

    // called when the collection reference remains the same, but one or more 
    // items is added or removed.

    private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Either collection raises this event, so both notes are recomputed instead of checking the
      // sender, and SaveSettings runs after every change.
      HelpSystem hs = this.RootHelpSystem;
      TopicsNoteContainer.ShowNote = hs.FavoriteTopics.Count == 0;
      SearchesNoteContainer.ShowNote = hs.FavoriteSearches.Count == 0;
      hs.SaveSettings();
    }

    // called whenever the selected item in either list is changed
    private void OnSelectedItemChanged(object sender, RoutedEventArgs e)
    {
      System.Windows.Input.MouseButtonEventArgs mbe = ((System.Windows.Input.MouseButtonEventArgs)(object)e);
      // OriginalSource is the element actually clicked, so clicks in the searches grid do nothing
      // here, and the null check skips the case where no topic is selected.
      if (((FrameworkElement)e.OriginalSource).IsVisuallyWithin(TopicsDataGridView))
      {
        if (this.SelectedTopic != null)
        {
          this.OpenTopic(this.SelectedTopic);
        }
      }
    }

    // Command handlers

    public override bool OnCommand(CommandContext cc)
    {
      // Only delete is handled here; every other command goes to the base pane.
      if (cc.Command is EditDeleteCommand) return OnEditDeleteCommand(cc);
      else return base.OnCommand(cc);
    }

    protected bool OnEditDeleteCommand(CommandContext cc)
    {
      HelpSystem hs = RootHelpSystem;
      // During an update pass the command only reports whether it can run, and it is enabled when
      // either grid has a selection.
      if (cc.InUpdate)
      {
        cc.IsEnabled = this.SelectedSearch != null || this.SelectedTopic != null;
        return true;
      }
      else
      {
        // Decide which DataGridView the item is to be removed from
        // Use the order
        //     _mLastView, TopicsDataGridView, SearchesDataGridView
        if (this._mLastView == this.TopicsDataGridView)
        {
          this.TopicsDataGridView.RemoveSelected();
        }
        else if (this._mLastView == this.SearchesDataGridView)
        {
          this.SearchesDataGridView.RemoveSelected();
        }
        else if (this.SelectedTopic != null)
        {
          // For example, when neither list has had focus (_mLastView is null) and a topic is
          // selected, the topic is removed; a selected search is removed only when no topic is
          // selected.
          this.TopicsDataGridView.RemoveSelected();
        }
        else if (this.SelectedSearch != null)
        {
          SearchesDataGridView.RemoveSelected();
        }
        // Returns true even when neither branch removed anything, so the command always counts as
        // handled.
        return true;
      }
    }
  }
}
