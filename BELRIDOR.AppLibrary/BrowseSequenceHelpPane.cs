/*
 * Shows the loaded help system's browse sequence as a tree in a left-docked help pane, and opens a
 * topic when an item is left-clicked. The constructor hooks the click handler,
 * CreateContentControl builds the tree, and LoadHelpSystem either shows a note or has the help
 * system fill the tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.XPath;
using System.Diagnostics.CodeAnalysis;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class BrowseSequenceHelpPane : HelpPane
    {
        public TreeView TreeView { get; set; }

        public BrowseSequenceHelpPane() {
            this.DesiredDock            = PaneDockStyle.Left;
            this.Title                  = "Browse Sequence";
            this.Name                   = PaneNames.HelpBrowseSequencePaneName;
            this.EnableAutoFocus        = false;
            this.ContextHelpId          = "Help_BrowseSequence_Window";
            this.EnableToolBar          = true;
            // Registered with handledEventsToo set to false, so a click that a child control has
            // already marked handled never reaches OnItemClicked.
            this.AddHandler(MouseLeftButtonUpEvent, new RoutedEventHandler(OnItemClicked), false);
        }

        protected override void InitializeComponent1() {
            base.InitializeComponent1();
        }

        protected override void InitializeToolBar(CustomToolBar item) {
            new ViewCollapseAllCommand().AddTo(item, this);
            new ViewExpandAllCommand().AddTo(item, this);
            new ViewExpandRootCommand().AddTo(item, this);
        }

        protected override UIElement CreateContentControl() {
            TreeView = new CustomTreeView();
            CollapsibleControl = TreeView;
            return TreeView;
        }

        protected override void LoadHelpSystem() {
            // The tree is not cleared in this branch; only the note is switched on.
            if (!LoadedHelpSystem.HasBrowseSequence) {
                this.NoteText = "This help system does not contain a Browse Sequence".Paren();
                this.ShowNote = true;
                return;
            }
            this.ShowNote = false;
            // Clearing first makes a reload replace the items rather than add to them;
            // LoadBrowseSequence is given this pane to fill.
            TreeView.Items.Clear();
            LoadedHelpSystem.LoadBrowseSequence(this);
        }

        private void OnItemClicked(object sender, RoutedEventArgs e) {
            MouseButtonEventArgs me = (MouseButtonEventArgs) e;
            if (me.ChangedButton != MouseButton.Left)
                return;
            // Source is the element that raised the event, so clicks on anything but a
            // TocTreeViewItem, or on an item with no Link, do nothing.
            TocTreeViewItem item = me.Source as TocTreeViewItem;
            if (item != null && item.Link != null)
                this.OpenTopic(item.Link);
        }
    }
}
