/*
 * A left-docked pane showing the loaded help system's table of contents in a tree view.
 * LoadHelpSystem fills the tree through LoadToc, and a left click on an item opens its link as a
 * topic. SelectLink lets other panes highlight the entry for a given URL.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;
using FL = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TocHelpPane : HelpPane
    {
        public System.Windows.Controls.TreeView TreeView { get; set; }

        public TocHelpPane()
        {
            DesiredDock = PaneDockStyle.Left;
            Title = "Help Contents";
            this.Name=PaneNames.HelpTocPaneName;
            ContextHelpId = "Help_TOC_Window";
            EnableAutoFocus = false;
            EnableToolBar = true;
            // Registered on the pane itself, so mouse-up events bubbling from any tree item reach
            // OnItemClicked, which keeps only those whose source is a TocTreeViewItem.
            AddHandler(UIElement.MouseLeftButtonUpEvent, new RoutedEventHandler(OnItemClicked));
        }
        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }
        protected override void InitializeToolBar(CustomToolBar item)
        {
            item.DisableItemLabels = true;
            new ViewCollapseAllCommand().AddTo(item, this);
            new ViewExpandAllCommand().AddTo(item, this);
            new ViewExpandRootCommand().AddTo(item, this);
        }

        protected override UIElement CreateContentControl()
        {
            TreeView = new CustomTreeView();
            CollapsibleControl = TreeView;
            return TreeView;
        }

        protected override void LoadHelpSystem()
        {
            // Without a table of contents only the note is shown, and the tree keeps whatever it
            // held.
            if (LoadedHelpSystem.HasToc == false)
            {
                NoteText = "This help system does not contain a Table Of Contents".Paren();
                ShowNote = true;
                return;
            }
            ShowNote = false;
            // Entries from an earlier load are removed before LoadToc runs.
            TreeView.Items.Clear();
            LoadedHelpSystem.LoadToc(this);
        }

        /// <summary>
        /// Makes a linear scan of every item in the tree and returns the first whose Link equals
        /// the URL, or null.
        /// </summary>
        public BELRIDOR.AppLibrary.TocTreeViewItem FindLink(FL.IUrl url)
        {
            var TocTreeViewItems = TreeView.GetAllItems<TocTreeViewItem>();
            foreach (var TocTreeViewItem in TocTreeViewItems)
                if (url.Equals(TocTreeViewItem.Link))
                    return TocTreeViewItem;
            return null;
        }
        /// <summary>
        /// Tries the exact URL first, then its path-only form. It returns the link, and makes it
        /// the root help system's current topic, only when the item was not yet selected; no match
        /// or an already selected item gives null.
        /// </summary>
        public FL.IUrl SelectLink(FL.IUrl url)
        {
            var item = FindLink(url);
            if (item == null)
                item = FindLink(url.ToPathOnly());
            if (item != null && !item.IsSelected)
            {
                RootHelpSystem.CurrentTopic = item.Link;
                item.IsSelected = true;
                item.BringIntoView();
                return item.Link;
            }
            return null;
        }

        void OnItemClicked(object sender, RoutedEventArgs e)
        {
            var args = (System.Windows.Input.MouseButtonEventArgs)e;
            if (args.ChangedButton == System.Windows.Input.MouseButton.Left && args.Source is TocTreeViewItem)
            {
                var ti = (TocTreeViewItem)args.Source;
                if (ti.Link != null)
                    OpenTopic(ti.Link);
            }
        }
    }
}
