/*
 * An XML document edited as a tree of TreeEditorItem nodes, shown either as a tree view or as a
 * flat numbered list. Both views sit in one grid and only one is visible at a time. Opening the
 * document builds RootItem recursively from the XML root, and every command reaches its handler
 * through OnCommand. Each handler that changes the tree wraps a redo/undo pair of actions in an
 * Operation so the change can be undone. Drag-and-drop and the clipboard share one format:
 * selected elements are serialized under a Root element and parsed back into fresh items before
 * they are pasted or moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Keeps the item tree under RootItem in step with the XML under InsertRoot. Insert with a null
	/// target writes to both; other edits go through TreeEditorItem methods.
	/// </summary>
	public class TreeEditor : Editor
	{
		/// <summary>
		/// In List mode every item except RootItem is shown flattened, numbered by
		/// EnumerateEntries.
		/// </summary>
		public enum ViewMode { Tree, List };

		/// <summary>
		/// Command handlers work in two phases: when cc.InUpdate is set they only compute
		/// enablement, and otherwise they execute. Here the new element comes from CreateNewChild
		/// and is added as the last child of the selected item.
		/// </summary>
		protected bool OnTreeNewChildCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.IsEnabled = !IsReadOnly && SelectedElement != null;
				return true;
			}

			XElement newroot = CreateNewChild(SelectedElement);
			RunAddChildOperation(cc, newroot, true);

			return true;
		}

		/// <summary>
		/// Builds the whole item for the element (as a non-root item) before the operation runs.
		/// Redo and undo therefore reuse that same instance every time the operation is replayed.
		/// </summary>
		protected void RunAddChildOperation(CommandContext cc, XElement newroot, bool asChild)
		{
			TreeEditorItem newitem = CreateItem(newroot, false);
			Operation op = BeginOperation(cc);

			Action redo, undo;

			// Captured now, so a later redo inserts under the item that was selected when the
			// command ran, not under whatever is selected at redo time.
			TreeEditorItem target = SelectedItem;
			// The condition is evaluated once, here. With asChild true and a selection, redo
			// appends under the target. Otherwise it appends to the end of the top level (null
			// target).
			redo = (SelectedElement != null && asChild != false) ? () => Insert(InsertTarget.BeforeTail, target, newitem) :
				() => Insert(InsertTarget.BeforeTail, null, newitem);

			// Undo removes only the one item, together with the subtree it carries.
			undo = () => newitem.Remove();

			op.AddChange(new ActionChange(redo, undo));

			op.Run();
		}

		/// <summary>
		/// Handler for "New Root" command
		/// </summary>
		/// <param name="cc">Command context</param>
		/// <returns>Always true (the command is handled)</returns>
		protected bool OnTreeNewRootCommand(CommandContext cc)
		{
			// New Root needs no selection, only a writable editor.
			if (cc.InUpdate) {
				cc.IsEnabled = !IsReadOnly;
				return true;
			}

			XElement newroot = CreateNewRoot();
			// Passing asChild false always appends the new entry at the end of the top level,
			// whatever is selected.
			RunAddChildOperation(cc, newroot, false);

			return true;
		}

		/// <summary>
		/// Sends keyboard input to whichever view is visible, falling back to the editor itself.
		/// </summary>
		public override object GetFirstResponder()
		{
			if (CurrentViewMode == ViewMode.Tree) return TreeView as IInputElement;
			if (CurrentViewMode == ViewMode.List) return ListView as IInputElement;
			return this;
		}

		/// <summary>
		/// Dispatches on the command's runtime type; the first match wins, and unmatched commands
		/// go to the base editor.
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is TreeToggleSwitchViewCommand) return OnTreeToggleSwitchViewCommand(cc);
			if (cc.Command is TreeNewRootCommand) return OnTreeNewRootCommand(cc);
			if (cc.Command is TreeNewChildCommand) return OnTreeNewChildCommand(cc);

			if (cc.Command is EditCutCommand) return OnEditCutCommand(cc);
			if (cc.Command is EditDeleteCommand) return OnEditDeleteCommand(cc);
			if (cc.Command is EditCopyCommand) return OnEditCopyCommand(cc);
			if (cc.Command is EditPasteCommand) return OnEditPasteCommand(cc);

			if (cc.Command is TreeNodeMoveDownCommand) return OnTreeNodeMoveDownCommand(cc);
			if (cc.Command is TreeNodeMoveUpCommand) return OnTreeNodeMoveUpCommand(cc);
			if (cc.Command is TreeNodeMoveLeftCommand) return OnTreeNodeMoveLeftCommand(cc);
			if (cc.Command is TreeNodeMoveRightCommand) return OnTreeNodeMoveRightCommand(cc);

			return base.OnCommand(cc);
		}

		/// <summary>
		/// Focuses the visible view; only an unknown mode falls through to the base behaviour.
		/// </summary>
		protected override void SelectPrimary1()
		{
			if (CurrentViewMode == ViewMode.Tree) { TreeView.Focus(); return; }
			if (CurrentViewMode == ViewMode.List) { ListView.Focus(); return; }

			base.SelectPrimary1();
		}

		/// <summary>
		/// Enabled only when the selected item has a following sibling. Move records its own
		/// undoable operation, so no Operation is begun here. For example, with siblings A, B, C
		/// and B selected, B goes after C, giving A, C, B.
		/// </summary>
		protected bool OnTreeNodeMoveDownCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.IsEnabled = SelectedElement != null;
				if (cc.IsEnabled) {
					cc.IsEnabled = SelectedItem.NextItem != null;
				}

				return true;
			}

			TreeEditorItem sitem = SelectedItem;
			TreeEditorItem nitem = sitem.NextItem;

			Move(InsertTarget.After, nitem, sitem);

			return true;
		}

		/// <summary>
		/// Outdents: the item leaves its parent and becomes the parent's next sibling. Disabled for
		/// items whose parent is RootItem.
		/// </summary>
		protected bool OnTreeNodeMoveLeftCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.IsEnabled = SelectedItem != null && SelectedItem.ParentItem != RootItem;
				return true;
			}

			Operation op = BeginOperation(cc);

			TreeEditorItem item = SelectedItem;
			TreeEditorItem pitem = item.ParentItem;
			// Captured before the change so undo restores the exact slot. For example, if the item
			// is child 2 of P, redo puts it right after P, and undo removes it and inserts it back
			// at index 2 of P's Items.
			int index = item.ItemIndex;

			Action undo = () => {
				item.Remove();
				pitem.Items.Insert(index, item);
				item.IsSelected = true;
			};

			Action redo = () => {
				item.Remove();
				Insert(InsertTarget.After, pitem, item);
				item.IsSelected = true;
			};

			op.AddChange(new ActionChange(redo, undo));

			op.Run();

			return true;
		}

		/// <summary>
		/// Indents: the item becomes the last child of its previous sibling. For example, with A,
		/// B, C and B selected, redo gives A(..., B), C. Undo inserts B after A again, restoring A,
		/// B, C.
		/// </summary>
		protected bool OnTreeNodeMoveRightCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.IsEnabled = SelectedElement != null;
				if (cc.IsEnabled) {
					cc.IsEnabled = SelectedItem.PreviousItem != null;
				}

				return true;
			}

			Operation op = BeginOperation(cc);

			TreeEditorItem item = SelectedItem;
			TreeEditorItem pitem = item.PreviousItem;
			int index = item.ItemIndex;

			Action redo = () => {
				item.Remove();
				Insert(InsertTarget.BeforeTail, pitem, item);
				item.IsSelected = true;
			};

			Action undo = () => {
				item.Remove();
				Insert(InsertTarget.After, pitem, item);
				item.IsSelected = true;
			};

			op.AddChange(new ActionChange(redo, undo));

			op.Run();

			return true;

		}

		/// <summary>
		/// Mirror of Move Down: the item is placed before its previous sibling, so A, B, C with C
		/// selected becomes A, C, B.
		/// </summary>
		protected bool OnTreeNodeMoveUpCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.IsEnabled = SelectedElement != null;
				if (cc.IsEnabled) {
					cc.IsEnabled = SelectedItem.PreviousItem != null;
				}

				return true;
			}

			TreeEditorItem sitem = SelectedItem;
			TreeEditorItem nitem = sitem.PreviousItem;

			Move(InsertTarget.Before, nitem, sitem);

			return true;
		}

		/// <summary>
		/// Assigning this does not swap the visible control; Reconfigure does that.
		/// </summary>
		public ViewMode CurrentViewMode { get; set; }

		public TreeEditorTreeView TreeView { get; set; }

		public TreeEditorDataGridView ListView { get; set; }

		/// <summary>
		/// Root editor item
		/// </summary>
		public TreeEditorItem RootItem { get; private set; }

		/// <summary>
		/// The editor's collapsible control (for the Collapse All and Expand All commands)
		/// </summary>
		public override UIElement CollapsibleControl { 
			// In Tree mode Expand All and Collapse All always act on the tree view. In List mode
			// the base value is used.
			get { 
				if (CurrentViewMode == ViewMode.Tree) return TreeView;
				return base.CollapsibleControl;
			}
			set { 
				// The setter stores only into the base, so while in Tree mode a newly set control
				// is not returned.
				base.CollapsibleControl = value;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeEditor() 
		{
			// The editor starts in Tree mode with both toolbars enabled.
			EnableToolBar = true;
			EnableToolBarBottom = true;

			CurrentViewMode = ViewMode.Tree;

			HeaderTitle = "Tree Editor";

			// The final true means OnPrepareDrag still runs when a child has already marked the
			// event handled; it is where the drag payload is built.
			AddHandler(Events.PrepareDragEvent, new PrepareDragRoutedEventHandler(OnPrepareDrag), true);
		}


		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		/// <summary>
		/// Intializes the content control
		/// </summary>
		/// <returns>Content control</returns>
		protected override UIElement CreateContentControl()
		{
			// The list view is added first and hidden, and the tree view is stacked above it.
			// Reconfigure later swaps their visibility.
			var grid = new Grid();

			ListView = new TreeEditorDataGridView();
			ListView.Visibility = Visibility.Hidden;
			grid.Children.Add(ListView);

			TreeView = new TreeEditorTreeView();
			grid.Children.Add(TreeView);

			// Every selection change in either view, visible or not, increments
			// SelectionForPropertiesChangeCount.
			ListView.SelectionChanged += (a, b) => ++SelectionForPropertiesChangeCount;
			TreeView.SelectedItemChanged += (a, b) => ++SelectionForPropertiesChangeCount;

			// Both views share one double-click handler, which opens the selected entry's link.
			TreeView.MouseDoubleClick += OnOpenSelectedItem;
			ListView.MouseDoubleClick += OnOpenSelectedItem;

			return grid;
		}

		protected override void InitializeToolBar(CustomToolBar menu)
		{
			new EditPropertiesCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new TreeNewRootCommand().AddTo(menu, this);
			new TreeNewChildCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new EditDeleteCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new TreeNodeMoveLeftCommand().AddTo(menu, this);
			new TreeNodeMoveRightCommand().AddTo(menu, this);
			new TreeNodeMoveUpCommand().AddTo(menu, this);
			new TreeNodeMoveDownCommand().AddTo(menu, this);
		}

		protected override void InitializeToolBarBottom(CustomToolBar menu)
		{
			// The expand and collapse commands act on CollapsibleControl, which is the tree view
			// only in Tree mode.
			new TreeToggleSwitchViewCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new ViewExpandAllCommand().AddTo(menu, this);
			new ViewCollapseAllCommand().AddTo(menu, this);
		}

		/// <summary>
		/// Context menu
		/// </summary>
		/// <param name="menu">Context menu</param>
		public override void BuildContextMenu(ContextMenu menu)
		{
			new TreeNewChildCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new FileOpenSelectedCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new EditCutCommand().AddTo(menu, this);
			new EditCopyCommand().AddTo(menu, this);
			new EditPasteCommand().AddTo(menu, this);
			new EditDeleteCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new EditPropertiesCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new MenuMiscAdvancedCommand().AddTo(menu, this);

			// The debug submenu is added only when the global debug flag is set.
			if (GlobalVariables.IsInDebugMode) {
				Command.AddSeparator(menu);
				new MenuContextDebugCommand().AddTo(menu, this);
			}
		}

		/// <summary>
		/// Shows exactly one view. Switching to List also rebuilds the list so its numbering
		/// matches the current tree.
		/// </summary>
		protected void Reconfigure()
		{
			if (CurrentViewMode == ViewMode.Tree) {
				TreeView.Visibility = Visibility.Visible;
				ListView.Visibility = Visibility.Hidden;
			} else {
				TreeView.Visibility = Visibility.Hidden;
				ListView.Visibility = Visibility.Visible;
			}

			if (CurrentViewMode == ViewMode.List) {
				RefreshList();
			}
		}

		protected void RefreshList()
		{
			// Does nothing in Tree mode, so Move, Paste and Delete can call it unconditionally.
			if (CurrentViewMode != ViewMode.List) return;

			// Columns are added once, the first time the list is filled.
			if (ListView.GridView.Columns.Count == 0) AddColumns();

			// A fresh enumeration on each call renumbers every item's Order.
			ListView.ItemsSource = EnumerateEntries();
		}

		/// <summary>
		/// Does nothing for items with children, so only leaf entries with a resolvable link are
		/// opened.
		/// </summary>
		private void OnOpenSelectedItem(object sender, MouseButtonEventArgs e)
		{
			if (SelectedItem == null) return;
			if (SelectedItem.HasItems) return;
			if (SelectedUrl != null) MdiEditor.OpenFile(SelectedUrl, true);
		}

		#region Dragging and dropping

		/// <summary>
		/// Maps the tree view's dragged container to its TreeEditorItem; the result is null when
		/// the tree view is not dragging. Only the tree view is consulted.
		/// </summary>
		public TreeEditorItem DragSource {
			get {
				if (TreeView.DragSource == null) return null;
				var item = (TreeView.DragSource as TreeEditorTreeViewItem).Item;
				return item;
			}
		}

		/// <summary>
		/// Like DragSource, but for the container currently under the pointer in the tree view.
		/// </summary>
		public TreeEditorItem DragTarget {
			get {
				if (TreeView.DragTarget == null) return null;
				var item = (TreeView.DragTarget as TreeEditorTreeViewItem).Item;
				return item;
			}
		}

		/// <summary>
		/// Fresh copies parsed from the drag data in OnPreviewDragEnter, not the live items being
		/// dragged.
		/// </summary>
		protected List<TreeEditorItem> DraggedNodes { get; set; }

		/// <summary>
		/// Files dragged from the outside
		/// </summary>
		protected IUrlList DraggedFiles { get; set; }

		/// <summary>
		/// Insert target for the drop operation (after, after head, before tail)
		/// </summary>
		protected InsertTarget DropPosition { get; set; }

		/// <summary>
		/// Completes the drag-and-drop gesture (but can also be used in copy-and-paste operation)
		/// </summary>
		/// <param name="e"></param>
		protected void DoDrop(DragEventArgs e)
		{
			// Effects are recomputed from the current key state before the tree view's drag target
			// is cleared, because several rules in SetEffects compare that target with the source.
			SetEffects(e);
			e.Handled = true;

			TreeEditorItem targetItem = DragTarget;
			TreeEditorItem sourceItem = DragSource;
			TreeView.DragTarget = null;
			ListView.DragTarget = null;

			// A source with no target is allowed through; Paste and Move receive a null target,
			// meaning the top level.
			if (sourceItem == null && targetItem == null) return;
			if (sourceItem == null) {  // drop from the File Explorer
				if (DraggedFiles != null) {
					// Lets the user adjust the dropped file list. A null result pastes nothing.
					IUrlList files = RunImportFilesUI(this, DraggedFiles);
					if (files != null) {
						var newitems = CreateItems(files);
						Paste("Drop Files", DropPosition, targetItem, newitems);
					}
				}
				return;
			}
			// An internal drag whose data was not in ClipboardType format carries no parsed nodes
			// and is ignored.
			if (DraggedNodes == null || DraggedNodes.Count == 0) return;

			// Copy inserts the parsed copies. Move relocates the live source item, so the moved
			// subtree keeps its identity.
			if (e.Effects == DragDropEffects.Copy) {
				Paste("Drop", DropPosition, targetItem, DraggedNodes);
			} else if (e.Effects == DragDropEffects.Move) {
				Move(DropPosition, targetItem, sourceItem);
			}
			// Asks for command enablement to be re-queried, since selection and sibling order have
			// changed.
			CommandManager.InvalidateRequerySuggested();
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
		}

		protected override void OnPreviewDragEnter(DragEventArgs e)
		{
			// Clears the state left by any earlier drag before reading the new payload.
			TreeView.DragTarget = null;
			DraggedNodes = null;
			DraggedFiles = null;

			// ClipboardType is the runtime type name, so only editors of the same concrete type
			// recognise each other's drag data.
			if (e.Data.GetDataPresent(ClipboardType)) {
				string xmldata = (string)e.Data.GetData(ClipboardType);
				DraggedNodes = ParseItems(xmldata);
			}
			// Drop from the File Explorer
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				string[] data = (string[])e.Data.GetData(DataFormats.FileDrop);
				DraggedFiles = new IUrlList(data);
			}

			base.OnPreviewDragEnter(e);
		}

		protected override void OnPreviewDragLeave(DragEventArgs e)
		{
			base.OnPreviewDragLeave(e);
			// Removes the drop indicator once the pointer leaves.
			ResetDragTargetNote();
		}

		protected override void OnPreviewDragOver(DragEventArgs e)
		{
			base.OnPreviewDragOver(e);

			// An earlier handler has already decided, so this one does not override it.
			if (e.Handled) return;

			if (CurrentViewMode == ViewMode.List) {	// Dragging and dropping is apparently not supported in List view mode! 
				e.Effects = DragDropEffects.None;
				return;
			}

			bool isdrag = TreeView.IsDragging || ListView.IsDragging;
			// Nothing is being dragged from this editor and no payload was recognised, so the
			// event is left for others.
			if (!isdrag && DraggedNodes == null && DraggedFiles == null) return;

			// Whichever tree item encloses the element under the pointer becomes the candidate
			// target.
			TreeEditorTreeViewItem tvi = ((FrameworkElement)e.OriginalSource).FindVisualAncestor<TreeEditorTreeViewItem>();
			TreeEditorDataGridView dgv = e.Source as TreeEditorDataGridView;

			TreeEditorItem dgitem = null;
			ListViewItem lvitem = null;
			if (dgv != null) {
				lvitem = ((UIElement)e.OriginalSource).FindVisualAncestor<ListViewItem>();
				if (lvitem != null) {
					dgitem = dgv.ItemContainerGenerator.ItemFromContainer(lvitem) as TreeEditorItem;
				}
			}

			// The indicator goes on the list row when one was found, otherwise on the tree item.
			FrameworkElement fe = tvi;
			if (dgitem != null) fe = lvitem;

			TreeView.DragTarget = null;
			ListView.DragTarget = null;

			// The pointer is over neither a tree item nor the list view. The note is cleared and
			// the event is consumed.
			if (tvi == null && dgv == null) {  // do not allow
				ResetDragTargetNote();
				e.Handled = true;
				return;
			}

			// The default drop puts the dragged items first inside the target. Over the expander
			// image, they become siblings placed after it.
			DropPosition = InsertTarget.AfterHead;

			if (e.OriginalSource is Image) {	// Drop on the expander
				DropPosition = InsertTarget.After;
			}
			TreeView.DragTarget = tvi;
			ListView.DragTarget = dgitem;

			// Update the drag effects
			SetEffects(e);

			if (DropPosition == InsertTarget.After) {
				SetDropAfterTargetNote(fe, e.Effects);
			} else {
				SetDropIntoTargetNote(fe, e.Effects);
			}
			
			e.Handled = true;
		}

		protected override void OnPreviewDrop(DragEventArgs e)
		{
			// The note is cleared before dropping so it disappears even if DoDrop throws. Failures
			// are reported rather than propagated out of the drop.
			ResetDragTargetNote();
			try {
				DoDrop(e);
			} catch (Exception ex) {
				UM.ReportOpenableException("Drop items", ex);
			}
		}

		/// <summary>
		/// The rules apply in order. A drag not started in this editor's views links, as files from
		/// outside do. Ctrl forces Copy. Dropping an item after itself, onto its own subtree, or
		/// onto its own parent also copies. Every other internal drag moves.
		/// </summary>
		protected void SetEffects(DragEventArgs e)
		{
			bool isdrag = TreeView.IsDragging || ListView.IsDragging;

			if (!isdrag) {
				e.Effects = DragDropEffects.Link;
				return;
			}
			if (!isdrag || e.KeyStates.Contains(DragDropKeyStates.ControlKey)) {
				e.Effects = DragDropEffects.Copy;
				return;
			}
			if (isdrag && TreeView.DragSource != null && TreeView.DragTarget == TreeView.DragSource && DropPosition == InsertTarget.After) {
				e.Effects = DragDropEffects.Copy;
				return;
			}
			if (isdrag && TreeView.DragSource != null && TreeView.DragTarget != null && TreeView.DragTarget.IsWithinItem(TreeView.DragSource)) {
				e.Effects = DragDropEffects.Copy;
				return;
			}
			if (isdrag && TreeView.DragSource != null && TreeView.DragSource.ParentItem == TreeView.DragTarget) {
				e.Effects = DragDropEffects.Copy;
				return;
			}
			if (isdrag) {
				e.Effects = DragDropEffects.Move;
			}
		}

		#endregion

		#region TreeEditor methods

		/// <summary>
		/// Adds columns ot the List view
		/// </summary>
		protected virtual void AddColumns()
		{
			// Called by RefreshList only while the list has no columns. Override it to change the
			// list layout.
			ListView.AddColumn("Order", "");
			ListView.AddTemplatedColumn("Title", "Title", "DataGridIconTemplate");
			ListView.AddColumn("Link", "NavigateUri");
		}

		/// <summary>
		/// Create a new XML document's root node
		/// </summary>
		/// <returns>XML element (root of the document)</returns>
		protected virtual XElement CreateNewRoot()
		{
			// New roots, new children and file-derived entries all start from this element, so
			// overriding it changes all three.
			XElement el = new XElement("Entry");
			el.SetAttributeValue("Title", "New Item");
			return el;
		}

		/// <summary>
		/// Initializes properties of tree node
		/// </summary>
		/// <param name="item">Tree node to initialize</param>
		public virtual void InitItem(TreeEditorItem item)
		{
			// Copies Title into Header and ImageText and NavigateUri into Link, then sets the
			// three icon sources. CreateItem calls it after loading children, while LoadElement
			// calls it before.
			string text = item.Element.GetString("Title");

			item.Header = text;
			item.ImageText = text;
			string linkstring = item.Element.GetString("NavigateUri");
			item.Link = linkstring;
			item.RaisePropertyChangedEvent("Link");

			item.SetAtomicIconSource(ImageLoader.Default.Image_Document_Generic);
			item.SetIconSource(new TreeCloseBookCommand().ImageSource);
			item.SetExpandedIconSource(new TreeOpenBookCommand().ImageSource);
		}


		/// <summary>
		/// Creates property dialog
		/// </summary>
		/// <param name="pane">Properties pane</param>
		protected virtual void LoadSelectionPropertyPages1(PropertiesPane pane)
		{
			// The default properties dialog has a single basic page; subclasses add more.
			pane.AddPage<TreeEntryBasicDialogPage>();
		}

		protected override void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method)
		{
			// The table-of-contents type is offered first, followed by the entries added by
			// AddAll.
			dlg.AddExtensionList(FileExtensions.RalrarexToc.Type, FileExtensions.RalrarexToc.DefaultExtension);
			dlg.AddAll();
		}

		#endregion

		#region SyncProvider methods

		public override object GetDefault(SyncPath path)
		{
			return base.GetDefault(path);
		}

		public override object LookupProperty(SyncPath path, bool useDefault)
		{
			// Lookups that ask for defaults go straight to GetDefault instead of the base lookup.
			if (useDefault) return GetDefault(path);
			return base.LookupProperty(path, useDefault);
		}

		public override bool SetProperty(SyncPath path, object value)
		{
			return base.SetProperty(path, value);
		}

		#endregion

		public System.Xml.Linq.XElement SelectedElement {
			get {
				// Null whenever nothing is selected.
				return SelectedItem == null ? null : SelectedItem.Element;
			}
		}

		public TreeEditorItem SelectedItem {
			// In List mode this is the first entry of the list's selection, which need not be the
			// first item in tree order.
			get { return SelectedItems.FirstOrDefault(); }
		}

		public IEnumerable<TreeEditorItem> SelectedItems {
			get {
				// Being an iterator, it reads the views each time it is enumerated. Tree mode
				// yields at most one item. Code that needs a snapshot must copy it, as delete
				// does.
				if (CurrentViewMode == ViewMode.List) {
					foreach (TreeEditorItem c in ListView.SelectedItems.Cast<TreeEditorItem>()) {
						yield return c;
					}
				} else if (TreeView.SelectedItem != null) {
					yield return (TreeView.SelectedItem as TreeEditorTreeViewItem).Item;
				}
			}
		}

		public IEnumerable<TreeEditorItem> SortedSelectedItems
		{
			get
			{
				// ItemIndex is a position within each item's own parent. Items from different
				// parents are therefore ordered only by that index: child 0 of A and child 0 of B
				// compare equal.
				return SelectedItems.OrderBy(p => p.ItemIndex);
			}
		}

		public override IUrl SelectedUrl 
		{ 
			get {
				// Returns null when nothing is selected, when the link is empty, or when the link
				// resolves to nothing. Relative links resolve against CurrentUrl.
				TreeEditorItem sitem = SelectedItem;
				if (sitem == null) return null;
				if (sitem.Link.IsNull()) return null;
				Url result = new Url(sitem.Link).ToResolved(CurrentUrl);
				if (result.IsEmpty) return null;
				return result;
			} 
		}

		/// <summary>
		/// The same format name is used for the clipboard and for drag data.
		/// </summary>
		public string ClipboardType { get { return GetType().ToString(); } }
		/// <summary>
		/// The XML element that top-level items are inserted under and that LoadTreeView builds the
		/// tree from.
		/// </summary>
		public XElement InsertRoot { get { return XmlRoot; } }

		/// <summary>
		/// Lists one level: XAML files become leaf entries, then subfolders recurse through
		/// CreateElement. Subfolders that end up without child elements are dropped. For example, a
		/// folder holding a.xaml, b.txt, sub/c.xaml and an empty folder yields a, then sub
		/// containing c.
		/// </summary>
		protected virtual void AddFolderElements(XElement el, IUrl folder)
		{
			foreach (var file in FileSystem.Default.EnumerateFiles(folder, null, FileTreeOperation.Shallow)) {
				if (file.HasExtensionIn(FileExtensions.Xaml.Extensions)) {
					var child = CreateElement(file);
					el.Add(child);
				}
			}
			foreach (var afolder in FileSystem.Default.EnumerateFolders(folder, null, FileTreeOperation.Shallow)) {
				var child = CreateElement(afolder);
				if (child.HasElements) {
					el.Add(child);
				}
			}
		}

		/// <summary>
		/// Folders get children and no link. Files get a NavigateUri made relative to BaseUrl.
		/// </summary>
		protected virtual XElement CreateElement(IUrl file)
		{
			XElement el = CreateNewRoot();
			el.SetAttributeValue("Title", file.TitleOrNameWithoutExtension);
			
			if (file.DoesFolderExist()) {
				AddFolderElements(el, file);
			} else {
				el.SetAttributeValue("NavigateUri", file.ToRelative(BaseUrl));
			}

			return el;
		}

		/// <summary>
		/// Only a root item gets the TreeView reference. Children are loaded recursively before
		/// InitItem runs on this item.
		/// </summary>
		protected virtual TreeEditorItem CreateItem(XElement el, bool root)
		{
			TreeEditorItem item = AllocItem(el);
			item.IsRoot = root;
			if (root) item.TreeView = TreeView;

			foreach (XElement child in el.Elements()) {
				LoadElement(child, item.Items);
			}

			InitItem(item);

			return item;
		}

		/// <summary>
		/// Each dropped path yields one top-level item. A dropped folder with no XAML is still
		/// added, as an empty entry, because pruning happens only in AddFolderElements.
		/// </summary>
		protected virtual List<TreeEditorItem> CreateItems(IUrlList files)
		{
			var result = new List<TreeEditorItem>();
			foreach (var file in files) {
				var el = CreateElement(file);
				if (el != null) result.Add(CreateItem(el, false));
			}
			return result;
		}

		/// <summary>
		/// Returns an anonymous object whose only value, Link, is the element's NavigateUri.
		/// </summary>
		protected virtual object CreateListItem(TreeEditorItem item)
		{
			return new
			{
				Link = item.Element.GetString("NavigateUri")
			};
		}

		/// <summary>
		/// Create new child element for the selected element
		/// </summary>
		/// <param name="e">XML element</param>
		/// <returns>New child entry</returns>
		protected virtual XElement CreateNewChild(XElement e)
		{
			// By default the parent element is ignored and the child is a plain new entry.
			return CreateNewRoot();
		}

		/// <summary>
		/// Assigns Order as a side effect while the list consumes the sequence. Numbers start at 1
		/// and follow the order AllSubitems yields, skipping RootItem.
		/// </summary>
		protected IEnumerable<object> EnumerateEntries()
		{
			int order = 1;
			foreach (var item in RootItem.AllSubitems) {
				if (RootItem != item) {
					item.Order = order++;
					yield return item;
				}
			}
		}

		/// <summary>
		/// Recursive. The list may be null, in which case the item is built but not attached
		/// anywhere.
		/// </summary>
		protected virtual void LoadElement(XElement el, TreeEditorItemList items)
		{
			TreeEditorItem item = AllocItem(el);
			InitItem(item);
			if (items != null)
			{
				items.Add(item);
			}

			foreach (XElement child in el.Elements()) {
				LoadElement(child, item.Items);
			}
		}

		/// <summary>
		/// Parses a string to a list of items (that it defines)
		/// </summary>
		/// <param name="x">Serialized data</param>
		/// <returns>List of top-level tree items</returns>
		protected virtual List<TreeEditorItem> ParseItems(string x)
		{
			// Expects the shape GetCopyData produces: a root element whose children are entries;
			// the root's name is not checked. Malformed text throws from XDocument.Parse.
			var doc = XDocument.Parse(x);
			var result = new List<TreeEditorItem>();
			foreach (XElement el in doc.Root.Elements()) {
				result.Add(CreateItem(el, false));
			}
			return result;
		}

		/// <summary>
		/// The single factory hook, used by both CreateItem and LoadElement, for subclasses that
		/// need their own item type.
		/// </summary>
		protected virtual TreeEditorItem AllocItem(XElement el)
		{
			return new TreeEditorItem(el);
		}

		/// <summary>
		/// Builds a view-item hierarchy that mirrors the item hierarchy, one container per item.
		/// </summary>
		protected virtual CustomTreeViewItem CreateTreeItem(TreeEditorItem e)
		{
			TreeEditorTreeViewItem tvi = new TreeEditorTreeViewItem(e);
			foreach (var ie in e.Items) {
				tvi.Items.Add(CreateTreeItem(ie));
			}
			return tvi;
		}

		protected override XmlFile CreateXmlFile(IUrl url)
		{
			return new XmlFile();
		}

		/// <summary>
		/// Clears the view and rebuilds RootItem from InsertRoot. Opening a document always
		/// rebuilds the whole tree.
		/// </summary>
		protected virtual void LoadTreeView()
		{
			TreeView.Items.Clear();
			RootItem = CreateItem(InsertRoot, true);
		}

		protected override void OnOpened()
		{
			LoadTreeView();
		}

		public override bool HasProperties { 
			get {
				return true;
			}
		}

		public override object SelectionForProperties
		{
			get {
				// Returns the live, lazy SelectedItems sequence rather than a snapshot, or null
				// when nothing is selected.
				return SelectedItems.FirstOrDefault() == null ? null : SelectedItems;
			}
		}

		/// <summary>
		/// Loads content into a "properties" pane custom dialog
		/// </summary>
		/// <param name="pane">Properties pane</param>
		public override void LoadSelectionPropertyPages(PropertiesPane pane)
		{
			if (SelectedItems.FirstOrDefault() == null) return;

			// Both values are reset through the PropertiesPane type before the tree editor's own
			// pages are loaded.
			PropertiesPane.PrimaryResourceDictionary = null;
			PropertiesPane.PrimaryFlowDocument = null;
			pane.PropertyBag = new TreeEditorPropertyBag(this);
			// Sharing the editor's OperationManager puts edits made in the pane on the same undo
			// stack as tree edits.
			pane.OperationManager = OperationManager;
			pane.Owner = this;
			LoadSelectionPropertyPages1(pane);
		}

		protected virtual void OnPrepareDrag(object sender, PrepareDragEventRoutedEventArgs pe)
		{
			// In Tree mode with no drag source, the payload stays this empty string.
			string xmlstring = "";
			if (CurrentViewMode == ViewMode.Tree) {
				if (TreeView.DragSource != null) {
					xmlstring = GetCopyData((TreeView.DragSource as TreeEditorTreeViewItem).Item);
				}
			} else {
				// In List mode every dragged row is serialized together.
				xmlstring = GetCopyData(ListView.DragSource.Cast<TreeEditorItem>());
			}

			DataObject dataObject = new DataObject();
			// The payload is stored both under the editor's own format and as plain text.
			dataObject.SetData(ClipboardType, xmlstring);
			dataObject.SetText(xmlstring);
			pe.Data = dataObject;
		}

		/// <summary>
		/// A null target means the top level. AfterHead puts the item first and BeforeTail puts it
		/// last, in both RootItem.Items and InsertRoot. With a target, the insert is delegated to
		/// it, and child positions expand the target so the new child is visible. The inserted item
		/// always ends up selected.
		/// </summary>
		protected void Insert(InsertTarget where, TreeEditorItem target, TreeEditorItem item)
		{
			if (target == null) {
				switch (where) {
				case InsertTarget.AfterHead:
					RootItem.Items.Insert(0, item);
					InsertRoot.Insert(where, item.Element);
					break;
				case InsertTarget.BeforeTail:
					RootItem.Items.Add(item);
					InsertRoot.Insert(where, item.Element);
					break;
				}
			}
			else {
				target.Insert(where, item);
				if (where == InsertTarget.AfterHead || where == InsertTarget.BeforeTail) {
					target.IsExpanded = true;
				}
			}
			
			item.IsSelected = true;
		}

		protected void Move(InsertTarget where, TreeEditorItem target, TreeEditorItem source)
		{
			// Moving an item relative to itself or its own subtree is refused before any operation
			// is begun.
			if (source.IsWithinItem(target)) throw new NotSupportedException();
			if (source == target) throw new NotSupportedException();

			Operation op = BeginOperation("Move Entry");

			TreeEditorItem item = source;
			TreeEditorItem pitem = item.ParentItem;
			// The original parent and index are captured once, so every undo puts the item back
			// exactly where it started.
			int index = item.ItemIndex;

			Action redo = () => {
				item.Remove();
				Insert(where, target, source);
				item.IsSelected = true;

				RefreshList();
			};

			Action undo = () => {
				item.Remove();
				pitem.InsertItem(index, item);
				item.IsSelected = true;

				RefreshList();
			};

			op.AddChange(new ActionChange(redo, undo));

			op.Run();
		}

		/// <summary>
		/// Pastes new items into the view
		/// </summary>
		/// <param name="opName">Operation name</param>
		/// <param name="pos">Insert target</param>
		/// <param name="target">Insertion target item</param>
		/// <param name="newitems">New items</param>
		protected void Paste(string opName, InsertTarget pos, TreeEditorItem target, List<TreeEditorItem> newitems)
		{
			// The same item instances are reinserted in list order on each redo. With a null
			// target and AfterHead, each one goes to index 0, so [X, Y] ends up as Y, X.
			Operation op = BeginOperation(opName);
			Action redo = () => {
				foreach (TreeEditorItem i in newitems) {
					Insert(pos, target, i);
				}
				RefreshList();
			};
			Action undo = () => {
				foreach (TreeEditorItem i in newitems) {
					i.Remove();
				}
				RefreshList();
			};
			op.AddChange(new ActionChange(redo, undo));
			op.Run();
		}

		/// <summary>
		/// Generates copy data for a single item
		/// </summary>
		/// <param name="item">Item to copy</param>
		/// <returns>Copy string</returns>
		protected string GetCopyData(TreeEditorItem item)
		{
			return GetCopyData(new List<TreeEditorItem> { item });
		}

		/// <summary>
		/// Generates copy data for multiple items
		/// </summary>
		/// <param name="items">Items to copy</param>
		/// <returns>Copy string</returns>
		protected string GetCopyData(IEnumerable<TreeEditorItem> items)
		{
			// Each element is reparsed from its string, so the payload holds detached copies
			// unaffected by later edits.
			XDocument doc = new XDocument(new XElement("Root"));
			foreach (TreeEditorItem item in items) {
				doc.Root.Add(XElement.Parse(item.Element.ToString()));
			}
			return doc.ToPrettyString();
		}

		/// <summary>
		/// Copy command handler
		/// </summary>
		/// <param name="cc"></param>
		/// <returns></returns>
		protected bool OnEditCopyCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.IsEnabled = SelectedElement != null;
				return true;
			}

			// Every selected item is serialized, not just the first.
			string xmlstring = GetCopyData(SelectedItems);
			Clipboard.SetData(ClipboardType, xmlstring);
			Clipboard.SetText(xmlstring);

			return true;
		}

		/// <summary>
		/// Cut command handler
		/// </summary>
		/// <param name="cc"></param>
		/// <returns></returns>
		protected bool OnEditCutCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.IsEnabled = SelectedElement != null;
				return true;
			}

			// The same context is passed on, so both handlers execute. The delete records its own
			// undoable operation.
			OnEditCopyCommand(cc);
			OnEditDeleteCommand(cc);
			return true;
		}

		/// <summary>
		/// Delete command handler
		/// </summary>
		/// <param name="cc"></param>
		/// <returns></returns>
		protected bool OnEditDeleteCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.IsEnabled = SelectedItem != null;
				return true;
			}

			Operation op = BeginOperation(cc);

			// The parent list and index are snapshotted before anything is removed, and sorted so
			// that undo refills lower positions first. For example, deleting B and D from A, B, C,
			// D, E leaves A, C, E. Undo then inserts B at 1 and D at 3, restoring the original
			// order.
			var undolist = SortedSelectedItems
				.Select(item => (new { Item = item, ItemIndex = item.ItemIndex, ParentItems = item.ParentItems }))
				.ToArray();
			// The selection is copied here because the iterator would read the views again, and
			// the selection changes, once items are removed.
			var items = SelectedItems.ToArray();
			Action redo = () => {
				foreach (var i in items) {
					i.Remove();
				}
				RefreshList();
			};
			Action undo = () => {
				foreach (var item in undolist) {
					item.ParentItems.Insert(item.ItemIndex, item.Item);
					item.Item.IsSelected = true;
					// The parent is expanded so the restored item is visible.
					if (item.Item.ParentItem != null) item.Item.ParentItem.IsExpanded = true;
				}
				RefreshList();
			};

			op.AddChange(new ActionChange(redo, undo));

			op.Run();

			return true;
		}
		/// <summary>
		/// Paste command handler
		/// </summary>
		/// <param name="cc"></param>
		/// <returns></returns>
		protected bool OnEditPasteCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				// Requires data in this editor's format and a selected item.
				cc.IsEnabled = Clipboard.ContainsData(ClipboardType) && SelectedItem != null;
				return true;
			}

			TreeEditorItem targetItem = SelectedItem;
			InsertTarget pos = InsertTarget.BeforeTail;
			// New items become the last children of the selection. If it has children but is
			// collapsed, they go after it as siblings instead.
			if (targetItem != null && targetItem.HasItems && !targetItem.IsExpanded) {
				pos = InsertTarget.After;
			}

			// The clipboard is parsed anew on every paste, so pasting twice yields distinct items.
			var newitems = ParseItems((string)Clipboard.GetData(ClipboardType));
			Paste(cc.OperationName, pos, targetItem, newitems);

			return true;
		}

		/// <summary>
		/// Toggles the View between the Tree and List mode
		/// </summary>
		/// <param name="cc">Command context</param>
		/// <returns></returns>
		protected bool OnTreeToggleSwitchViewCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				// The toggle shows as checked while List mode is active.
				cc.IsChecked = CurrentViewMode == ViewMode.List;
				return true;
			}

			if (CurrentViewMode == ViewMode.Tree) {
				CurrentViewMode = ViewMode.List;
			} else {
				CurrentViewMode = ViewMode.Tree;
			}
			
			// Applies the new mode: swaps visibility and, for List, refreshes the list.
			Reconfigure();

			return true;
		}


	}
}
