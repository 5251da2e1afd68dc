/*
 * Wraps a DataGridView in a bordered panel with an optional toolbar and a note overlay. It answers
 * the editing commands routed to it: move up, move down, delete (also used for cut), open and
 * properties. OnCommand dispatches by command type. Each handler either reports whether it is
 * enabled, when the context is in update mode, or performs the change. With
 * EnableSyncValueOperations set, changes are applied directly and announced through the sync-value
 * routed event. Otherwise they are handed to the active editor as apply/revert pairs, so they can
 * be undone. Selection changes feed the ValueChanged event, the sync-value event and the
 * properties change counter.
 */
namespace BELRIDOR.AppLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using BELRIDOR.FoundationLibrary;

    /// <summary>
    /// The rearrange and delete handlers expect ItemsSource to be an ObservableCollection&lt;T&gt;.
    /// The constructor sets it to LocalCollection, but callers can replace it through the
    /// ObservableCollection property.
    /// </summary>
    public class ExtendedDataGridView<T> : DockPanel, IResponderController, ICommandResponder, ISyncValueHolder, ISelector, IItemsControl
    {
        /// <summary>
        /// Backing delegate for ValueChanged, updated by the accessors without taking a lock.
        /// </summary>
        private EventHandler _valueChanged;
        private NoteContainer _mNoteContainer;
        private DataGridView _mTable;
        private ToolBarStretchTray _mToolbarTray;
        private Border _mBorder;
        private ObservableCollection<T> _mLocalCollection;

        // Synchronized Value Operations
        public bool EnableRearrangeCommands = true;
        /// <summary>
        /// When true, edits change the collection at once and raise SyncValueChanged instead of
        /// going through the editor's undoable operations.
        /// </summary>
        public bool EnableSyncValueOperations = false;

        // Custom operations
        public bool EnableDeleteCommand = true;
        public bool EnableOpenCommand = false;

        // Use the note container to show that there are no items
        public bool EnableEmptyNote = true;
        /// <summary>
        /// When set, the empty note shows while the item count is at or below this number; for
        /// example, 1 treats a grid with one row as empty. When null, the note shows only if the
        /// first item is absent or null.
        /// </summary>
        public int? EmptyCount = null;

        // The Sync Value Changed Event
        public event RoutedEventHandler SyncValueChanged
        {
            // Shares the routed event identifier defined on Pane.
            add { AddHandler(Pane.SyncValueChangedEvent, value); }
            remove{ RemoveHandler(Pane.SyncValueChangedEvent, value);}
        }

        /// <summary>
        /// Returns the args so callers can inspect Handled after the handlers have run.
        /// </summary>
        public RoutedEventArgs RaiseSyncValueChangedEvent()
        {
            RoutedEventArgs e = new RoutedEventArgs(Pane.SyncValueChangedEvent, this);
            RaiseEvent(e);
            return e;
        }

        protected bool OnEditMoveUpCommand(CommandContext cc)
        {
            // Returns false when disabled, the same result OnCommand gives for commands it does
            // not know.
            if (!EnableRearrangeCommands)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                // Enabled only when there is a row above the selection; index 0, or -1 for no
                // selection, disables it.
                cc.IsEnabled = ObservableCollection != null && Table.SelectedIndex > 0;
                return true;
            }

            if (EnableSyncValueOperations)
            {
                // Example: selected index 3 is removed and reinserted at 2, which shifts the
                // former row 2 down to 3.
                int i = Table.SelectedIndex;
                int j = i - 1;
                T t = ObservableCollection[i];

                ObservableCollection.RemoveAt(i);
                ObservableCollection.Insert(j, t);

                RaiseSyncValueChangedEvent();

                return true;
            }

            // With no active editor the command still reports handled, but nothing moves.
            Editor editor = Editor.ActiveEditor;

            if (editor != null)
            {
                // The indices are captured now, so apply and revert act on fixed positions
                // whatever the selection is when undo or redo runs.
                int index = Table.SelectedIndex;
                int newindex = index - 1;

                Action apply = delegate()
                {
                    T t = ObservableCollection[index];

                    ObservableCollection.RemoveAt(index);
                    ObservableCollection.Insert(newindex, t);
                };

                Action revert = delegate()
                {
                    // Takes the item back out of newindex and reinserts it at index, reversing
                    // apply.
                    T t = ObservableCollection[newindex];

                    ObservableCollection.RemoveAt(newindex);
                    ObservableCollection.Insert(index, t);
                };

                editor.RunOperation(cc.OperationName, apply, revert);
            }

            return true;
        }

        protected bool OnEditMoveDownCommand(CommandContext cc)
        {
            if (!EnableRearrangeCommands)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                // Enabled while a row is selected and it is not the last row; with 5 items,
                // indices 0 to 3 can move down.
                cc.IsEnabled = ObservableCollection != null && SelectedIndex >= 0 && Table.SelectedIndex < ObservableCollection.Count - 1;
                return true;
            }

            if (EnableSyncValueOperations)
            {
                int i = Table.SelectedIndex;
                int j = i + 1;
                T t = ObservableCollection[i];

                ObservableCollection.RemoveAt(i);
                ObservableCollection.Insert(j, t);

                RaiseSyncValueChangedEvent();

                return true;
            }

            Editor editor = Editor.ActiveEditor;

            if (editor != null)
            {
                int index = Table.SelectedIndex;
                int newindex = index + 1;

                Action plus = delegate()
                {
                    T t = ObservableCollection[index];

                    ObservableCollection.RemoveAt(index);
                    ObservableCollection.Insert(newindex, t);
                };

                Action minus = delegate()
                {
                    T t = ObservableCollection[newindex];

                    ObservableCollection.RemoveAt(newindex);
                    ObservableCollection.Insert(index, t);
                };

                editor.RunOperation(cc.OperationName, plus, minus);
            }

            return true;
        }

        protected virtual bool OnEditDeleteCommand(CommandContext cc)
        {
            if (!EnableDeleteCommand)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                cc.IsEnabled = Table.SelectedItem != null;
                return true;
            }

            if (EnableSyncValueOperations)
            {
                // Only the single SelectedItem is removed, even when several rows are selected.
                T t = SelectedItem;

                ObservableCollection.Remove(t);

                RaiseSyncValueChangedEvent();

                return true;
            }

            Editor editor = Editor.ActiveEditor;

            if (editor != null)
            {
                T t = SelectedItem;
                // The index is captured so undo reinserts the item at its old position. Redo
                // removes it by value, and Remove takes the first equal item.
                int index = Table.SelectedIndex;

                Action remove = delegate()
                {
                    ObservableCollection.Remove(t);
                };

                Action restore = delegate()
                {
                    ObservableCollection.Insert(index, t);
                };

                editor.RunOperation(cc.OperationName, remove, restore);
            }

            return true;
        }

        /// <summary>
        /// Appends value as one named operation in the active editor; its undo removes the first
        /// item equal to value.
        /// </summary>
        public void RunAddOperation(T value, string pretty)
        {
            Editor editor = Editor.ActiveEditor;

            Action plus = delegate()
            {
                ObservableCollection.Add(value);
            };

            Action minus = delegate()
            {
                ObservableCollection.Remove(value);
            };

            Operation op = editor.BeginOperation(pretty);
            op.AddChange(plus, minus);

            op.TryRunWithUI();
        }

        protected bool OnEditOpenCommand(CommandContext cc)
        {
            if (!EnableOpenCommand)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                // Enabled only when the selected row is an IUrl or a UIUrl.
                cc.IsEnabled = Table.SelectedItem != null
                    && (Table.SelectedItem is IUrl || Table.SelectedItem is UIUrl);
                return true;
            }

            // A row that is an IUrl is used directly. Otherwise the update check guarantees a
            // UIUrl, and its Url is used.
            IUrl url = Table.SelectedItem as IUrl;

            if (url == null)
            {
                url = (Table.SelectedItem as UIUrl).Url;
            }

            MdiEditor mdiEditor = this.FindMdiEditor();
            mdiEditor.OpenOrSendFile(url);

            return true;
        }

        protected bool OnEditPropertiesCommand(CommandContext cc)
        {
            // Declining when there are no properties or no selection leaves the command unhandled
            // here.
            if (!HasProperties)
            {
                return false;
            }

            if (SelectionForProperties == null)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }

            // Document mode is switched to Text before the pane opens; other modes are left as
            // they are.
            if (CustomApplication.OperateOn == OperateOn.Document)
            {
                CustomApplication.OperateOn = OperateOn.Text;
            }

            PaneOpenPropertiesPaneCommand command = new PaneOpenPropertiesPaneCommand();
            command.ExecuteOn(this);

            return true;
        }

        #region Properties pane selection properties

        /// <summary>
        /// Incremented on each table selection change, so a reader holding an earlier value can
        /// detect a change.
        /// </summary>
        public int SelectionForPropertiesChangeCount { get; set; }

        // Support PropertyPage
        public bool HasProperties { get; set; }
        public bool HasDocumentProperties { get; set; }

        /// <summary>
        /// Returns the Cast over the table's selection list, so it reflects whatever is selected
        /// when it is enumerated.
        /// </summary>
        public object SelectionForProperties
        {
            get
            {
                if (SelectedItems == null)
                {
                    return null;
                }

                return SelectedItems;
            }
        }

        public virtual void LoadSelectionPropertyPages(PropertiesPane pane)
        {
            // The bag gets the table's untyped selection, not the typed sequence.
            pane.PropertyBag = new PropertyBag(Table.SelectedItems);
        }

        public virtual void LoadDocumentPropertyPages(PropertiesPane pane)
        {

        }

        #endregion Properties pane selection properties

        #region ISelector Implementation

        /// <summary>
        /// Each accessor combines or removes the handler and swaps it in with
        /// Interlocked.CompareExchange. It retries when another thread changed the delegate between
        /// the read and the swap, so a concurrent subscription is not lost.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler current = this._valueChanged;

                do
                {
                    handler2 = current;
                    current = Interlocked.CompareExchange(ref this._valueChanged, (EventHandler)Delegate.Combine(handler2, value), handler2);
                }
                while (current != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler current = this._valueChanged;

                do
                {
                    handler2 = current;
                    current = Interlocked.CompareExchange(ref this._valueChanged, (EventHandler)Delegate.Remove(handler2, value), handler2);
                }
                while (current != handler2);
            }
        }

        public string SyncValuePath { get; set; }
        public bool SyncValueIsCaseInsensitive { get; set; }

        public object SyncValue
        {
            // Reads the value at SyncValuePath on the selected row; a null path or no selection
            // gives null.
            get
            {
                if (SyncValuePath == null)
                {
                    return null;
                }

                T t = SelectedItem;

                if (t != null)
                {
                    return BELRIDOR.FoundationLibrary.PropertyBag.LookupObjectSyncPath
                        (t, new SyncPath(SyncValuePath));
                }

                return null;
            }
            // Selects the first row whose value at SyncValuePath matches. An exact match counts in
            // both modes; a match that differs only in case, such as value "abc" against a row's
            // "ABC", counts only when SyncValueIsCaseInsensitive is set. A null value, or no
            // match, clears the selection. A null path ignores the assignment.
            set
            {
                if (SyncValuePath == null)
                {
                    return;
                }

                if (value == null)
                {
                    Table.SelectedIndex = -1;

                    return;
                }

                foreach (T t in Items)
                {
                    object sv = BELRIDOR.FoundationLibrary.PropertyBag.LookupObjectSyncPath(t, new SyncPath(SyncValuePath));

                    if (SyncValueIsCaseInsensitive && value.EqualNoCaseStringValue(sv))
                    {
                        SelectedItem = t;

                        return;
                    }

                    if (value.EqualStringValue(sv))
                    {
                        SelectedItem = t;

                        return;
                    }
                }

                Table.SelectedIndex = -1;
            }
        }

        #endregion ISelector Implementation

        public CustomToolBar ToolBar 
        { 
            get 
            { 
                return _mToolbarTray.Content as CustomToolBar; 
            } 
            
            // Setting a toolbar shows the tray and makes the toolbar's background transparent.
            // Setting null clears the content but leaves the tray visible if it was shown.
            set 
            { 
                _mToolbarTray.Content = value;

                if (value != null)
                {
                    _mToolbarTray.Visibility = Visibility.Visible;

                    value.Background = Brushes.Transparent;
                }

            } 
        }

        public Border Border
        {
            get { return _mBorder; }
        }

        public DataGridView Table
        {
            get { return _mTable; }
        }

        public NoteContainer NoteContainer
        {
            get { return _mNoteContainer; }
        }

        public System.Collections.IEnumerable ItemCollection
        {
            // Untyped view of the rows actually displayed, which differ from LocalCollection once
            // ItemsSource has been replaced.
            get { return _mTable.Items; }
        }

        public IEnumerable<T> Items
        {
            // Cast<T> throws during enumeration if a row is not a T.
            get { return _mTable.Items.Cast<T>(); }
        }

        public ObservableCollection<T> LocalCollection
        {
            get { return _mLocalCollection; }
        }

        public IEnumerable<T> SelectedItems
        {
            get { return _mTable.SelectedItems.Cast<T>(); }
        }

        public T SelectedItem
        {
            // When T is a value type and nothing is selected, the cast of null throws.
            get { return (T)_mTable.SelectedItem; }
            set { _mTable.SelectedItem = value; }
        }

        public object SelectedValue
        {
            get { return _mTable.SelectedValue; }
            set { _mTable.SelectedValue = value; }
        }

        public int SelectedIndex
        {
            get { return _mTable.SelectedIndex; }
            set { _mTable.SelectedIndex = value; }
        }

        public ObservableCollection<T> ObservableCollection
        {
            // Null when ItemsSource is not an ObservableCollection<T>. Setting it replaces the
            // table's source, after which LocalCollection is no longer displayed.
            get { return Table.ItemsSource as ObservableCollection<T>; }
            set { Table.ItemsSource = value; }
        }

        public string NoteText
        {
            get { return _mNoteContainer.NoteText; }
            set { _mNoteContainer.NoteText = value; }
        }

        /// <summary>
        /// Builds a Border containing a DockPanel that holds the NoteContainer. The note
        /// container's Container is a second DockPanel, with the collapsed toolbar tray docked at
        /// the top and the table filling the rest.
        /// </summary>
        public ExtendedDataGridView()
        {
            # region Initialize Containment

            _mBorder = new Border();
            Children.Add(_mBorder);

            DockPanel panel2 = new DockPanel();
            _mBorder.Child = panel2;

            _mNoteContainer = new NoteContainer();
            panel2.Children.Add(_mNoteContainer);

            DockPanel panel1 = new DockPanel();

            _mToolbarTray = new ToolBarStretchTray();
            _mToolbarTray.Visibility = Visibility.Collapsed;
            DockPanel.SetDock(_mToolbarTray, Dock.Top);
            panel1.Children.Add(_mToolbarTray);

            _mLocalCollection = new ObservableCollection<T>();

            _mTable = new DataGridView();
            _mTable.ItemsSource = _mLocalCollection;
            _mTable.SelectionChanged += _mTable_SelectionChanged;
            _mTable.ItemsChanged += _mTable_ItemsChanged;

            _mTable.MouseDoubleClick += _mTable_MouseDoubleClick;
            panel1.Children.Add(_mTable);

            // The table's background and border are copied onto the outer Border and then cleared
            // on the table, so they are drawn once around the toolbar and table together.
            _mBorder.Background = _mTable.Background;
            _mBorder.BorderThickness = _mTable.BorderThickness;
            _mBorder.BorderBrush = _mTable.BorderBrush;

            _mTable.Background = null;
            _mTable.BorderThickness = new Thickness(0);

            _mNoteContainer.Container = panel1;

            #endregion Initialize Containment
        }

        private void _mTable_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts only if no earlier handler took the event and the grid has properties; marking
            // the event handled stops further processing of this double-click.
            if (!e.Handled)
            {
                if (HasProperties)
                {
                    e.Handled = true;

                    EditPropertiesCommand command = new EditPropertiesCommand();
                    command.ExecuteOn(this);
                }
            }
        }

        private void _mTable_ItemsChanged(object sender, EventArgs e)
        {
            // Show a note when we are bare...
            if (EnableEmptyNote && ToolBar == null)
            {
                if (EmptyCount != null)
                {
                    // Count() enumerates every item on each change.
                    NoteContainer.ShowNote = Items.Count() <= EmptyCount.Value;
                }
                else
                {
                    NoteContainer.ShowNote = Items.FirstOrDefault() == null;
                }
            }
        }

        private void _mTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Order of steps: bump the counter, pass the selection args to the ValueChanged
            // listeners, then raise the sync-value event.
            ++SelectionForPropertiesChangeCount;

            EventHandler handler = this._valueChanged;

            if (handler != null)
            {
                handler(this, e);
            }

            // Maintain sync value requests if our data changes...
            RaiseSyncValueChangedEvent();
        }

        #region IResponderController implementation

        /// <summary>
        /// The grid is its own first responder, so routed commands arrive at OnCommand.
        /// </summary>
        public object GetFirstResponder()
        {
            return this;
        }

        /// <summary>
        /// Checks run in order, and the first match decides the result. Cut maps to the delete
        /// handler, so cutting a row removes it. Unknown commands return false.
        /// </summary>
        public virtual bool OnCommand(CommandContext cc)
        {
            if (cc.Command is EditMoveUpCommand)
            {
                return OnEditMoveUpCommand(cc);
            }

            if (cc.Command is EditMoveDownCommand)
            {
                return OnEditMoveDownCommand(cc);
            }

            if (cc.Command is EditDeleteCommand)
            {
                return OnEditDeleteCommand(cc);
            }

            if (cc.Command is EditCutCommand)
            {
                return OnEditDeleteCommand(cc);
            }

            if (cc.Command is EditOpenCommand)
            {
                return OnEditOpenCommand(cc);
            }

            if (cc.Command is EditPropertiesCommand)
            {
                return OnEditPropertiesCommand(cc);
            }

            return false;
        }

        #endregion IResponderController implementation

    }
}
