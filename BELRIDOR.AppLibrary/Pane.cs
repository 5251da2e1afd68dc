/*
 * Implements Pane, the DockPanel-based base class for the application's panels, editors and dialog
 * pages. InitializeComponent builds the header, menu, toolbars, a body grid, an optional PaneDock
 * of subpanes and a content control, then hooks routed control events so that user edits flow
 * through OnHandleSyncPath into the PropertyBag. An edit is either written to the bag directly or,
 * when an OperationManager is present, recorded as an undoable operation. Commands arrive at
 * OnCommand, which dispatches on the command's type to handlers that serve both the update pass
 * (enabled, checked, visible) and execution, and falls back to Responders. Counters such as
 * WithinLoading, WithinHandler and DisableSelectPrimary suppress reentrant event handling and
 * focus changes while loading, opening and closing. Derived panes customize behavior through the
 * virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using System.Windows;
using System.Windows.Input;
using BELRIDOR.FoundationLibrary;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Threading;
using System.Net;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Net.Cache;
using System.Xml.Linq;
using System.Threading;
using System.Text;
using System.Windows.Automation.Peers;
#pragma warning disable 219
#pragma warning disable 169
#pragma warning disable 162

namespace BELRIDOR.AppLibrary {
/// <summary>
/// The pane implements the console progress and status interfaces itself. Those calls are drawn on
/// whichever ProgressBar or status elements have been assigned to its Console* properties, and each
/// call does nothing when the matching element is null.
/// </summary>
public class Pane : DockPanel, IResponderController, IsFocusAware,
		IConsoleProgressBar, IConsoleStatusBar, IPropertiesPaneSource, ICommandResponder, IVariableSource
{
	//
	// Controller Properties
	//

	string _mRegistryRoot;
	/// <summary>
	/// Key under which this pane's persistent settings are stored. An explicit value wins;
	/// otherwise a name is built from the runtime type on every read, so all instances of one pane
	/// class share the same default root.
	/// </summary>
	public string RegistryRoot {
		get {
			if (_mRegistryRoot == null) {
				string result;
				// Example: a pane of type FindTextPane gets "FindTextPane_" followed by the
				// lowercase hex of the hash code of its full type name.
				result = GetType().Name + "_" + GetType().ToString().GetHashCode().ToString("x");
				return result;
			} else {
				return _mRegistryRoot;
			}
		}
		// Dropping the cached PersistentSettings makes the next Settings read open a store under
		// the new root instead of the old one.
		set {
			_mRegistryRoot = value;
			_mSettings = null;
		}
	}

	PersistentSettings _mSettings;
	[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
	public PersistentSettings Settings {
		get {
			if (_mSettings == null) {
				_mSettings = new PersistentSettings (PersistentSettings.Shared, RegistryRoot);
			}
			return _mSettings;
		}
	}

	/// <summary>
	/// The generic tree load runs first, so LoadSettings1 overrides in derived panes can rely on
	/// the tree values already being applied. InitializeComponent calls this after all child
	/// controls exist.
	/// </summary>
	public void LoadSettings()
	{
		this.LoadSettingsTree(Settings);
		LoadSettings1();
	}

	protected virtual void LoadSettings1()
	{
	}

	/// <summary>
	/// Mirror of LoadSettings: the tree is saved first, then the derived hook. Close calls this
	/// before tearing the pane down, so settings must still be readable at that point.
	/// </summary>
	public void SaveSettings()
	{
		this.SaveSettingsTree(Settings);
		SaveSettings1();
	}

	protected virtual void SaveSettings1()
	{
	}

	//
	// Events
	//

	public static readonly RoutedEvent SyncValueChangedEvent = EventManager.RegisterRoutedEvent("SyncValueChangedEvent", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (UIElement));

	/// <summary>
	/// Bubbling routed event that custom controls can raise to join the sync pipeline;
	/// AddControlEventHandlers routes it to OnValueChangedEvent, just like a RangeBase value
	/// change.
	/// </summary>
	public event RoutedEventHandler SyncValueChanged {
		add {
			AddHandler (SyncValueChangedEvent, value);
		}
		remove {
			RemoveHandler (SyncValueChangedEvent, value);
		}
	}

	/// <summary>
	/// Raised with this pane as the source, so OnValueChangedEvent's ancestor check finds this same
	/// pane. The args are returned so the caller can inspect Handled afterwards.
	/// </summary>
	public RoutedEventArgs RaiseSyncValueChangedEvent()
	{
		RoutedEventArgs args;
		args = new RoutedEventArgs (Pane.SyncValueChangedEvent, this);
		this.RaiseEvent (args);
		return args;
	}

	//
	// Statusbar
	//

	private Stack <string> _mMainStatusStack = new Stack <string>();
	/// <summary>
	/// Each status area keeps its own stack of earlier texts, used by the Push and Pop methods to
	/// restore what was shown before a temporary message.
	/// </summary>
	private Stack <string> _mSecondaryStatusStack = new Stack <string>();
	private Stack <string> _mOverallStatusStack = new Stack <string>();

	public FrameworkElement ConsoleStatusBar { get; set; }
	public FrameworkElement OverallConsoleStatusBar { get; set; }
	public FrameworkElement SecondaryConsoleStatusBar { get; set; }


	/// <summary>
	/// Last text written to each status area. Null means the area was never set, and the Pop
	/// methods then do nothing.
	/// </summary>
	string _mCurrentMainStatus;
	string _mCurrentOverallStatus;
	string _mCurrentSecondaryStatus;

	/// <summary>
	/// Each _mClear* string is non-null only while an auto-reset message is pending in that area,
	/// paired with its running timer.
	/// </summary>
	string _mClearMainStatus;
	DispatcherTimer _mMainClearStatusTimer;

	string _mClearSecondaryStatus;
	DispatcherTimer _mClearSecondaryStatusTimer;

	string _mClearOverallStatus;
	DispatcherTimer _mClearOverallStatusTimer;


	/// <summary>
	/// Timer tick for the main area: stops the one-shot timer, marks no reset pending and blanks
	/// the status. The SetStatus call also reaches SetStatusPart, which stops and drops the timer
	/// field again.
	/// </summary>
	void ClearMainStatusTimer (object sender, EventArgs e)
	{
		_mMainClearStatusTimer.Stop ();
		this._mClearMainStatus = null;
		SetStatus ("");
	}

	void OnClearOverallStatusTimer (object sender, EventArgs e)
	{
		this._mClearOverallStatusTimer.Stop ();
		this._mClearOverallStatus = null;
		SetOverallStatus ("");
	}

	void OnClearSecondaryStatusTimer (object sender, EventArgs e)
	{
		this._mClearSecondaryStatusTimer.Stop ();
		this._mClearSecondaryStatus = null;
		SetSecondaryStatus ("");
	}

	/// <summary>
	/// Same rules as PopStatus, applied to the overall status area.
	/// </summary>
	public virtual void PopOverallStatus()
	{
		if ( _mCurrentOverallStatus == null) {
			return;
		}
		if (_mOverallStatusStack.Count == 0) {
			return;
		}
		var old = _mOverallStatusStack.Pop();
		if (_mClearOverallStatus != null) {
			return;
		}
		SetOverallStatus(old);
	}

	/// <summary>
	/// Same rules as PopStatus, applied to the secondary status area.
	/// </summary>
	public virtual void PopSecondaryStatus()
	{
		if ( _mCurrentSecondaryStatus == null) {
			return;
		}
		if (_mSecondaryStatusStack.Count == 0) {
			return;
		}
		var old = _mSecondaryStatusStack.Pop();
		if (_mClearSecondaryStatus != null) {
			return;
		}
		SetSecondaryStatus(old);
	}

	/// <summary>
	/// Restores the text saved by the matching PushStatus. Example: status "Ready",
	/// PushStatus("Saving") saves "Ready" and shows "Saving"; PopStatus then shows "Ready" again.
	/// If an auto-reset message is pending, the entry is still popped but not shown, and the timer
	/// later blanks the area instead.
	/// </summary>
	public virtual void PopStatus()
	{
		if ( _mCurrentMainStatus == null) {
			return;
		}
		if (_mMainStatusStack.Count == 0) {
			return;
		}
		var old = _mMainStatusStack.Pop();
		if (_mClearMainStatus != null) {
			return;
		}
		SetStatus(old);
	}

	public virtual void PushOverallStatus(string text)
	{
		if (_mCurrentOverallStatus == null) {
			_mOverallStatusStack.Push("");
		} else {
			_mOverallStatusStack.Push(_mCurrentOverallStatus);
		}
		SetOverallStatus(text);
	}

	public virtual void PushSecondaryStatus(string text)
	{
		if (_mCurrentSecondaryStatus == null) {
			_mSecondaryStatusStack.Push("");
		} else {
			_mSecondaryStatusStack.Push(_mCurrentSecondaryStatus);
		}
		SetSecondaryStatus(text);
	}

	/// <summary>
	/// A never-set area is saved as "" rather than null, so a later Pop writes an empty status
	/// instead of a null value.
	/// </summary>
	public virtual void PushStatus(string text)
	{
		if (_mCurrentMainStatus == null) {
			_mMainStatusStack.Push("");
		} else {
			_mMainStatusStack.Push(_mCurrentMainStatus);
		}
		SetStatus(text);
	}

	public virtual void SetAutoResetOverallStatus(string text)
	{
		SetOverallStatus(text);
		_mClearOverallStatus = text;
		_mClearOverallStatusTimer = new DispatcherTimer();
		_mClearOverallStatusTimer.Interval = new TimeSpan(0, 0, 4);
		_mClearOverallStatusTimer.Tick += new EventHandler(OnClearOverallStatusTimer);
		_mClearOverallStatusTimer.Start();
	}

	public virtual void SetAutoResetSecondaryStatus(string text)
	{
		SetSecondaryStatus(text);
		_mClearSecondaryStatus = text;
		_mClearSecondaryStatusTimer = new DispatcherTimer();
		_mClearSecondaryStatusTimer.Interval = new TimeSpan(0, 0, 4);
		_mClearSecondaryStatusTimer.Tick += new EventHandler(OnClearSecondaryStatusTimer);
		_mClearSecondaryStatusTimer.Start();
	}

	/// <summary>
	/// SetStatus runs first because SetStatusPart stops any pending timer. Creating the timer
	/// before that call would cancel it at once. The message is blanked after four seconds unless
	/// another status is set sooner.
	/// </summary>
	public virtual void SetAutoResetStatus(string text)
	{
		SetStatus(text);
		this._mClearMainStatus = text;
		_mMainClearStatusTimer = new DispatcherTimer();
		_mMainClearStatusTimer.Interval = new TimeSpan(0, 0, 4);
		this._mMainClearStatusTimer.Tick += new EventHandler(ClearMainStatusTimer);
		_mMainClearStatusTimer.Start();
	}

	public virtual void SetOverallStatus(string text)
	{
		SetStatusPart(StatusPart.Overall, text);
	}

	public virtual void SetSecondaryStatus(string text)
	{
		SetStatusPart(StatusPart.Secondary, text);
	}

	public virtual void SetStatus(string text)
	{
		SetStatusPart(StatusPart.Main, text);
	}

	/// <summary>
	/// Formatting runs only when args is not null. Calls with only a string argument bind to the
	/// single-string overload, so their braces are never interpreted.
	/// </summary>
	public virtual void SetStatus(string format, params object[] args)
	{
		string text;
		text = format;
		if (args != null) {
			text = string.Format(format, args);
		}
		SetStatusPart(StatusPart.Main, text);
	}

	/// <summary>
	/// Single entry point for all three areas. Any explicit set cancels a pending auto-reset in
	/// that area, records the text as current and pushes it to the assigned element; with no
	/// element assigned, only the field changes.
	/// </summary>
	public virtual void SetStatusPart(StatusPart part, string text)
	{
		if (part == StatusPart.Main) {
			if (_mMainClearStatusTimer != null) {
				this._mMainClearStatusTimer.Stop();
				this._mMainClearStatusTimer = null;
				this._mClearMainStatus = null;
			}
			this._mCurrentMainStatus = text;
			if (this.ConsoleStatusBar != null) {
				this.ConsoleStatusBar.SetControlValue(text);
			}
		}
		if (part == StatusPart.Secondary) {
			if (_mClearSecondaryStatusTimer != null) {
				this._mClearSecondaryStatusTimer.Stop();
				this._mClearSecondaryStatusTimer = null;
				this._mClearSecondaryStatus = null;
			}
			this._mCurrentSecondaryStatus = text;
			if (this.SecondaryConsoleStatusBar != null) {
				this.SecondaryConsoleStatusBar.SetControlValue(text);
			}
		}
		if (part == StatusPart.Overall) {
			if (this._mClearOverallStatusTimer != null) {
				this._mClearOverallStatusTimer.Stop();
				this._mClearOverallStatusTimer = null;
				this._mClearOverallStatus = null;
			}
			this._mCurrentOverallStatus = text;
			if (this.OverallConsoleStatusBar != null) {
				this.OverallConsoleStatusBar.SetControlValue(text);
			}
		}
	}

	/// <summary>
	/// Fills the pane body's context menu. OnContextMenuOpening calls it either on first open or on
	/// every open when AutoRebuildContentMenu is set. The debug entry is added only when the global
	/// debug mode is on.
	/// </summary>
	public virtual void BuildContextMenu (ContextMenu menu)
	{
		new PaneTogglePinnedCommand(). AddTo (menu, this);
		new PaneTogglePinnedGroupCommand(). AddTo (menu, this);
		Command.AddSeparator (menu);
		new PaneToggleFloatingCommand(). AddTo (menu, this);
		new PaneToggleFloatingGroupCommand(). AddTo (menu, this);
		Command.AddSeparator (menu);
		new MenuPaneContainerStyleCommand(). AddTo (menu, this);
		Command.AddSeparator (menu);
		new WindowResetSizeCommand(). AddTo (menu, this);
		Command.AddSeparator (menu);
		new MenuMiscAdvancedCommand(). AddTo (menu, this);
		if (GlobalVariables. IsInDebugMode) {
			Command.AddSeparator (menu);
			new MenuContextDebugCommand(). AddTo (menu, this);
		}
	}

	/// <summary>
	/// Used for both the header and the toolbar menus. The pin, float and container-style entries
	/// appear only when the pane sits in a PaneContainer, because those commands act on that
	/// container.
	/// </summary>
	public virtual void BuildHeaderContextMenu(ContextMenu menu)
	{
		if (PaneContainer != null) {
		    new PaneTogglePinnedCommand(). AddTo (menu, this);
			new PaneTogglePinnedGroupCommand(). AddTo (menu, this);
			Command.AddSeparator (menu);
			new PaneToggleFloatingCommand(). AddTo (menu, this);
			new PaneToggleFloatingGroupCommand(). AddTo (menu, this);
			Command.AddSeparator (menu);
			new MenuPaneContainerStyleCommand(). AddTo (menu, this);
			Command.AddSeparator (menu);
		}
		new WindowResetSizeCommand(). AddTo (menu, this);
		Command.AddSeparator (menu);
		new MenuMiscAdvancedCommand(). AddTo (menu, this);
		if (GlobalVariables. IsInDebugMode) {
			Command.AddSeparator (menu);
			new MenuContextDebugCommand(). AddTo (menu, this);
		}
	}

	/// <summary>
	/// Picks the menu that matches where the right-click started: the header, the toolbar (or its
	/// stretch tray), or the pane itself. A menu is built lazily when empty, or rebuilt each time
	/// when AutoRebuildContentMenu is set.
	/// </summary>
	protected override void OnContextMenuOpening(ContextMenuEventArgs e)
	{
		if (e.Source == Header) {
			if ((Header.ContextMenu.Items.Count == 0)||AutoRebuildContentMenu) {
				Header.ContextMenu.Items.Clear();
				BuildHeaderContextMenu(Header.ContextMenu);
			}
		}
		else if (e.Source == ToolBar || e.Source == ToolBarStretchTray) {
			if ((ToolBar.ContextMenu.Items.Count == 0)||AutoRebuildContentMenu) {
				ToolBar.ContextMenu.Items.Clear();
				BuildHeaderContextMenu(ToolBar.ContextMenu);
			}
		}
		else if (this.ContextMenu != null) {
			if ((this.ContextMenu.Items.Count == 0)||AutoRebuildContentMenu) {
				this.ContextMenu.Items.Clear();
				BuildContextMenu(this.ContextMenu);
			}
		}
	}

	//
	// Data Binding
	//

	public UIElement CurrentOperationControl { get; set; }
	/// <summary>
	/// Optional handlers that RunOperation attaches to every new operation's do and undo events,
	/// ahead of the pane's own OnPostOperation hookup.
	/// </summary>
	public EventHandler OperationDoAction { get; set; }
	public EventHandler OperationUndoAction { get; set; }

	/// <summary>
	/// When set (the constructor's default), ReloadOthers refreshes every other syncable control
	/// from the bag after a change, so dependent controls reflect the new values.
	/// </summary>
	public bool EnableAutoUpdateDependentControls { get; set; }

	/// <summary>
	/// Appends a change to the operation already in progress on the OperationManager. It needs both
	/// OperationManager and its CurrentOperation to be set.
	/// </summary>
	public void AddChange(string path, object val)
	{
		var c = new PropertyChange (PropertyBag, path, val);
		this.OperationManager.CurrentOperation.AddChange(c);
	}

	/// <summary>
	/// The handlers are attached on the pane with handledEventsToo false, so they see bubbling
	/// events from every nested control that earlier handlers left unhandled. Both Checked,
	/// Unchecked and Indeterminate go to one handler, as do RangeBase changes and
	/// SyncValueChangedEvent.
	/// </summary>
	void AddControlEventHandlers()
	{
		AddHandler(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent, new RoutedEventHandler(OnSelectionChangedEvent), false);
		AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new RoutedEventHandler(OnTextChangedEvent), false);
		AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(OnCheckedEvent), false);
		AddHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(OnCheckedEvent), false);
		AddHandler(System.Windows.Controls.Primitives.ToggleButton.IndeterminateEvent, new RoutedEventHandler(OnCheckedEvent), false);
		AddHandler(System.Windows.Controls.Primitives.RangeBase.ValueChangedEvent, new RoutedEventHandler(OnValueChangedEvent), false);
		AddHandler(SyncValueChangedEvent, new RoutedEventHandler(OnValueChangedEvent), false);
		AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClickedEvent), false);
		AddHandler(Keyboard.LostKeyboardFocusEvent, new RoutedEventHandler(OnUIElementLostKeyboardFocusEvent), false);
	}

	/// <summary>
	/// Derived panes override these hooks to react to a control change. Returning true marks the
	/// routed event handled and stops the default sync into the PropertyBag.
	/// </summary>
	protected virtual bool OnSelectedItemChanged(object c)
	{
		return false;
	}

	protected virtual bool OnValueChanged(object c)
	{
		return false;
	}

	public void RaiseOnInputChanged(object c)
	{
		OnInputChanged(c);
	}

	/// <summary>
	/// A null argument passes through to the hook. A non-FrameworkElement, or a control with no
	/// sync path of its own, is ignored, so the post-operation hook only sees controls that are
	/// bound to the bag.
	/// </summary>
	public void RaiseOnInputChangedPostOperation(object c)
	{
		if (c != null) {
			if ((c as FrameworkElement) == null)
				return;
			if ((c as FrameworkElement).GetSyncPath() == null)
				return;
		}
		OnInputChangedPostOperation(c);
	}

	protected virtual void OnInputChanged(object c)
	{
	}

	protected virtual void OnInputChangedPostOperation(object c)
	{
	}

	protected virtual bool OnTextChanged(object c)
	{
		return false;
	}

	protected virtual bool OnChecked(object c)
	{
		return false;
	}

	protected virtual bool OnButtonClicked(object c)
	{
		return false;
	}

	/// <summary>
	/// The handlers are attached on the pane, so sender is the pane itself. OriginalSource is the
	/// control that actually raised the event, and it is preferred whenever it is set.
	/// </summary>
	object Sender(object sender, RoutedEventArgs e)
	{
		if (e.OriginalSource == null)
			return sender;
		return e.OriginalSource;
	}

	/// <summary>
	/// Selection changes in Selector controls (list boxes, combo boxes, tab controls and similar).
	/// The change is synced to the bag after the hooks have had their chance to claim it.
	/// </summary>
	void OnSelectionChangedEvent (object sender, RoutedEventArgs e)
	{
		object c;
		Pane owner;

		c = Sender(sender, e);
		// Panes nest and routed events bubble through each one, so every pane handles only the
		// controls whose nearest Pane ancestor is itself.
		owner = (c as FrameworkElement).FindVisualAncestorOrSelf<Pane>();
		if (owner != this)
			return;
		// During InitializeComponent, OpenFile or page loads, selection changes come from code and
		// are swallowed, so they are not written back to the bag.
		if (WithinLoading > 0) {
			e.Handled = true;
			return;
		}
		if (Command.InUpdate > 0) {
			e.Handled = true;
			return;
		}
		// WithinHandler blocks reentry: a hook that changes other controls raises new events, and
		// those events arrive with the counter above zero and skip the hooks.
		if (WithinHandler == 0) {
			try {
				WithinHandler++;
				RaiseOnInputChanged(c);
				if (OnSelectedItemChanged(c)) {
					e.Handled = true;
					return;
				}
			} finally {
				WithinHandler--;
			}
		}
		if (OnSelectedItemChanged(c)) {
			e.Handled = true;
			return;
		}
		// For an editable ComboBox with no matching item, the typed text is handled by
		// OnTextChangedEvent instead, so no sync happens here.
		var cb = c as ComboBox;
		if (cb != null)
			if (cb.IsEditable)
				if (cb.SelectedItem == null)
					return;
		
		// The sync runs before the post-operation hook, which then sees the bag already updated.
		// It runs only when this is not a nested event.
		if (WithinHandler == 0) {
			this.OnHandleSyncPath (sender, e);
			try {
				WithinHandler++;
				RaiseOnInputChangedPostOperation(c);
			} finally {
				WithinHandler--;
			}
		}
	}

	/// <summary>
	/// Routed-event form of the sync. It skips changes made while commands update their UI, and
	/// changes from an element that Custom marks as in load; OnTextChangedEvent sets that mark
	/// around its own sync.
	/// </summary>
	protected void OnHandleSyncPath (object sender, RoutedEventArgs e)
	{
		object c;

		c = Sender(sender, e);
		if (Command.InUpdate > 0) {
			return;
		}
		var el = c as FrameworkElement;
		if (el == null)
			return;
		if (Custom.GetInLoad(el) > 0) {
			return;
		}
		e.Handled = OnHandleSyncPath (el, null, null);		
          return;
	}

	/// <summary>
	/// The RunOperation overloads let derived panes push a value or a control's current value
	/// through the same path as user edits, including undo recording.
	/// </summary>
	protected bool RunOperation (string path, object value)
	{
		return OnHandleSyncPath (null, new SyncPath (path), value);
	}

	protected bool RunOperation (SyncPath path, object value)
	{
		return OnHandleSyncPath (null, path, value);
	}

	protected bool RunOperation (FrameworkElement box)
	{
		return OnHandleSyncPath (box, null, null);
	}

	/// <summary>
	/// Core sync from a control or path into the PropertyBag. It returns false when nothing was
	/// applied: no path could be found, the pane or bag is loading, the bag is already setting a
	/// value, or the value equals the bag's current one. Otherwise it returns true.
	/// </summary>
	protected bool OnHandleSyncPath (FrameworkElement box, SyncPath path, object val)
	{
		// A control without its own sync path falls back to the nearest logical parent that has
		// one. The value is then read from that parent (a composite editor, say), not from the
		// inner control.
		if ((path == null) && (box != null)) {
			path = box.GetSyncPath ();
			if (path == null) {
				foreach (var p in box.EnumerateLogicalParents().OfType<FrameworkElement>()) {
					path = p.GetSyncPath();
					if (path != null) {
						box = p;
						break;
					}
				}
				if (path == null)
					return false;
			}
		}

		// Bag InSet and InLoad mean the change came from the bag writing to the controls; writing
		// it back would loop.
		if (WithinLoading > 0) {
			return false;
		}
		if (PropertyBag != null) {
			if (PropertyBag.InSet > 0) {
				return false;
			}
		}
		if (PropertyBag != null) {
			if (PropertyBag.InLoad > 0) {
				return false;
			}
		}
		// An explicit value (from RunOperation or a matched combo item) wins over the control's
		// current value.
		if (val == null) {
			if (box != null) 
				val = box.GetControlValue();
		}

		// Without an OperationManager the value goes straight into the bag with no undo entry.
		if (this.OperationManager == null) {
			// not stand alone dialog, just set directly
			if (PropertyBag != null) {
				PropertyBag.SetProperty (path, val);
				ReloadOthers(box);
				return true;
			}
		}
		if (this.OperationManager != null) {
			if (PropertyBag != null) {
				object bagval;

				// Comparing string forms avoids undo entries for no-op events, such as a text box
				// re-raising TextChanged with the same text.
				bagval = PropertyBag.GetProperty (path, null);
				if (Value.EqualStringValue (val, bagval))
					return false;
				try {
					PropertyBag.DisableBindings++;
					// The bag's DisableBindings counter stays raised while it is written, and the
					// finally lowers it again even if the operation throws.
					if (box != null 
						&& CurrentOperationControl == box 
						&& this.OperationManager.FirstUndo != null
						&& this.OperationManager.FirstUndo.SourceControl == box
						&& this.OperationManager.FirstUndo.FirstPropertyChange != null
					) {
						// While focus stays on the same control and the newest undo entry came
						// from it, each new value overwrites that entry's NewBag instead of
						// starting another operation. A run of keystrokes therefore becomes one
						// undo step; OnUIElementLostKeyboardFocusEvent ends the run by clearing
						// CurrentOperationControl.
						this.OperationManager.FirstUndo.FirstPropertyChange.NewBag [path] = val;
						PropertyBag.SetProperty (path, val);
						var e1 = this as Editor;
						if (e1 != null)
							e1.ModifiedStatus++;
						ReloadOthers (box);
						OnPostOperation();
						return true;
					}
					// Recording the control starts a new run that later edits from it can merge
					// into.
					CurrentOperationControl = box;
					RunOperation (box, path, val);
				} finally {
					PropertyBag.DisableBindings--;
				}
			}
		}
		// Also reached when no PropertyBag is set, so true does not guarantee that anything was
		// stored.
		return true;
	}

	/// <summary>
	/// Text edits from TextBoxBase controls, including the inner text box of an editable ComboBox,
	/// which is remapped to the ComboBox before syncing.
	/// </summary>
	private void OnTextChangedEvent (object sender, RoutedEventArgs e)
	{
		object c;
		FrameworkElement el;
		object val = null;
		SyncPath path = null;

		c = Sender(sender, e);
		if (Command.InUpdate > 0) {
			e.Handled = true;
			return;
		}
		if (WithinLoading > 0) {
			e.Handled = true;
			return;
		}
		el = c as FrameworkElement;
		if (el == null)
			return;
		FrameworkElement outer = el;
		
		// When the typed text equals an item's display text, the item's Tag (ComboBoxItem) or
		// Value (UIValue) becomes the value. Setting outer to null makes OnHandleSyncPath use that
		// value and the combo's path. Example: items "Low" with Tag 1 and "High" with Tag 2;
		// typing "High" stores 2, while typing "Medium" stores the combo's own current value.
		var cb = el.TemplatedParent as ComboBox;
		if (cb != null) {
			if (cb.IsEditable) {
				var textbox = el as TextBox;
				el = cb;
				outer = el;
				foreach (var o in cb.Items) {
					var cbi = o as ComboBoxItem;
					var ddv = o as UIValue;
					if (cbi != null && Value.EqualStringValue(cbi.Content, textbox.Text)) {
						val = cbi.Tag;
						path = cb.GetSyncPath();
						outer = null;
						break;
					}
					else if (ddv != null && Value.EqualStringValue(ddv.Text, textbox.Text)) {
						val = ddv.Value;
						path = cb.GetSyncPath();
						outer = null;
						break;
					}
				}
				// A text change with UndoAction.Clear whose text already equals the combo's Text
				// is ignored, so it is not synced a second time.
				var tcea = e as TextChangedEventArgs ;
				if (cb.Text == textbox.Text && tcea.UndoAction == UndoAction.Clear) {
					return;
				}
			}
		}

		if (WithinHandler == 0) {
			try {
				WithinHandler++;
				RaiseOnInputChanged(el);
				if (OnTextChanged(el)) {
					e.Handled = true;
					return;
				}
			} finally {
				WithinHandler--;
			}
		}
		if (!EnableOperations) {
			return;
		}
		// Marking the element as in load while syncing makes the routed-event form of
		// OnHandleSyncPath skip any selection event that this sync raises from the same control.
		if (WithinHandler == 0) {
			try {
				Custom.BeginLoad (el);
				e.Handled = OnHandleSyncPath (outer, path, val);
			} finally {
				Custom.EndLoad (el);
			}
		}
	}

	/// <summary>
	/// Handles RangeBase value changes and SyncValueChangedEvent with the same guards as selection
	/// changes. The sync into the bag also needs EnableOperations.
	/// </summary>
	private void OnValueChangedEvent(object sender, RoutedEventArgs e)
	{
		object c;
		Pane owner;

		c = Sender(sender, e);
		owner = (c as FrameworkElement).FindVisualAncestorOrSelf<Pane>();
		if (owner != this)
			return;
		if (Command.InUpdate > 0) {
			e.Handled = true;
			return;
		}
		if (WithinLoading > 0) {
			e.Handled = true;
			return;
		}
		if (WithinHandler == 0) {
			try {
				WithinHandler++;
				RaiseOnInputChanged(c);
				if (OnValueChanged(c)) {
					e.Handled = true;
					return;
				}
			} finally {
				WithinHandler--;
			}
		}
		if (!EnableOperations) {
			return;
		}
		if (WithinHandler == 0) {
			OnHandleSyncPath (sender, e);
		}
	}

	/// <summary>
	/// Button clicks only reach the OnButtonClicked hook; nothing is synced. Clicks already handled
	/// elsewhere are skipped, and the hook's return value is not used.
	/// </summary>
	private void OnButtonClickedEvent(object sender, RoutedEventArgs e)
	{
		object c;

		c = Sender(sender, e);
		if (e.Handled)
			return;
		if (WithinHandler == 0) {
			try {
				WithinHandler++;
				OnButtonClicked(c);
			} finally {
				WithinHandler--;
			}
		}
	}
	/// <summary>
	/// Checked, Unchecked and Indeterminate all land here, so a three-state box syncs its current
	/// IsChecked in every state.
	/// </summary>
	void OnCheckedEvent(object sender, RoutedEventArgs e)
	{
		object c;
		Pane owner;

		c = Sender(sender, e);
		owner = (c as FrameworkElement).FindVisualAncestorOrSelf<Pane>();
		if (owner != this)
			return;
		if (Command.InUpdate > 0) {
			e.Handled = true;
			return;
		}
		if (WithinLoading > 0) {
			e.Handled = true;
			return;
		}
		if (WithinHandler == 0) {
			try {
				WithinHandler++;
				RaiseOnInputChanged(c);
				if (OnChecked(c)) {
					e.Handled = true;
					return;
				}
			} finally {
				WithinHandler--;
			}
		}
		if (!EnableOperations) {
			return;
		}
		if (WithinHandler == 0) {
			OnHandleSyncPath (sender, e);
		}
	}

	/// <summary>
	/// Losing keyboard focus anywhere in the pane ends the current undo merge run, so the next edit
	/// starts a new operation.
	/// </summary>
	private void OnUIElementLostKeyboardFocusEvent (object sender, RoutedEventArgs e)
	{
		CurrentOperationControl = null;
	}

	/// <summary>
	/// Starts a new undoable operation labelled "Change " plus the control's UI name, or the last
	/// path segment when no control is given. It adds a single PropertyChange, runs it with UI,
	/// then refreshes dependent controls.
	/// </summary>
	private void RunOperation(FrameworkElement box, SyncPath path, object value)
	{
		string name;

		name = path.Last();
		if (box != null) {
			name = box.GetUIName();
		}
		var op = this.OperationManager.BeginOperation ("Change " + name);
		if (OperationDoAction != null) {
			op.DoAction += this.OperationDoAction;
		}
		if (OperationUndoAction != null) {
			op.UndoAction += this.OperationUndoAction;
		}
		// The pane's own handlers call OnPostOperation on both do and undo, so derived panes can
		// refresh after redo and undo as well as after the first run.
		op.DoAction += op_DoAction;
		op.UndoAction += op_UndoAction;
		op.SourceControl = box;
		var c = new PropertyChange (PropertyBag, path, value);
		op.AddChange (c);
		op.TryRunWithUI ();
		ReloadOthers (box);
	}

	void op_UndoAction (object sender, EventArgs e)
	{
		OnPostOperation();
	}

	void op_DoAction (object sender, EventArgs e)
	{
		OnPostOperation();
	}

	protected virtual void OnPostOperation()
	{
	}

	/// <summary>
	/// Reloads every syncable element except the one that made the change, so that control keeps
	/// its caret position and in-progress text.
	/// </summary>
	protected void ReloadOthers(FrameworkElement el)
	{
		if (!EnableAutoUpdateDependentControls)
			return;
		foreach (var x in this.EnumerateSyncableElements()) {
			if (x != el) {
				x.LoadFromBag(PropertyBag);
			}
		}
	}

	/// <summary>
	/// Reloads only the controls bound to exactly this path. Example: ReloadSyncable("Page/Width")
	/// refreshes width fields whose SyncPath equals that path, and leaves the other controls
	/// untouched.
	/// </summary>
	protected void ReloadSyncable(string syncpath)
	{
		var s = new SyncPath (syncpath);
		foreach (var x in this.EnumerateSyncableElements()) {
			var p = x.GetSyncPath();
			if (p.Equals (s)) {
				x.LoadFromBag (PropertyBag);
			}
		}
	}

	//
	// Validation
	//

	public virtual bool AcceptInput()
	{
		return true;
	}

	/// <summary>
	/// Wraps the virtual AcceptInput: an exception is reported to the user and treated as refusal,
	/// so a faulty page cannot block closing with an unhandled error.
	/// </summary>
	public bool AcceptInputCore()
	{
		try {
			return AcceptInput();
		} catch (Exception e) {
			UM.FormatException ("Oops, something bad happened when accepting dialog input", e);
			UM.ReportException ();
			return false;
		}
	}

	/// <summary>
	/// An empty field passes when checkNonEmpty is false. Otherwise the text must parse as an int
	/// within [min, max]. Example: min 1, max 100; "0", "abc" and "101" warn and return false,
	/// while "42" passes.
	/// </summary>
	public bool ValidateInteger (FrameworkElement el, int min, int max, bool checkNonEmpty)
	{
		if (checkNonEmpty && !ValidateNonEmpty(el)) {
			return false;
		}
		string s;
		int v;

		s = el.GetControlString();
		v = 0;
		if (s. IsNull() && !checkNonEmpty)
			return true;
		if (!int.TryParse (s, out v) || v < min || v > max) {
			UM.Format ("{0} should be a number between {1} and {2}", el.GetUIName(). Quote(), min, max);
			UM.ReportWarning ();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Rejects names that contain characters from Url.BadFileChars or from the listed set, or that
	/// end with a period, with a warning naming the field.
	/// </summary>
	public bool ValidateFileName (FrameworkElement el, bool checkNonEmpty)
	{
		if (checkNonEmpty && !ValidateNonEmpty(el)) {
			return false;
		}
		var bad = Url.BadFileChars;
		var bad2 = "?\\/:*\"<>|%#";
		var s = el.GetControlString();
		if (s.IndexOfAny(bad) >= 0 || s.IndexOfAny(bad2.ToCharArray()) > 0) {
			UM.Format ("{0}: File names cannot contain any of these characters {1}", el.GetUIName(). Quote(), bad2.Quote());
			UM.ReportWarning ();
			return false;
		}
		if (s.EndsWith ("."))  {
			UM.Format ("{0}: File names cannot end with a period (.)", el.GetUIName(). Quote());
			UM.ReportWarning ();
			return false;
		}
		return true;
	}

	/// <summary>
	/// An existing folder passes at once. Otherwise the path must be local and not an existing
	/// file, and when create is set the folder is made, with a failure reported as a warning.
	/// </summary>
	public bool ValidateFolder (FrameworkElement el, bool checkNonEmpty, bool create)
	{
		if (checkNonEmpty && !ValidateNonEmpty(el)) {
			return false;
		}
		var s = el.GetControlString();

		var bad = Url.BadPathChars;
		var bad2 = "<>|%#?";
		if (s.IndexOfAny(bad) >= 0) {
			UM.Format ("{0}: A path cannot contain any of the characters {1}", el.GetUIName(). Quote(), bad2.Quote());
			UM.ReportWarning ();
			return false;
		}

		var url = new Url (s);
		if (url.DoesFolderExist()) 
			return true;

		if (!url.IsLocalFile) {
			UM.Format ("{0}: The folder {1} is not a local file system path", el.GetUIName(). Quote(), url.ToFileSystemPath(). Quote());
			UM.ReportWarning ();
			return false;
		}
		if (url.DoesFileExist()) {
			UM.Format ("{0}: The folder {1} exists and is a file", el.GetUIName(). Quote(), url.ToFileSystemPath(). Quote());
			UM.ReportWarning ();
			return false;
		}
		// The inner existence check repeats the one above, so the folder is created only when it
		// was still missing.
		if (create) {
			if (!url.DoesFolderExist()) {
				try {
					BELRIDOR.FoundationLibrary.FileSystem.Default.CreateFolder (url);
				} catch (Exception e) {
					UM.FormatShortException ("{0}: Failed to create the folder {1}", e, el.GetUIName(). Quote(), url.ToFileSystemPath(). Quote());
					UM.ReportWarning ();
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Accepts a missing file or an empty optional field, and rejects only a path that names an
	/// existing folder.
	/// </summary>
	public bool ValidateFilePath (FrameworkElement el, bool checkNonEmpty)
	{
		if (checkNonEmpty && !ValidateNonEmpty(el)) {
			return false;
		}
		string s;

		s = el.GetControlString();
		if (!checkNonEmpty && s. IsNull())
			return true;
		var u = new Url(s);
		if (u.DoesFolderExist()) {
			UM.Format ("{0}: {1} exists and but is a folder", el.GetUIName(). Quote(), u.ToFileSystemPath(). Quote());
			UM.ReportWarning ();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Here checkEmpty plays the role that checkNonEmpty plays in the other validators. The file
	/// must exist and must not be a folder.
	/// </summary>
	public bool ValidateFileExists (FrameworkElement el, bool checkEmpty)
	{
		if (checkEmpty && !ValidateNonEmpty(el)) {
			return false;
		}
		string s;

		s = el.GetControlString();
		if (s. IsNull() && !checkEmpty)
			return true;
		var u = new Url(s);
		if (u.DoesFolderExist()) {
			UM.Format ("{0}: {1} exists and but is a folder", el.GetUIName(). Quote(), u.ToFileSystemPath(). Quote());
			UM.ReportWarning ();
			return false;
		}
		if (!u.DoesFileExist()) {
			UM.Format ("{0}: {1} does not exists", el.GetUIName(). Quote(), u.ToFileSystemPath(). Quote());
			UM.ReportWarning ();
			return false;
		}
		return true;
	}

	public bool ValidateOverwriteFilePath (FrameworkElement el, bool checkNonEmpty)
	{
		if (checkNonEmpty && !ValidateNonEmpty(el)) {
			return false;
		}
		string s;

		s = el.GetControlString();
		if (!checkNonEmpty && s. IsNull())
			return true;
		var u = new Url(s);
		return ValidateOverwriteFilePath(el, u);
	}

	/// <summary>
	/// An existing folder fails. An existing file asks the user, and the answer decides the result.
	/// A path that does not exist yet passes.
	/// </summary>
	public bool ValidateOverwriteFilePath (FrameworkElement el, IUrl u)
	{
		if (u.DoesFolderExist()) {
			UM.Format ("{0}: {1} exists and but is a folder", el.GetUIName(). Quote(), u.ToFileSystemPath(). Quote());
			UM.ReportWarning ();
			return false;
		}
		if (u.DoesFileExist()) {
			UM.Format ("{0}: The file {1} exists, do you want to overwrite it?", el.GetUIName(). Quote(), u.ToFileSystemPath(). Quote());
			if (UM.ConfirmYesNo ())
				return true;
			return false;
		}
		return true;
	}

	public virtual bool ValidateInput()
	{
		return true;
	}

	/// <summary>
	/// Wraps ValidateInput: exceptions are reported through the messenger and count as failed
	/// validation.
	/// </summary>
	public bool ValidateInputCore()
	{
		try {
			return ValidateInput();
		} catch (Exception e) {
			UM.ReportOpenableException ("Validating dialog input", e);
			return false;
		}
	}

	/// <summary>
	/// The key is normalized with LicenseKey.Trim and written back into the control, so the user
	/// sees the form that was checked. Only Invalid and Expired statuses fail; every other status
	/// passes.
	/// </summary>
	public bool ValidateLicenseKey (FrameworkElement el, LicenseKeyFile file)
	{
		if (!ValidateNonEmpty(el)) {
			return false;
		}
		string s;

		s = el.GetControlString();
		s = LicenseKey.Trim(s);
		el.SetControlValue(s);
		var key = new LicenseKey (s);
		var state = file.VerifyKeyAndDate (key);
		if (state == LicenseKeyStatus.Invalid) {
			UM.Format ("The entered key is invalid ({0})", s);
			UM.ReportWarning ();
			return false;
		}
		if (state == LicenseKeyStatus.Expired) {
			UM.Format ("The entered key has expired ({0})", s);
			UM.ReportWarning ();
			return false;
		}
		return true;
	}


	/// <summary>
	/// Requires that nothing exists at the path yet, then creates the folder. This differs from
	/// ValidateFolder, where an existing folder passes.
	/// </summary>
	public bool ValidateNewFolder(FrameworkElement el, IUrl u)
	{
		if (u.DoesExist()) {
			UM.Format ("{0}: The folder or file exists {1}, please try another name", el.GetUIName().Quote(), u.ToFileSystemPath().Quote());
			UM.ReportWarning ();
			return false;
		}
		if (!u.DoesFolderExist()) {
			try {
				FileSystem.Default.CreateFolder (u);
			} catch (Exception e) {
				UM.FormatShortException ("{0}: Failed to create the folder {1}", e, el.GetUIName(). Quote(), u.ToFileSystemPath(). Quote());
				UM.ReportWarning ();
				return false;
			}			
		}
		return true;
	}

	/// <summary>
	/// Trims the control's input in place first, so a value of only spaces counts as empty. For
	/// selectors, a second message asking for a selection is formatted before the warning is shown.
	/// </summary>
	public bool ValidateNonEmpty (FrameworkElement el)
	{
		el.TrimInput();
		string s;

		s = el.GetControlString();
		if (!s. IsNull())
			return true;
		UM.Format ("{0} cannot be empty", el.GetUIName(). Quote());
		if ((el is System.Windows.Controls.Primitives.Selector) || (el is ISelector)) {
			UM.Format ("{0}: please make a selection", el.GetUIName(). Quote());
		}
		UM.ReportWarning ();
		return false;
	}

	/// <summary>
	/// Both controls are trimmed before comparing, and the caller's message is shown when the texts
	/// differ, for example two password fields.
	/// </summary>
	public bool ValidateEqual (FrameworkElement el, FrameworkElement el2, string pretty)
	{
		el.TrimInput();
		el2.TrimInput();
		string s;
		string s2;

		s = el.GetControlString();
		s2 = el2.GetControlString();
		if (s == s2)
			return true;
		UM.Format (pretty);
		UM.ReportWarning ();
		return false;
	}

	/// <summary>
	/// Length is checked after trimming. Example: min 3, max 10; "ab" reports "at least 3
	/// characters", a 12-character text reports "cannot be longer than 10", and "abcd" passes.
	/// </summary>
	public bool ValidateTextLength (FrameworkElement el, int min, int max)
	{
		el.TrimInput();
		string s;

		s = el.GetControlString();
		if (s.Length >= min && s.Length <= max)
			return true;
		if (s.Length < min) {
			UM.Format ("{0} has to be at least {1} characters long.", el.GetUIName().Quote(), min);
		} else if (s.Length > max) {
			UM.Format ("{0} cannot be longer than {1} characters.", el.GetUIName().Quote(), max);
		}
		UM.ReportWarning ();
		return false;
	}

	/// <summary>
	/// An ItemsControl or IItemsControl needs at least one item. Any other element type passes
	/// without a check.
	/// </summary>
	public bool ValidateNonEmptyList (UIElement el)
	{
		var ic = el as ItemsControl;
		var ic2 = el as IItemsControl;
		if (ic != null) {
			if (ic.Items.Count > 0)
				return true;
		} else if (ic2 != null) {
			if (ic2.ItemCollection. Cast <object>(). Count() > 0)
				return true;
		} else {
			return true;
		}
		UM.Format ("{0} cannot be empty", Custom.GetUIName(el).Quote());
		UM.ReportWarning ();
		return false;
	}

	//
	// Background Thread
	//

	public BackgroundWorker BackgroundWorker { get; set; }
	public Thread BackgroundThread { get; set; }
	public WebClient WebClient { get; set; }
	public Exception BackgroundException { get; set; }
	public ExecContext BackgroundContext { get; set; }
	/// <summary>
	/// True only while Abort is being called on the previous thread. The background code can read
	/// it to tell an abort apart from other failures.
	/// </summary>
	public bool Aborting { get; private set; }

	public ProgressBar ProgressBar { get; set; }

	public void StartBackgroundThread (Action action)
	{
		StartBackgroundThread (new ExecContext (ExecContext), action, null);
	}

	public void StartBackgroundThread (Action action, Action endaction)
	{
		StartBackgroundThread (new ExecContext (ExecContext), action, endaction);
	}

	public void StartBackgroundThread (ExecContext exe, Action action)
	{
		StartBackgroundThread (exe, action, null);
	}

	/// <summary>
	/// Cancels any running download and aborts the current background thread, then clears
	/// BackgroundThread so commands see no work in progress.
	/// </summary>
	public void AbortBackgroundThread ()
	{
		if (this.WebClient != null) {
			WebClient.CancelAsync();
			this.WebClient = null;
		}
		if (BackgroundThread != null) {
			Aborting = true;
			BackgroundThread.Abort ();
		}
		Aborting = false;
		BackgroundThread = null;
	}

	/// <summary>
	/// Only one background job runs per pane: any previous download and thread are stopped first.
	/// The context's LastException collects the action's exception, and the optional endaction runs
	/// on the UI thread afterwards.
	/// </summary>
	public void StartBackgroundThread (ExecContext exe, Action action, Action endaction) 
	{ 
		if (this.WebClient != null) {
			WebClient.CancelAsync();
			WebClient = null;
		}
		if (BackgroundThread != null) {
			Aborting = true;
			BackgroundThread.Abort ();
		}
		Aborting = false;
		BackgroundContext = exe;
		// The thread is captured inside the lambda so the completion step can tell whether this
		// job is still the current one.
		BackgroundThread = new Thread (() => {
		    var th = Thread.CurrentThread;
			this.BackgroundContext.LastException = null;
			try {
				action();
			} catch (Exception e) {
				this.BackgroundContext.LastException = e;
			}
			// Exceptions are caught into LastException rather than escaping the thread, and the
			// completion is posted back to the dispatcher, so OnBackgroundThreadFinished and
			// endaction run on the UI thread.
			Dispatcher.BeginInvoke (new Action (() => {
			    this.OnBackgroundThreadFinished(th);
				if (endaction != null)
					endaction ();
			}));
		});
		this.BackgroundContext.BackgroundThread = BackgroundThread;
		// An STA thread can create WPF objects and use COM components that need a single-threaded
		// apartment. IsBackground keeps the thread from holding the process open at exit.
		BackgroundThread.SetApartmentState (ApartmentState.STA);
		BackgroundThread.IsBackground = true;
		BackgroundThread.Start ();
		// Commands whose state depends on BackgroundThread are re-evaluated now that a job is
		// running.
		Command.ForceUpdate ();
	}

	/// <summary>
	/// Only the job that is still current runs the hook and clears BackgroundThread. A job replaced
	/// by a newer StartBackgroundThread call skips this, although its endaction still runs.
	/// </summary>
	void OnBackgroundThreadFinished(Thread th)
	{
	    if (th == BackgroundThread) {
	        OnBackgroundThreadFinished();
			BackgroundThread = null;
			Command.ForceUpdate();
		}
	}

	protected virtual void OnBackgroundThreadFinished ()
	{
	}

	/// <summary>
	/// The derived hook can veto the window's closing first. Only when the closing goes ahead is
	/// the download cancelled and the background thread aborted.
	/// </summary>
	internal void OnWindowCancelled(CancelEventArgs e)
	{
		OnWindowCancelled1(e);
		if (e.Cancel)
			return;
		if (WebClient != null) {
			WebClient.CancelAsync();
			WebClient = null;
		}
		if (BackgroundThread != null) {
			Aborting = true;
			BackgroundThread.Abort();
		}
	}

	protected virtual void OnWindowCancelled1(CancelEventArgs e)
	{
	}

	//
	// DownloadFile
	//

	void client_DownloadProgressChanged (object sender, DownloadProgressChangedEventArgs e)
	{
		// With a ProgressBar assigned, the percentage is marshalled to the dispatcher. Otherwise
		// progress goes to an ExecContext built from CachedWindow, on a 0–100 scale.
		if (ProgressBar != null) {
			Dispatcher.BeginInvoke (new Action (() => {
                ProgressBar.IsIndeterminate = false;
                ProgressBar.Value = (double) (e.ProgressPercentage);
                ProgressBar.Maximum = 100;
			}));
		} else {
			var exe = new ExecContext (CachedWindow);
			exe.SetProgress (e.ProgressPercentage, 100);
		}
	}

	/// <summary>
	/// The download bypasses caches, reports progress through client_DownloadProgressChanged and
	/// runs asynchronously. WebClient is stored so that abort and cancel paths can stop it.
	/// </summary>
	public void StartDownloadFileAsync (IUrl srcfile, IUrl outfile)
	{
		this.WebClient = new WebClient();
		WebClient.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
		WebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
		// A cancelled or failed download leaves a partial output file, which is deleted here.
		WebClient.DownloadFileCompleted += (sender, e) => {
			if (e.Cancelled || e.Error != null)
				FileSystem.Default.TryDeleteFile (outfile);
		};
		WebClient.DownloadFileAsync (srcfile.ToSystemUri(), outfile.ToFileSystemPath());
	}

	/// <summary>
	/// Blocks the calling thread, polling every 100 ms, until the download ends or WebClient is
	/// cleared; the abort, restart and window-cancel paths all set it to null.
	/// </summary>
	public void DownloadFile (IUrl srcfile, IUrl outfile)
	{
		StartDownloadFileAsync (srcfile, outfile);
		while (WebClient != null && WebClient.IsBusy) {
			Thread.Sleep (100);
		}
	}

	/// <summary>
	/// Runs once per pane from the Loaded event. It gives the pane and each logical descendant with
	/// a ToolTipId a CustomToolTip. _mToolTipsLoaded is set before the EnableToolTips check, so
	/// turning tooltips on later does not trigger a second load.
	/// </summary>
	protected void LoadToolTips ()
	{
		if (_mToolTipsLoaded)
			return;
		_mToolTipsLoaded = true;
		if (!EnableToolTips)
			return;
		var tt = ToolTipService.GetToolTip(this);
		if (tt == null) {
			var tt_id = Custom.GetToolTipId(this);
			if (!tt_id. IsNull()) {
				var csttip = new CustomToolTip (tt_id);
				ToolTipService.SetToolTip (this, csttip);
			}
		}
		foreach (var x in this.EnumerateLogicalDecendents<FrameworkElement>()) {
			LoadToolTip (x);
		}
	}

	public void LoadToolTip (FrameworkElement x, string id)
	{
		Custom.SetToolTipId (x, id);
		LoadToolTip (x);
	}

	/// <summary>
	/// Leaves explicitly set tooltips untouched. Removing the handler before adding it keeps a
	/// single subscription when this is called again for the same element.
	/// </summary>
	public void LoadToolTip (FrameworkElement x)
	{
		var tt = ToolTipService.GetToolTip(x);
		if (tt != null)
			return;
		var tt_id = Custom.GetToolTipId(x);
		if (!tt_id. IsNull()) {
			var csttip = new CustomToolTip (tt_id);
			ToolTipService.SetToolTip (x, csttip);
			x.ToolTipOpening -= x_ToolTipOpening;
			x.ToolTipOpening += x_ToolTipOpening;			
		}
	}

	/// <summary>
	/// The tooltip is suppressed when disabled for this pane or globally, or when the manager
	/// cannot load its content. Otherwise it stays visible for up to 30000 ms.
	/// </summary>
	private void x_ToolTipOpening (object sender, ToolTipEventArgs e)
	{
		if (!EnableToolTips) {
			e.Handled = true;
			return;
		}
		if (!ToolTipManager.EnableToolTips) {
			e.Handled = true;
			return;
		}
		var cttip = ToolTipService.GetToolTip (e.OriginalSource as DependencyObject) as CustomToolTip;
		ToolTipService.SetShowDuration (e.OriginalSource as DependencyObject, 30000);
		if (!ToolTipManager.Default.LoadCustomToolTip (cttip)) {
			e.Handled = true;
		}
	}

	//
	// Window Handlers
	//

	protected bool OnWindowCloseAllCommand(CommandContext cc)
	{
		// Only the window's root pane answers, and only while an MDI container exists. Unsaved
		// subpanes are listed in a Yes/No/Cancel dialog before any pane is closed.
		if (!IsRootPane) {
			return false;
		}
		if (cc.InUpdate) {
			cc.IsEnabled = PaneDock.MdiContainer != null;
			return true;
		}
		// Collecting the unsaved subpanes first lets a single dialog cover all of them.
		var modified = new List<Pane>();
		foreach (var x in PaneDock.MdiContainer.Subpanes) {
			if (x.HasChangesToSave()) {
				modified.Add (x);
			}
		}
		if (modified.Count > 0) {
			var page = new CloseWindowsDialogPage();
			// The dialog's OK button is relabelled as No and Apply is shown as Yes, with the
			// results carried in the buttons' Tag values. Cancel aborts everything, Yes saves each
			// pane and stops at the first failed save, and No closes without saving.
			var dialog = new Dialog (new DialogPageBase[] { page });
			dialog.InitializeComponent();
			dialog.OkButton.Content = SharedStrings.DialogNo;
			dialog.OkButton.Tag = ExtendedDialogResult.No;
			dialog.ApplyButton.Tag = ExtendedDialogResult.Yes;
			dialog.ApplyButton.Content = SharedStrings.DialogYes;
			dialog.ApplyButton.Visibility = Visibility.Visible;
			page.LoadList (modified);
			dialog.Run (CustomWindow);
			if (dialog.ExtendedDialogResult == ExtendedDialogResult.Cancel) {
				cc.IsAborted = true;
				return true;
			}
			if (dialog.ExtendedDialogResult == ExtendedDialogResult.Yes) {
				foreach (var x in modified) {
					var saved = new FileSaveCommand().ExecuteOn (x);
					if (!saved) {
						cc.IsAborted = true;
						return true;
					}
				}
			}
		}
		// ToArray takes a snapshot because BeginClose removes panes from the container while the
		// loop runs. Panes that opted out with EnablePartOfCloseAll stay open.
		foreach (var x in PaneDock.MdiContainer.Subpanes.ToArray()) {
			if (x.EnablePartOfCloseAll) {
				x.BeginClose();
			}
		}
		return true;
	}

	/// <summary>
	/// Root pane only; the command is enabled when the MDI container has at least one subpane.
	/// </summary>
	protected bool OnWindowManageWindowsCommand(CommandContext cc)
	{
		if (!IsRootPane) {
			return false;
		}
		if (cc.InUpdate) {
			cc.IsEnabled = PaneDock.MdiContainer != null && PaneDock.MdiContainer.Subpanes.Count() > 0;
			return true;
		}
		var gd = new GenericDialog<ManageWindowsDialogPage>();
		gd.InitializeComponent();
		gd.Page.LoadList (PaneDock.MdiContainer.Subpanes);
		gd.Run (CustomWindow);
		return true;
	}

	//
	// Params
	//

	protected CustomWindow CachedWindow { get; set; }

	//
	// Desired details
	//

	public virtual string Title {
		get;
		set;
	}
	public bool TitleHideExtension { get; set;
	}
	public virtual string HeaderTitle { get; set; }
	public virtual string DefaultTitle { get; set; }
	public DateTime CurrentUrlWriteTimeOnOpened { get; set; }
	public Size? StartupSize { get; set; }
	//
	// Display
	//

	public PaneHeader Header { get; private  set; }
	public CustomMenu Menu { get; private set; }
	public virtual UIElement CollapsibleControl { get; set; }
	public virtual UIElement PrimaryFocusControl { get; set; }
	public CustomToolBar ToolBar { get; private set; }
	public CustomToolBarTray ToolBarTray { get; private set; }
	public ToolBarStretchTray ToolBarStretchTray { get; private set; }

	public CustomToolBar ToolBarBottom { get; private set; }
	public CustomToolBarTray ToolBarBottomTray { get; private set; }
	public ToolBarStretchTray ToolBarBottomStretchTray { get; private set; }

	public PaneContainerStyle? MdiContainerStyle { get; set; }

	public PaneNote Note { get; set; }
	public string NoteText { get { return Note.TextBlock.Text; } set { Note.TextBlock.Text = value; } }
	public virtual bool ShowNote { get { return (Note.Visibility == Visibility.Visible); } set {
		if (value == ShowNote)
			return;
		if (value) {
			Note.Visibility = Visibility.Visible;
		} else {
			Note.Visibility = Visibility.Collapsed;
		}
	} }

	public Visibility HeaderVisibility { get { return (Visibility) GetValue (HeaderVisibilityProperty); } set { SetValue(HeaderVisibilityProperty, value); } }

	public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof (Pane), new FrameworkPropertyMetadata (Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsRender, HeaderVisibilityChangedCallBack, HeaderVisibilityReadCallBack));
	private static void HeaderVisibilityChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
	{
	}
	private static object HeaderVisibilityReadCallBack(DependencyObject d, object value)
	{
		return value;
	}

	/// <summary>
	/// The command is claimed only when a derived pane exposes a selection. Executing it switches
	/// OperateOn from Document to Text before opening the properties pane.
	/// </summary>
	protected bool OnEditPropertiesCommand(CommandContext cc)
	{
		if (SelectionForProperties == null)
			return false;
		if (cc.InUpdate) {
			cc.IsEnabled = true;
			return true;
		}
		if (CustomApplication.OperateOn == OperateOn.Document) {
			CustomApplication.OperateOn = OperateOn.Text;
		}
		new PaneOpenPropertiesPaneCommand(). ExecuteOn(this);
		return true;
	}

	protected bool OnViewCollapseAllCommand(CommandContext cc)
	{
		if (CollapsibleControl == null)
			return false;
		if (cc.InUpdate) {
			cc.IsEnabled = true;
			return true;
		}
		CollapsibleControl.ToggleExpand (false, Depth.Deep);
		return true;
	}

	/// <summary>
	/// On first use the checkboxes are gathered and cached on the command. The search root is the
	/// nearest ancestor marked with the CheckAllRoot extended property, or else the whole pane.
	/// </summary>
	protected bool OnViewCheckAllCommand(CommandContext cc)
	{
		if (cc.Command.Controls == null) {
			var owner = cc.Command.Control.EnumerateParentsAndSelf().OfType<FrameworkElement>().FirstOrDefault (p => p.GetExtendedPropertyBool ("CheckAllRoot"));
			if (owner == null)
				owner = this;
			cc.Command.Controls = owner.EnumerateVisualDecendents<CheckBox>().ToArray();
		}
		if (cc.InUpdate) {
			cc.IsEnabled = cc.Command.Controls != null;
			// Shown as checked when every enabled checkbox is checked. With no enabled boxes, All
			// returns true.
			cc.IsChecked = cc.Command.Controls.OfType<CheckBox>().Where (p1 => p1.IsEnabled). All (p => p.IsChecked. IsTrue());
			return true;
		}
		// Each enabled box is set to the opposite of cc.IsChecked. Example: two of three boxes
		// checked means IsChecked is false, so all three become checked; when all three are
		// checked, all become unchecked.
		cc.Command.Controls.OfType<CheckBox>().Where (p1 => p1.IsEnabled).ToList().ForEach (p => p.IsChecked = !cc.IsChecked);
		return true;
	}

	protected bool OnViewExpandAllCommand(CommandContext cc)
	{
		if (CollapsibleControl == null)
			return false;
		if (cc.InUpdate) {
			cc.IsEnabled = true;
			return true;
		}
		CollapsibleControl.ToggleExpand (true, Depth.Deep);
		return true;
	}

	protected bool OnViewExpandRootCommand(CommandContext cc)
	{
		if (CollapsibleControl == null)
			return false;
		if (cc.InUpdate) {
			cc.IsEnabled = true;
			return true;
		}
		CollapsibleControl.ToggleExpand (true, Depth.Shallow);
		return true;
	}

	/// <summary>
	/// The clear hook runs before RefreshPane, so an explicit refresh can drop cached data that a
	/// plain refresh would keep.
	/// </summary>
	protected bool OnViewRefreshCommand(CommandContext cc)
	{
		if (cc.InUpdate) {
			cc.IsEnabled = true;
			return true;
		}
		ClearOnExplicitRefreshPane();
		this.RefreshPane();
		return true;
	}

	protected virtual void ClearOnExplicitRefreshPane()
	{
	}

	protected virtual void RefreshPane()
	{
	}

	public List<ResponderController> Responders { get; set; }
	public List<IDisposable> ThingsToDispose { get; set; }
	//
	// Flags
	//

	public bool IsReadOnly {
		get {
			return (bool) GetValue (IsReadOnlyProperty);
		}
		set {
			SetValue(IsReadOnlyProperty, value);
		}
	}

	public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof (Pane), new FrameworkPropertyMetadata (false, FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsRender, IsReadOnlyChangedCallBack, IsReadOnlyReadCallBack));
	private static void IsReadOnlyChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
	{
	}
	private static object IsReadOnlyReadCallBack(DependencyObject d, object value)
	{
		return value;
	}

	public bool IsFocusedPane {
		get {
			return (bool) GetValue (IsFocusedPaneProperty);
		}
		set {
			SetValue(IsFocusedPaneProperty, value);
		}
	}

	public static readonly DependencyProperty IsFocusedPaneProperty = DependencyProperty.Register("IsFocusedPane", typeof(bool), typeof (Pane), new FrameworkPropertyMetadata (false, FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsRender, IsFocusedPaneChangedCallBack, IsFocusedPaneReadCallBack));
	private static void IsFocusedPaneChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
	{
	}
	private static object IsFocusedPaneReadCallBack(DependencyObject d, object value)
	{
		return value;
	}

	/// <summary>
	/// Stored as a dependency property. When it is null, OnHandleSyncPath writes edits to the bag
	/// with no undo.
	/// </summary>
	public OperationManager OperationManager {
		get {
			return (OperationManager) GetValue (OperationManagerProperty);
		}
		set {
			SetValue (OperationManagerProperty, value);
		}
	}

	public static readonly DependencyProperty OperationManagerProperty = DependencyProperty.Register("OperationManager", typeof(OperationManager), typeof (Pane));

	protected bool HasInitializedComponent { get; set; }

	/// <summary>
	/// Resolved on every read from the hosting window, so it is null-dependent on the pane being in
	/// a window.
	/// </summary>
	public ExecContext ExecContext {
		get {
			return Custom.GetExecContext (Window.GetWindow (this));
		}
	}

	public bool IsClosed { get; internal set; }

	public bool HasBeenVisual { get; private set; }

	//
	// Actions
	//
	public event EventHandler PaneFirstTimeActivated;

	/// <summary>
	/// Focus moves to the primary control only when EnableAutoFocus is set (the default).
	/// </summary>
	public void BringToFrontAndFocus()
	{
		BringToFront();
		if (EnableAutoFocus) {
			SelectPrimary();
		}
	}

	public void BringToFront()
	{
		if (PaneContainer != null) {
			PaneContainer.BringToFront (PaneContainer);
		}
	}

	/// <summary>
	/// WithinClosing stays raised for the whole teardown. Settings are saved and PanelClosed is
	/// raised while the pane is still intact, then it is detached and any static references to it
	/// are cleared.
	/// </summary>
	public void Close()
	{
		try {
			WithinClosing++;
			SaveSettings();
			RaisePanelClosedEvent();
			Close1();
			// Static trackers such as LastFocusedPane and the find targets would otherwise keep
			// pointing at a closed pane or one of its children.
			if (PaneDock.LastFocusedPane == this) {
				PaneDock.LastFocusedPane = null;
			}
			if (PaneDock.LastFocusedLeafPane != null) {
				if (PaneDock.LastFocusedLeafPane == this || this.IsAncestorOf (PaneDock.LastFocusedLeafPane)) {
					PaneDock.LastFocusedLeafPane = null;
				}
			}
			if (FindTextPane.CurrentTarget != null) {
				if (FindTextPane.CurrentTarget == this || this.IsAncestorOf ((DependencyObject) FindTextPane.CurrentTarget)) {
					FindTextPane.CurrentTarget = null;
				}
			}
			if (FindTextPane.CurrentFindInFilesTarget != null) {
				if (FindTextPane.CurrentFindInFilesTarget == this)
					FindTextPane.CurrentFindInFilesTarget = null;
			}
			OnPaneClosed();
			// Cached panes keep their children, commands and disposables so they can be shown
			// again; all other panes are emptied, marked IsClosed and have their ThingsToDispose
			// disposed.
			if (!IsCachedPane) {
				this.UnregisterCommands();
				this.ContextMenu = null;
				Children.Clear();
				IsClosed = true;
				ThingsToDispose.ForEach (p => p.Dispose ());
				ThingsToDispose.Clear ();
			}
		} finally {
			WithinClosing--;
		}
	}

	/// <summary>
	/// Default detach: remove the pane's container from its dock, then detach the pane from its
	/// logical parent. Overrides that replace this must still detach the pane.
	/// </summary>
	protected virtual void Close1()
	{
		if (PaneContainer != null) {
			PaneContainer.PaneDock.DetachContainer(PaneContainer);
		}
		this.RemoveFromLogicalParent();
	}

	public string ComputeTitle()
	{
		return ComputeTitle1();
	}

	public string ComputeHeaderCaption()
	{
		return ComputeHeaderCaption1();
	}

	protected virtual string ComputeHeaderCaption1()
	{
		string result;
		result = HeaderCaption;
		return result;
	}

	protected virtual string ComputeTitle1()
	{
		string result;
		result = Title;
		return result;
	}

	public bool HasChangesToSave()
	{
		return HasChangesToSave1();
	}

	protected virtual bool HasChangesToSave1()
	{
		return false;
	}

	protected virtual void OnPaneClosed()
	{
	}

	/// <summary>
	/// Refreshes the container's display, such as the caption and icon, and re-evaluates command
	/// states on both toolbars without rebuilding them.
	/// </summary>
	protected void UpdateUI()
	{
		if (PaneContainer != null) {
			PaneContainer.UpdateUI (PaneContainer);
		}
		if (ToolBar != null) {
			Command.Update (ToolBar, true);
		}
		if (ToolBarBottom != null) {
			Command.Update (ToolBarBottom, true);
		}
	}

	/// <summary>
	/// Unlike UpdateUI, this rebuilds the toolbar items from scratch through the Initialize hooks,
	/// then updates their command states.
	/// </summary>
	protected virtual void UpdateToolbars()
	{
		if (ToolBar != null) {
			ToolBar.Items.Clear();
			InitializeToolBar(ToolBar);
			Command.Update (ToolBar, false);
		}
		if (ToolBarBottom != null) {
			ToolBarBottom.Items.Clear();
			InitializeToolBarBottom(ToolBarBottom);
			Command.Update (ToolBarBottom, false);
		}
	}

	//
	// Layout Handlers
	//

	protected bool OnPaneLayoutReloadCommand(CommandContext cc)
	{
		// The layout commands act only on the window's root pane, whose PaneDock holds the whole
		// docking layout. Each asks for confirmation and marks the command aborted when the user
		// declines.
		if (!IsRootPane) {
			return false;
		}
		if (cc.InUpdate) {
			cc.IsEnabled = true;
			return true;
		}
		UM.Format ("Confirm reload the current window layout");
		var yn = UM.ConfirmYesNo();
		if (!yn) {
			cc.IsAborted = true;
			return true;
		}
		LoadPaneDock();
		return true;
	}

	protected bool OnPaneLayoutResetCommand(CommandContext cc)
	{
		if (!IsRootPane) {
			return false;
		}

		if (cc.InUpdate) {
			cc.IsEnabled = true;
			return true;
		}

		UM.Format ("Confirm resetting the window layout to factory settings");
		var yn = UM.ConfirmYesNo();
		if (!yn) {
			cc.IsAborted = true;
			return true;
		}
		// A reset builds a fresh dock with the default layout hooks, moves the open editor panes
		// over, and closes the other panes.
		var tdock = new PaneDock ();
		tdock.OwnerPane = this;
		InitializePaneDock (tdock);
		TransferEditorPanes (tdock);
		PaneDock = tdock;
		return true;
	}

	protected bool OnPaneLayoutSaveCommand(CommandContext cc)
	{
		if (!IsRootPane) {
			return false;
		}

		if (cc.InUpdate) {
			cc.IsEnabled = true;
			return true;
		}
		SavePaneLayout();
		return true;
	}

	public IUrl PaneLayoutPath {
		get {
			// The layout file lives in isolated storage under RegistryRoot. Example: a root of
			// "Main" gives isolated:Main/Layouts/Default.winlay.
			var path = "isolated:{0}/Layouts/Default.winlay".Fmt (RegistryRoot);
			return new Url (path);
		}
	}

	protected void InitializePaneDock(PaneDock pane)
	{
		if (MdiContainerStyle.HasValue) {
			pane.CenterDock.BottomDock.Root.ContainerStyle = MdiContainerStyle.Value;
		}
		InitializePaneDock1(pane);
	}

	protected virtual void InitializePaneDock1(PaneDock pane)
	{
	}

	/// <summary>
	/// Selecting the primary control is disabled while the layout loads. With no saved layout, the
	/// existing dock is initialized with the defaults.
	/// </summary>
	public void InitializePaneLayout()
	{
		try {
			DisableSelectPrimary++;
			var doc = FileSystem.Default.TryReadDocument (PaneLayoutPath);
			if (doc == null) {
				InitializePaneDock (PaneDock);
				return;
			}
			LoadPaneLayout (doc);
		} finally {
			DisableSelectPrimary--;
		}
	}

	protected void LoadPaneDock()
	{
		var doc = FileSystem.Default.TryReadDocument (PaneLayoutPath);
		if (doc == null)
			return;
		LoadPaneLayout (doc);
	}

	/// <summary>
	/// Builds a replacement dock from the saved XML while it is marked as in load, moves the open
	/// editors into it, and fills each named container with an existing or new pane. The dock is
	/// then swapped in, panes are notified, and refresh checks run after the load mark is cleared.
	/// </summary>
	protected void LoadPaneLayout(XDocument doc)
	{
		var tdock = new PaneDock ();
		Custom.BeginLoad (tdock);
		tdock.OwnerPane = this;
		tdock.FromElement (doc.Root);
		if (MdiContainerStyle.HasValue) {
			tdock.CenterDock.BottomDock.Root.ContainerStyle = MdiContainerStyle.Value;
		}
		// Subpanes still lists the old dock's panes at this point, so TransferPane can reuse open
		// panes by name before the old dock is replaced.
		TransferEditorPanes (tdock);
		foreach (var x in tdock.AllPaneContainers) {
			var pc = x as PaneContainer;
			if (pc.PaneName != null) {
				TransferPane (pc);
			}
		}
		// Containers and the four side docks are reconfigured only after every pane is in place.
		foreach (var x in tdock.AllPaneContainers) {
			var pc = x as PaneContainer;
			pc.Reconfigure();
		}
		tdock.LeftDock.Reconfigure();
		tdock.RightDock.Reconfigure();
		tdock.TopDock.Reconfigure();
		tdock.BottomDock.Reconfigure();
		PaneDock = tdock;
		// OpenFile checks the dock's in-load mark, so files opened from these notifications skip
		// their open-time actions until EndLoad.
		foreach (var x in Subpanes) {
			x.OnPaneLoadedAndDocked();
		}
		Custom.EndLoad (tdock);
		foreach (var x in Subpanes) {
			x.CheckRefreshStatus();
		}
	}

	public void SavePaneLayout()
	{
		var doc = PaneDock.ToDocument();
		FileSystem.Default.WriteUrl (doc, PaneLayoutPath);
	}

	/// <summary>
	/// Editors move to the target container at their last dock position. Other panes are closed.
	/// ToArray takes a snapshot because both branches change the source collection.
	/// </summary>
	protected void TransferEditorPanes(IPaneContainer frompc, IPaneContainer topc)
	{
		foreach (var x in frompc.AllPaneContainers.ToArray()) {
			if (x.Pane != null) {
				if (x.Pane is Editor) {
					topc.AddPane (x, x.LastDock);
				} else {
					x.Pane.Close();
				}
			}
		}
	}

	protected void TransferEditorPanes(PaneDock newdock)
	{
		var frompc = PaneDock.MdiContainer;
		var topc = newdock.MdiContainer;
		if (frompc != null && topc != null) {
			TransferEditorPanes (frompc, topc);
		}
	}

	/// <summary>
	/// A pane with the container's PaneName that is already open is reused. Otherwise a new pane is
	/// loaded and given a command created by type name, when the container records one.
	/// </summary>
	protected void TransferPane(IPaneContainer topc)
	{
		var pc = topc as PaneContainer;
		foreach (var x in Subpanes) {
			if (x.Name != null && x.Name == pc.PaneName) {
				topc.Pane = x;
				return;
			}
		}
		var pane = LoadPane (pc.PaneName);
		if (pc.PaneCommandName != null) {
			pane.Command = AssemblyHelpers.CreateObject<Command> (pc.PaneCommandName);
		}
		topc.Pane = pane;
		pc.Reconfigure();
	}

	//
	// Exceptions
	//

	public virtual LogEntry SelectedException {
		get {
			return null;
		}
	}

	/// <summary>
	/// The selected log entry is wrapped in an exception viewer editor attached to an empty Url's
	/// Tag, then opened through the application's MDI host if one exists, or else through this
	/// pane's MdiEditor.
	/// </summary>
	protected virtual bool OnMiscOpenExceptionCommand(CommandContext cc)
	{
		if (SelectedException == null)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = SelectedException != null;
			return true;
		}
		var editor = new ExceptionViewerEditor (SelectedException);
		var u = new Url ();
		u.Tag = editor;
		if (CustomApplication.Current != null) {
			CustomApplication.Current.OpenInMdiEditor (u, false);
		} else if (MdiEditor != null) {
			MdiEditor.OpenFile (u, false);
		}
		return true;
	}

	/// <summary>
	/// The target is the command's URL parameter or CurrentUrl. FileMakeSelectedWritableCommand, a
	/// subclass routed here, uses SelectedUrl instead. The command is enabled only for local files,
	/// and the prompt wording depends on whether the target is a folder.
	/// </summary>
	protected bool OnFileMakeWritableCommand(CommandContext cc)
	{
		var u = cc.GetUrlParameter (CurrentUrl);
		if (cc.Command is FileMakeSelectedWritableCommand)
			u = SelectedUrl;
		if (u == null || u.IsEmpty)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = u.IsLocalFile;
			return true;
		}
		var systempath = u.ToFileSystemPath();
		if (u.DoesFolderExist()) {
			UM.Format ("Make all files in the folder {0} writable by resetting the readonly property?", systempath.Quote ());
		} else {
			UM.Format ("Make the file {0} writable by resetting the readonly property?", systempath.Quote ());
		}
		var yes = UM.ConfirmYesNo ();
		if (!yes) {
			cc.IsAborted = true;
			return true;
		}
		UM.TryMakeWritable (u);
		return true;
	}

	/// <summary>
	/// The command is claimed when there is a URL, or when the invoking control lies inside this
	/// pane; it is enabled only for file-scheme URLs.
	/// </summary>
	protected bool OnEditOpenFolderInWindowsExplorerCommand(CommandContext cc)
	{
		var u = cc.GetUrlParameter (SelectedFolderUrl);
		if (u == null && cc.Command.Control != null && !this.IsAncestorOf (cc.Command.Control))
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = u != null && u.Scheme == Uri.UriSchemeFile;
			return true;
		}
		UM.TrySendFile (null, u);
		return true;
	}

	/// <summary>
	/// An explicit URL argument wins over the context parameter and CurrentUrl. The containing
	/// folder is opened, not the file itself.
	/// </summary>
	protected bool OnFileOpenFolderInWindowsExplorerCommand(CommandContext cc)
	{
		var u = cc.Command.UrlArgument;
		if (u == null) {
			u = cc.GetUrlParameter (CurrentUrl);
		}
		if (u == null)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = u.IsLocalFile;
			return true;
		}
		UM.TrySendFile (null, u.ToFolder());
		return true;
	}

	/// <summary>
	/// The menu is rebuilt only during an update pass while it opens, and only when its stored URL
	/// differs from CurrentUrl. The "open with" list is gathered on a BackgroundWorker;
	/// RunWorkerCompleted runs on the UI thread and fills the menu.
	/// </summary>
	protected bool OnMenuSendToCommand(CommandContext cc)
	{
		if (CurrentUrl == null || CurrentUrl.IsEmpty)
			return false;

		if (!EnableSend)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = CurrentUrl != null;
			if (cc.IsOpening && !(Url.EqualPaths (cc.Command.UrlArgument, CurrentUrl))) {
				var u = CurrentUrl. ToUrl();
				cc.Command. Argument = u;
				cc.Command.ItemsControl. Items.Clear();
				// A placeholder entry keeps the submenu non-empty while the background lookup
				// runs.
				new FileSendToCommand(). AddTo (cc.Command);

				IUrlList list = null;
				var bw = new BackgroundWorker();
				bw.DoWork += (a, b) => {
					list = this.GetOpenWithList(u);
				};
				bw.RunWorkerCompleted += (a, b) => {
					BuildSendToMenu(u, list, cc.ItemsControl);
				};
				bw.RunWorkerAsync();
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// With nothing selected, the command is still claimed when its control lies inside this pane,
	/// so no other responder handles it; no enabled state is set in that case.
	/// </summary>
	protected bool OnMenuSendSelectedToCommand(CommandContext cc)
	{
		if (SelectedUrl == null || SelectedUrl.IsEmpty) {
			if (this.IsAncestorOf(cc.Command.Control))
				return true;
			return false;
		}
		if (!EnableSend)
			return false;
		if (cc.InUpdate) {
			cc.IsEnabled = SelectedUrl != null;
			if (cc.IsOpening && !(Url.EqualPaths (cc.Command.UrlArgument, SelectedUrl))) {
				cc.Command.Argument = SelectedUrl. ToUrl();
				cc.Command.ItemsControl. Items.Clear();
				new FileSendSelectedToCommand(). AddTo (cc.Command);

				IUrlList list = null;
				var u = SelectedUrl.ToUrl();
				var bw = new BackgroundWorker();
				bw.DoWork += (a, b) => {
					list = this.GetOpenWithList(u);
				};
				bw.RunWorkerCompleted += (a, b) => {
					BuildSendToMenu(u, list, cc.ItemsControl);
				};
				bw.RunWorkerAsync();
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// Closes the menu, refills it with e-mail, folder and per-application send targets, then
	/// reopens it. File targets are listed only for URLs that do not end with a slash and are not
	/// existing folders, with a note when none are found.
	/// </summary>
	protected virtual void BuildSendToMenu (IUrl urlarg, IUrlList list, ItemsControl ctrl)
	{
		var u = urlarg.ToUrl();
		var item = ctrl as CustomMenuItem;
		var citem = ctrl as CustomContextMenu;
		if (item != null) {
			item.IsSubmenuOpen = false;
		}
		if (citem != null) {
			citem.IsOpen = false;
		}
		ctrl.Items.Clear();

		if (EnableSend) {
			new FileSendToEmailRecipientCommand(u). AddTo (ctrl, this);
			Command.AddSeparator (ctrl);
		}
		if (u != null && u.IsLocalFile) {
			new FileOpenFolderInWindowsExplorerCommand(u). AddTo (ctrl, this);
		}

		if (!u.EndsWithSlashLike && !u.DoesFolderExist()) {
			Command.AddSeparator (ctrl);
			foreach (var x in list) {
				new FileSendToCommand(x, u). AddTo (ctrl, this);
			}
			if (list.Count == 0) {
				Command.AddLabel (ctrl, ExtensionMethods_string. Paren ("found no \"Send To\" targets"));
			}
		}
		if (item != null) {
			item.IsSubmenuOpen = true;
		}
		// A context menu is reopened through a one-shot 100 ms timer instead of immediately.
		if (citem != null) {
			var timer = new DispatcherTimer();
			timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
			timer.Tick += (a, b) => {
				timer.Stop();
				citem.IsOpen = true;
			};
			timer.Start();
		}
	}

	protected virtual IUrlList GetOpenWithList(IUrl url)
	{
		return Registry.GetOpenWithList(url);
	}

	protected bool OnFileSendSelectedToCommand(CommandContext cc)
	{
		if (SelectedUrl == null)
			return false;

		if (!EnableSend)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = (SelectedUrl != null && cc.Command.UrlArgument != null);
			return true;
		}
		if (!SaveBefore (SelectedUrl, "sending")) {
			cc.IsAborted = true;
			return true;
		}
		this.DelayAction (() => {
			UM.TrySendFile (cc.Command.UrlArgument, SelectedUrl);
		});
		return true;
	}

	/// <summary>
	/// Argument2, when it is a URL, overrides the default file. During updates the menu icon is
	/// taken from the target application's path in the registry.
	/// </summary>
	protected bool OnFileSendToCommand(CommandContext cc)
	{
	    IUrl u = cc.GetUrlParameter (CurrentUrl);
		if (cc.Command.Argument2 is IUrl) {
		    u = cc.Command.Argument2 as IUrl;
		}
		if (u == null)
			return false;

		if (!EnableSend)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = (u != null && cc.Command.UrlArgument != null);
			if (cc.IsEnabled)
			    if (cc.Command.UrlArgument != null) {
					var p = Registry.GetApplicationPath (cc.Command.UrlArgument.Name);
					if (!ExtensionMethods_IUrl.IsNull (p))
						cc.Command.ImageSource = ImageLoader.Default.GetFileSystemIconFrame (p);
			}
			return true;
		}
		if (!SaveBefore (u, "sending")) {
			cc.IsAborted = true;
			return true;
		}
		// The send runs through DelayAction, after the command has returned; a failed SaveBefore
		// aborts the command first.
		this.DelayAction (() => {
			UM.TrySendFile (cc.Command.UrlArgument, u);
		});
		return true;
	}

	/// <summary>
	/// CreateFileToEMail can substitute another file, such as an export; returning null aborts the
	/// command.
	/// </summary>
	protected bool OnFileSendToEmailRecipientCommand(CommandContext cc)
	{
		var u = cc.GetUrlParameter (CurrentUrl);
		if (u == null)
			return false;

		if (!EnableSend)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = (u != null && cc.Command.UrlArgument != null);
			return true;
		}
		if (!SaveBefore (u, "e-mailing")) {
			cc.IsAborted = true;
			return true;
		}
		var sendurl = CreateFileToEMail(u);
		if (sendurl == null) {
			cc.IsAborted = true;
			return true;
		}
		this.DelayAction (() => {
			UM.TryEmailDocument (sendurl);
		});
		return true;
	}

	protected virtual IUrl CreateFileToEMail(IUrl src)
	{
		return src;
	}

	protected bool OnFileSendSelectedToEmailRecipientCommand(CommandContext cc)
	{
		if (SelectedUrl == null)
			return false;

		if (!EnableSend)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = (SelectedUrl != null && cc.Command.UrlArgument != null);
			return true;
		}
		if (!SaveBefore (SelectedUrl, "e-mailing")) {
			cc.IsAborted = true;
			return true;
		}
		this.DelayAction (() => { 
			UM.TryEmailDocument (SelectedUrl);
		});
		return true;
	}

	private bool _mToolTipsLoaded;
	//
	// Edit Handlers
	//

	protected virtual bool SaveBefore(IUrl url, string action)
	{
		return true;
	}

	/// <summary>
	/// Enabled only when there is a selection and an MdiEditor to open it in; OpenOrSendFile
	/// decides whether to open the file or pass it on.
	/// </summary>
	protected virtual bool OnEditOpenCommand(CommandContext cc)
	{
		if (cc.InUpdate) {
			cc.IsEnabled = ((SelectedUrl != null) && (MdiEditor != null));
			return true;
		}
		var url = SelectedUrl;
		var editor = MdiEditor;
		editor. OpenOrSendFile (url);
		return true;
	}

	protected virtual bool OnEditOpenAsTextCommand(CommandContext cc)
	{
		if (cc.InUpdate) {
			cc.IsEnabled = ((SelectedUrl != null) && (MdiEditor != null));
			return true;
		}
		var url = SelectedUrl.ToUrl();
		// A set OpenAs bypasses the extension checks in HandleUrlCore, which apply only when
		// OpenAs is null, so the file opens as text.
		url.OpenAs = FileExtensions. Text.OpenForEdit;
		MdiEditor. OpenFile (url, false);
		return true;
	}

	protected UIElement DropInfoRoot;
	protected TextBox DropInfo;
	protected Canvas DropCanvas;
	protected Rectangle DropLine;

	protected void ResetDragTargetNote()
	{
		if (DropCanvas == null)
			return;
		DropCanvas.Visibility = Visibility.Collapsed;
	}

	/// <summary>
	/// On first use, a canvas with a rounded note box is created inside ContentPaneTarget. The note
	/// is placed 48 px right and below the target's top-left corner, converted from screen to
	/// canvas coordinates.
	/// </summary>
	protected void SetDragTargetNote(FrameworkElement ti, string text)
	{
		if (DropInfo == null) {
			DropCanvas = new Canvas();
			ContentPaneTarget.Children.Add(DropCanvas);
			var rb = new Border();
			rb.BorderThickness = new Thickness(1,1,1,1);
			rb.CornerRadius = new CornerRadius(8,8,8,8);
			rb.Background = Brushes.Silver;
			rb.BorderBrush = Brushes.DarkGray;
			DropCanvas.Children.Add(rb);
			DropInfoRoot = rb;
			DropInfo = new TextBox();
			DropInfo.Margin = new Thickness(8,8,8,8);
			DropInfo.Background = Brushes.Transparent;
			DropInfo.BorderThickness = new Thickness(0,0,0,0);
			rb.Child = DropInfo;
		}
		var r = ti.GetScreenBounds();
		var p = DropCanvas.PointFromScreen (r.Location);
		Canvas.SetLeft (DropInfoRoot, p.X + 48);
		Canvas.SetTop (DropInfoRoot, p.Y + 48);
		DropInfo.Text = text;
		DropCanvas.Visibility = Visibility.Visible;
	}

	/// <summary>
	/// Move, Link and any other effect (copy) each get their own hint text. The line under the
	/// target marks the insertion point after it.
	/// </summary>
	protected void SetDropAfterTargetNote(FrameworkElement ti, DragDropEffects effect)
	{
		var sb = new StringBuilder();
		if (effect == DragDropEffects.Move) {
			sb.AppendLine("Move this entry AFTER the highlighted one");
			sb.AppendLine("");
			sb.Append("(To move entry INTO the highlighted one, drag over the text)");
		} else if (effect == DragDropEffects.Link) {
			sb.AppendLine("Add a linked entry AFTER the highligted one");
			sb.AppendLine("");
			sb.Append("(To add into the highlighted one, drag over the image)");
		} else {
			sb.AppendLine("Copy this entry AFTER the highlighted one");
			sb.AppendLine("");
			sb.Append("(To copy entry INTO the highlighted one, drag over the text)");
		}
		SetDragTargetNote(ti, sb.ToString());
		SetDropLine(ti);
	}

	/// <summary>
	/// Dropping into the target shows no insertion line, so the line is hidden.
	/// </summary>
	protected void SetDropIntoTargetNote(FrameworkElement ti, DragDropEffects effect)
	{
		var sb = new StringBuilder();
		if (effect == DragDropEffects.Move) {
			sb.AppendLine("Move this entry INTO the highligted one");
			sb.AppendLine("");
			sb.Append("(To move entry AFTER the highlighted one, drag over the image)");
		} else if (effect == DragDropEffects.Link) {
			sb.AppendLine("Add a linked entry INTO the highligted one");
			sb.AppendLine("");
			sb.Append("(To add AFTER the highlighted one, drag over the image)");
		} else {
			sb.AppendLine("Copy this entry INTO the highligted one");
			sb.AppendLine("");
			sb.Append("(To Copy entry AFTER the highlighted one, drag over the image)");
		}
		SetDragTargetNote(ti, sb.ToString());
		SetDropLine(null);
	}

	/// <summary>
	/// A 64-by-1 px line is placed one pixel below the target's bottom edge. It is added to
	/// DropCanvas, so SetDragTargetNote must have run first, as both callers ensure.
	/// IsHitTestVisible false keeps it from intercepting drag events.
	/// </summary>
	protected void SetDropLine(FrameworkElement ti)
	{
		if (ti == null) {
			if (DropLine != null)
				DropLine.Visibility = Visibility.Collapsed;
			return;
		}
		if (DropLine == null) {
			DropLine = new Rectangle();
			DropLine.IsHitTestVisible = false;
			DropLine.Height = 1;
			DropLine.Width = 64;
			DropLine.Fill = Brushes.DarkGray;
			DropCanvas.Children.Add(DropLine);
		}
		var r = ti.GetScreenBounds();
		var p = DropCanvas.PointFromScreen (r.Location);
		Canvas.SetLeft (DropLine, p.X);
		Canvas.SetTop (DropLine, p.Y + r.Height + 1);

		DropLine.Visibility = Visibility.Visible;
	}

	//
	// Panes
	//

	public PaneDockStyle DesiredDock { get; set; }
	public double DesiredDockSize { get; set; }
	public string DesiredContainer { get; set; }

	/// <summary>
	/// Lazily yields the docked subpanes, or nothing when panes are disabled and no PaneDock
	/// exists.
	/// </summary>
	public IEnumerable<Pane> Subpanes {
		get {
			if (PaneDock != null) {
				foreach (var x in PaneDock.Subpanes) {
					yield return x;
				}
			}
		}
	}

	/// <summary>
	/// Resolution order: each subpane's CreatePane1 override, then responders, then this pane's own
	/// override, then the window's shared properties, output and error panes, and finally the
	/// built-in help and tool panes. An unknown name yields an UnsupportedPane.
	/// </summary>
	public Pane CreatePane(string name)
	{
		foreach (var x in Subpanes) {
			var t = x.CreatePane1 (name);
			if (t != null)
				return t;
		}
		foreach (var x in this.Responders) {
			var t = x.CreatePane (name);
			if (t != null)
				return t;
		}
		var p = CreatePane1 (name);
		if (p != null)
			return p;
		// Without a CustomWindow the lookup stops here with null, so the built-in panes below are
		// created only for panes hosted in one.
		if (CustomWindow == null)
			return null;
		if (CustomWindow != null) {
			if (name == PaneNames.PropertiesPaneName) {
				return CustomWindow.PropertiesPane;
			}
			if (name == PaneNames.OutputPaneName) {
				return CustomWindow.OutputPane;
			}
			if (name == PaneNames.ErrorListPaneName) {
				return CustomWindow.ErrorListPane;
			}
		}
		if (name == PaneNames.ChangeHistoryPaneName) {
			return new ChangeHistoryPane ();
		}
		if (name == PaneNames.FindPaneName) {
			return new FindTextPane ();
		}
		if (name == PaneNames.FindResultsPaneName) {
			return new FindResultsPane ();
		}
		if (name == PaneNames.AboutPaneName) {
			return new AboutPane ();
		}
		if (name == PaneNames.StartPagePaneName) {
			return new StartPagePane ();
		}
		if (name == PaneNames.HelpTocPaneName) {
			return new TocHelpPane ();
		}
		if (name == PaneNames.HelpTopicPaneName) {
			return new TopicHelpPane ();
		}
		if (name == PaneNames.HelpIndexPaneName) {
			return new IndexHelpPane ();
		}
		if (name == PaneNames.HelpIndexResultsPaneName) {
			return new IndexResultsHelpPane ();
		}
		if (name == PaneNames.HelpSearchPaneName) {
			return new SearchHelpPane ();
		}
        if (name == PaneNames.HelpContextHelpPaneName) {
			return new ContextHelpPane ();
		}
		if (name == PaneNames.HelpBrowseSequencePaneName) {
			return new BrowseSequenceHelpPane ();
		}
		if (name == PaneNames.HelpGlossaryPaneName) {
			return new GlossaryHelpPane ();
		}
		if (name == PaneNames.HelpFavoritesPaneName) {
			return new FavoritesHelpPane ();
		}
		return new UnsupportedPane ();
	}

	protected virtual Pane CreatePane1(string name)
	{
		return null;
	}

	public void DockPane (Pane pane)
	{
		PaneDock.DockPane (pane);
	}

	public Pane FindLocalPane (string name)
	{
		foreach (var x in Subpanes) {
			if (x.Name == name)
				return x;
		}
		return null;
	}

	public T FindLocalPane <T> () where T : Pane
	{
		foreach (var x in Subpanes) {
			if (x.GetType().IsSubclassOf (typeof (T)) || x.GetType() == typeof (T))
				return (T) x;
		}
		return default (T);
	}

	/// <summary>
	/// Only a fresh pane is wired up: its owner and name are set, it is initialized and it is made
	/// closable. A shared pane returned by the window is already initialized and left untouched.
	/// </summary>
	public Pane LoadPane (string name)
	{
		var pane = CreatePane(name);
		if (pane.IsInitialized == false) {
			pane.Owner = this;
			pane.Name = name;
			pane.InitializeComponent();
			pane.EnableClose = true;
		}
		return pane;
	}

	/// <summary>
	/// Searches the help system's owner window when there is one, otherwise this pane's window:
	/// first the dock lookups, then any visual descendant Pane with that name.
	/// </summary>
	public Pane FindPane (string name)
	{
		var owner = SafeWindow as Window;
		if (this.CustomWindow != null && this.CustomWindow.HelpSystemPaneOwner != null) {
			owner = this.CustomWindow.HelpSystemPaneOwner;
		}
		if (owner == null)
			return null;
		foreach (var x in owner.EnumerateVisualDecendents<PaneDock>()) {
			var p = x.FindPane (name);
			if (p != null)
				return p;
		}
		return owner.EnumerateVisualDecendents<Pane>().FirstOrDefault (p => p.Name == name);
	}

	public T FindPane <T> () where T : Pane
	{
		var owner = SafeWindow as Window;
		if (this.CustomWindow != null && this.CustomWindow.HelpSystemPaneOwner != null) {
			owner = this.CustomWindow.HelpSystemPaneOwner;
		}
		if (owner == null)
			return default (T);
		foreach (var x in owner.EnumerateVisualDecendents<PaneDock>()) {
			var p = x.FindPane<T> ();
			if (p != null)
				return p;
		}
		return owner.EnumerateVisualDecendents<T>().FirstOrDefault ();
	}

	/// <summary>
	/// The stop command is enabled and visible only while a find-in-files search is running.
	/// </summary>
	protected bool OnEditFindInFilesStopCommand(CommandContext cc)
	{
		if (!EnablePanes)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = (FindTextPane.CurrentFindInFilesTarget != null && FindTextPane.CurrentFindInFilesTarget.IsFindingInFiles);
			cc.IsVisible = cc.IsEnabled;
			return true;
		}
		FindTextPane.CurrentFindInFilesTarget.StopFindInFiles();
		return true;
	}

	/// <summary>
	/// The three find commands share one pattern: an open find pane is focused and switched to the
	/// mode; otherwise one is loaded, docked and switched. The checked state shows which mode is
	/// active.
	/// </summary>
	protected bool OnEditFindInFilesCommand(CommandContext cc)
	{
		if (!EnablePanes)
			return false;

		var pane = FindPane (PaneNames.FindPaneName);
		var ftp = pane as FindTextPane;
		if (cc.InUpdate) {
			cc.IsEnabled = true;
			cc.IsChecked = ftp != null && ftp.FindMode == FindMode.FindInFiles;
			return true;
		}
		if (ftp != null) {
			ftp.BringToFrontAndFocus();
			ftp.FindMode = FindMode.FindInFiles;
			return true;
		}
		ftp = (FindTextPane) LoadPane (PaneNames.FindPaneName);
		ftp.Command = new PaneOpenFindPaneCommand();
		DockPane (ftp);
		ftp.FindMode = FindMode.FindInFiles;
		ftp.BringToFrontAndFocus();
		return true;
	}

	protected bool OnEditFindCommand(CommandContext cc)
	{
		if (!EnablePanes)
			return false;

		var pane = FindPane (PaneNames.FindPaneName);
		var ftp = pane as FindTextPane;

		if (cc.InUpdate) {
			cc.IsEnabled = true;
			cc.IsChecked = ftp != null && ftp.FindMode == FindMode.Find;
			return true;
		}
		if (ftp != null) {
			ftp.BringToFrontAndFocus();
			ftp.FindMode = FindMode.Find;
			return true;
		}
		ftp = (FindTextPane) LoadPane (PaneNames.FindPaneName);
		ftp.Command = new PaneOpenFindPaneCommand();
		DockPane (ftp);
		ftp.FindMode = FindMode.Find;
		ftp.BringToFrontAndFocus();
		return true;
	}

	protected bool OnEditFindReplaceCommand(CommandContext cc)
	{
		if (!EnablePanes)
			return false;

		var pane = FindPane (PaneNames.FindPaneName);
		var ftp = pane as FindTextPane;
		if (cc.InUpdate) {
			cc.IsEnabled = true;
			cc.IsChecked = ftp != null && ftp.FindMode == FindMode.Replace;
			return true;
		}
		if (ftp != null) {
			ftp.BringToFrontAndFocus();
			ftp.FindMode = FindMode.Replace;
			return true;
		}
		ftp = (FindTextPane) LoadPane (PaneNames.FindPaneName);
		ftp.Command = new PaneOpenFindPaneCommand();
		DockPane (ftp);
		ftp.FindMode = FindMode.Replace;
		ftp.BringToFrontAndFocus();
		return true;
	}

	/// <summary>
	/// StringArgument names the pane to open. Help pane commands are disabled without a help
	/// system, and the browse sequence and glossary entries show only when the help system has
	/// them.
	/// </summary>
	protected bool OnPaneOpenPaneCommand(CommandContext cc)
	{
		if (!EnablePanes)
			return false;

		if (CustomWindow == null)
			return false;

		var pane = FindPane (cc.Command.StringArgument);
		if (cc.InUpdate) {
			cc.IsEnabled = cc.Command.StringArgument != null;
			cc.IsChecked = (pane != null && pane.IsVisible);
			if (cc.Command is HelpPaneOpenPaneCommand) {
				if (RootHelpSystem == null) {
					cc.IsEnabled = false;
				} else {
					if (cc.Command is HelpPaneOpenBrowseSequencePaneCommand) {
						cc.IsVisible = RootHelpSystem.HasBrowseSequence;
					} else if (cc.Command is HelpPaneOpenGlossaryPaneCommand) {
						cc.IsVisible = RootHelpSystem.HasGlossary;
					}
				}
			}
			return true;
		}
		if (pane != null) {
			pane.BringToFrontAndFocus();
			return true;
		}
		// A newly docked pane gets its loaded notification before focus and refresh, so its
		// content exists when it is shown.
		pane = AddPaneToDock (PaneDock, cc.Command);
		pane.OnPaneLoadedAndDocked();
		pane.BringToFrontAndFocus();
		pane.CheckRefreshStatus();
		return true;
	}

	protected Pane AddPaneToDock (PaneDock dock, Command cmd)
	{
		var pane = LoadPane (cmd.StringArgument);
		pane.Command = cmd;
		dock. DockPane (pane);
		return pane;
	}

	/// <summary>
	/// Activating this very pane is allowed even when EnablePanes is off.
	/// </summary>
	protected bool OnWindowActiveThisPaneCommand(CommandContext cc)
	{
		var pane = cc.Command.Argument as Pane;
		if (!EnablePanes && pane != this)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = pane != null;
			return true;
		}
		pane.BringToFrontAndFocus();
		return true;
	}

	//
	// Pane builders
	//

	public void Refresh()
	{
		InitializeComponent ();
		CheckPaneRefreshStatus();
	}

	/// <summary>
	/// Refresh re-runs InitializeComponent, which returns at once after the first run, then does
	/// these checks.
	/// </summary>
	public void CheckPaneRefreshStatus()
	{
		CheckRefreshStatus();
		UpdateUI();
	}

	protected virtual void CheckRefreshStatus()
	{
	}

	/// <summary>
	/// Returns the innermost object that commands should go to: the content's own responder, the
	/// selected page, the content of a ContentControl, the content control itself, or the pane.
	/// </summary>
	public virtual object GetFirstResponder()
	{
		if (ContentControl is ICommandResponder) {
			return (ContentControl as ICommandResponder).GetFirstResponder();
		}
		if ((PageSelector != null)&&(PageSelector.SelectedPage != null)) {
			return PageSelector.SelectedPage.GetFirstResponder();
		}
		if (ContentControl != null) {
			if (ContentControl is ContentControl) {
				object z;
				z = (ContentControl as ContentControl). Content;
				if (z is ICommandResponder)
					return (z as ICommandResponder).GetFirstResponder();
				return z;
			} else {
				return ContentControl;
			}
		}
		return this;
	}

	//
	// Commands
	//

	public virtual bool OnCommand(CommandContext cc)
	{
		// During update passes an invisible pane declines, so hidden panes do not enable commands;
		// non-UI calls bypass this check.
		if (cc.InUpdate) {
			if (!IsVisible && !cc.InNonUICall) {
				return false;
			}
		}
		// Checks run in order and the first match wins, so a command type derived from another
		// listed type goes to whichever appears first. Every handler returns false to let other
		// targets try, and true when it has claimed the command.
		if (cc.Command is MiscOpenExceptionCommand) {
			return OnMiscOpenExceptionCommand(cc);
		}
		if (cc.Command is MenuSendSelectedToCommand) {
			return OnMenuSendSelectedToCommand(cc);
		}
		if (cc.Command is MenuSendToCommand) {
			return OnMenuSendToCommand(cc);
		}
		if (cc.Command is FileSendSelectedToCommand) {
			return OnFileSendSelectedToCommand(cc);
		}
		if (cc.Command is FileSendToCommand) {
			return OnFileSendToCommand(cc);
		}
		if (cc.Command is FileSendSelectedToEmailRecipientCommand) {
			return OnFileSendSelectedToEmailRecipientCommand(cc);
		}
		if (cc.Command is FileSendToEmailRecipientCommand) {
			return OnFileSendToEmailRecipientCommand(cc);
		}
		if (cc.Command is EditOpenFolderInWindowsExplorerCommand) {
			return OnEditOpenFolderInWindowsExplorerCommand(cc);
		}
		if (cc.Command is FileOpenFolderInWindowsExplorerCommand) {
			return OnFileOpenFolderInWindowsExplorerCommand(cc);
		}
		if (cc.Command is FileMakeWritableCommand) {
			return OnFileMakeWritableCommand(cc);
		}
		if (cc.Command is FileCloseCommand) {
			return OnFileCloseCommand(cc);
		}
		if (cc.Command is WindowActiveThisPaneCommand) {
			return OnWindowActiveThisPaneCommand(cc);
		}
		if (cc.Command is WindowCloseAllCommand) {
			return OnWindowCloseAllCommand(cc);
		}
		if (cc.Command is WindowManageWindowsCommand) {
			return OnWindowManageWindowsCommand(cc);
		}
		if (cc.Command is PaneOpenPaneCommand) {
			return OnPaneOpenPaneCommand(cc);
		}
		if (cc.Command is PaneLayoutSaveCommand) {
			return OnPaneLayoutSaveCommand(cc);
		}
		if (cc.Command is PaneLayoutReloadCommand) {
			return OnPaneLayoutReloadCommand(cc);
		}
		if (cc.Command is PaneLayoutResetCommand) {
			return OnPaneLayoutResetCommand(cc);
		}
		if (cc.Command is EditOpenCommand) {
			return OnEditOpenCommand(cc);
		}
		if (cc.Command is EditOpenAsTextCommand) {
			return OnEditOpenAsTextCommand(cc);
		}
		if (cc.Command is EditPropertiesCommand) {
			return OnEditPropertiesCommand(cc);
		}
		if (cc.Command is EditFindCommand) {
			return OnEditFindCommand(cc);
		}
		if (cc.Command is EditFindInFilesCommand) {
			return OnEditFindInFilesCommand(cc);
		}
		if (cc.Command is EditFindInFilesStopCommand) {
			return OnEditFindInFilesStopCommand(cc);
		}
		if (cc.Command is EditFindReplaceCommand) {
			return OnEditFindReplaceCommand(cc);
		}
		if (cc.Command is ViewCheckAllCommand) {
			return OnViewCheckAllCommand(cc);
		}
		if (cc.Command is ViewCollapseAllCommand) {
			return OnViewCollapseAllCommand(cc);
		}
		if (cc.Command is ViewExpandAllCommand) {
			return OnViewExpandAllCommand(cc);
		}
		if (cc.Command is ViewExpandRootCommand) {
			return OnViewExpandRootCommand(cc);
		}
		if (cc.Command is ViewRefreshCommand) {
			return OnViewRefreshCommand(cc);
		}
		// Commands not known to the pane go to the attached responder controllers in order.
		foreach (var x in Responders) {
			if (x.OnCommand(cc))
				return true;
		}
		return false;
	}

	/// <summary>
	/// FileCloseWithoutSaveCommand, a subclass routed here, closes at once. The plain command uses
	/// BeginClose and is marked aborted when closing is refused or the pane is only hidden.
	/// </summary>
	protected bool OnFileCloseCommand(CommandContext cc)
	{
		if (!EnableClose)
			return false;

		if (cc.InUpdate) {
			cc.IsEnabled = EnableClose;
			return true;
		}
		if (cc.Command is FileCloseWithoutSaveCommand) {
			Close();
			return true;
		}
		cc.IsAborted = !BeginClose();
		return true;
	}

	//
	// Construction
	//

	public bool EnableMenu { get; set; }
	public bool EnableHeader { get; set; }
	public bool EnableHeaderWhenTab { get; set; }
	public bool EnablePanes { get; set; }
	public bool EnablePaneOutput { get; set; }
	public bool EnablePaneErrors { get; set; }
	public bool EnablePageSelector { get; set; }
	public bool EnableToolBar { get; set; }
	public bool EnableToolBarBottom { get; set; }
	public bool EnableAutoFocus { get; set; }
	public bool EnableContextMenu { get; set; }
	public bool EnableToolTips { get; set; }

	public bool EnablePartOfCloseAll { get; set; }
	public bool EnableClose { get; set; }
	public bool EnableSend { get; set; }
	public bool EnableOperations { get; set; }
	public bool EnableOpenWithProgress { get; set; }
	public bool EnableSafeOpen { get; set; }

	public string BadOpenNote { get; set; }

	/// <summary>
	/// A cached pane survives Close with its content and command registrations, so it can be shown
	/// again.
	/// </summary>
	public bool IsCachedPane { get; set; }

	public bool AutoRebuildContentMenu { get; set; }

	public IPaneContainer PaneContainer { get; set; }

	// Visual Tree Structure

	public Pane Owner { get; set; }

	/// <summary>
	/// Returns the topmost pane in the Owner chain; a pane with no owner gets null. Example: A owns
	/// B owns C; both C.RootOwner and B.RootOwner return A.
	/// </summary>
	public Pane RootOwner {
		get {
			for (var p = Owner; p != null; p = p.Owner) {
				if (p.Owner == null)
					return p;
			}
			return Owner;
		}
	}

	public PropertyBag PropertyBag { get; set; }

	public PropertyBag PropertiesPanePropertyBag { get; set; }

	//
	// Command
	//

	public Command Command { get; set; }

	/// <summary>
	/// Unlike RootOwner, an unowned pane returns itself. In the A, B, C example, A.RootPane is A.
	/// </summary>
	public Pane RootPane {
		get {
			if (Owner == null)
				return this;
			return Owner.RootPane;
		}
	}

	internal bool HasRegisteredCommands { get; set; }

	//
	// Params
	//

	int _mWithinLoading;

	/// <summary>
	/// Counter of nested load scopes; the event handlers ignore control changes while it is above
	/// zero. Increments and decrements must balance, because a value below zero throws once stored.
	/// </summary>
	public int WithinLoading {
		get {
			return _mWithinLoading;
		}
		set {
			_mWithinLoading = value;
			if (value < 0)
				throw new Exception ();
		}
	}

	public int WithinReloading { get; set; }

	public int WithinClosing { get; set; }

	/// <summary>
	/// Counts nesting inside the change handlers, so hook-driven changes to other controls do not
	/// start another round of hooks and syncs.
	/// </summary>
	public int WithinHandler { get; set; }

	// Caption

	public bool NeedsRefresh { get; set; }

	public string Caption {
		get {
			return Title;
		}
		set {
			Title = value;
		}
	}

	Grid _mBody;
	UIElement _mContentControl;

	public UIElement ContentControl {
		get {
			return _mContentControl;
		}
		// The old control is removed from ContentPaneTarget and the new one added there.
		// ContentPaneTarget must therefore not change between the two, and it must exist before
		// the first assignment.
		set {
			if (_mContentControl != null) {
				ContentPaneTarget.Children.Remove(_mContentControl);
			}
			_mContentControl = value;
			if (_mContentControl != null) {
				ContentPaneTarget.Children.Add(_mContentControl);
			}
		}
	}

	public IPaneContainer ParentPaneContainer {
		get {
			if (PaneContainer == null)
				return null;
			return PaneContainer.ParentContainer;
		}
	}

	/// <summary>
	/// With panes enabled, content goes into the dock's root (null if that root is not a Panel);
	/// otherwise into the body grid. Both exist only after InitializeComponent.
	/// </summary>
	public Panel ContentPaneTarget {
		get {
			if (PaneDock != null) {
				return PaneDock.Root as Panel;
			}
			return _mBody;
		}
	}

	public bool IsModal {
		get {
			var window = SafeWindow;
			if (window == null)
				return false;
			return Custom.GetIsModal (window);
		}
	}

	/// <summary>
	/// A pane that is not yet in a window borrows its owner's window, for example while being
	/// built.
	/// </summary>
	public System.Windows.Window SafeWindow {
		get {
			var window = Window.GetWindow (this);
			if (window == null && Owner != null) {
				window = Window.GetWindow (Owner);
			}
			return window;
		}
	}

	public CustomWindow CustomWindow {
		get {
			return SafeWindow as CustomWindow;
		}
	}

	public Dialog Dialog {
		get {
			return SafeWindow as Dialog;
		}
	}

	string _mHeaderCaption;

	/// <summary>
	/// Falls back to HeaderTitle and then Caption (the Title) when no explicit caption is set. The
	/// setter shows the resolved value, so assigning null shows the fallback text.
	/// </summary>
	public string HeaderCaption {
		get {
			if (_mHeaderCaption == null) {
				if (HeaderTitle == null) {
					return Caption;
				}
				return HeaderTitle;
			} else {
				return _mHeaderCaption;
			}
		}
		set {
			_mHeaderCaption = value;
			if (Header != null) {
				Header.Content = HeaderCaption;
			}
		}
	}

	ImageSource _mIconSource;
	ImageSource _mImageSource;

	/// <summary>
	/// Falls back to the pane's command icon when no icon is set; ImageSource below works the same
	/// way.
	/// </summary>
	public ImageSource IconSource {
		get {
			if (_mIconSource != null) {
				return _mIconSource;
			}
			if (Command != null) {
				return Command.IconSource;
			}
			return null;
		}
		set {
			_mIconSource = value;
		}
	}

	public ImageSource ImageSource {
		get {
			if (_mImageSource != null) {
				return _mImageSource;
			}
			if (Command != null) {
				return Command.ImageSource;
			}
			return null;
		}
		set {
			_mImageSource = value;
		}
	}

	/// <summary>
	/// True only for the pane that is its CustomWindow's ContentPanel; the layout and window-wide
	/// commands require it.
	/// </summary>
	public bool IsRootPane {
		get {
			if (CustomWindow == null)
				return false;
			return CustomWindow.ContentPanel == this;
		}
	}

	public Editor OwnerEditor {
		get {
			return Owner as Editor;
		}
	}

	public PageSelector PageSelector {
		get {
			return ContentControl as PageSelector;
		}
	}

	PaneDock _mPaneDock;

	public PaneDock PaneDock {
		get {
			return _mPaneDock;
		}
		// Replacing the dock keeps its index in the body grid, so the Note, added after it, stays
		// above the content. Requires _mBody, which InitializeComponent creates.
		set {
			if (_mPaneDock != null) {
				var index = _mBody.Children.IndexOf(_mPaneDock);
				_mBody.Children.Remove(_mPaneDock);
				_mPaneDock = value;
				_mBody.Children.Insert(index, value);
			} else {
				_mPaneDock = value;
				_mBody.Children.Add(value);
			}
		}
	}

	public PinnedTabControl PinnedControl {
		get {
			return this.FindVisualAncestor<PinnedTabControl> ();
		}
	}

	/// <summary>
	/// Search order: the root editor when it is an MdiEditor, then the owner's, then that of the
	/// dialog's caller, then that of the window's root editor.
	/// </summary>
	public MdiEditor MdiEditor {
		get {
			var root = RootEditor as MdiEditor;
			if (root != null)
				return root;
			if (Owner != null && Owner.MdiEditor != null)
				return Owner.MdiEditor;
			if (Dialog != null && Dialog.Caller != null) {
				return Dialog.Caller.MdiEditor;
			}
			if (CustomWindow != null && CustomWindow.RootEditor != null) {
				return CustomWindow.RootEditor.MdiEditor;
			}
			return null;
		}
	}

	public Editor RootEditor {
		get {
			return RootPane as Editor;
		}
	}

	public UserMessenger UM {
		get {
			return CustomWindow.FindUM (this);
		}
	}

	public StatusBar StatusBar {
		get {
			return CustomWindow.FindStatusBar(this);
		}
	}

	/// <summary>
	/// Falls back from this pane's folder to the owner's base URL, then to the owner's enclosing
	/// Editor, then to this pane's own enclosing Editor.
	/// </summary>
	public virtual IUrl BaseUrl {
		get {
			IUrl u;
			
			u = CurrentFolderUrl;
			if (u != null)
				return u;
			if (Owner != null) {
				u = Owner.BaseUrl;
				if (u == null) {
					var e = Owner.FindVisualAncestor<Editor>();
					if (e != null) {
						u = e.BaseUrl;
					}
				}
			}
			if (u == null) {
				var e = this.FindVisualAncestor<Editor>();
				if (e != null) {
					u = e.BaseUrl;
				}
			}
			return u;
		}
	}

	/// <summary>
	/// Same chain as BaseUrl, but with file URLs (CurrentUrl) instead of folders.
	/// </summary>
	public virtual IUrl BaseFileUrl {
		get {
			IUrl u;
			
			u = CurrentUrl;
			if (u != null)
				return u;
			if (Owner != null) {
				u = Owner.BaseFileUrl;
				if (u == null) {
					var e = Owner.FindVisualAncestor<Editor>();
					if (e != null) {
						u = e.CurrentUrl;
					}
				}
			}
			if (u == null) {
				var e = this.FindVisualAncestor<Editor>();
				if (e != null) {
					u = e.CurrentUrl;
				}
			}
			return u;
		}
	}

	public virtual IUrl CurrentFolderUrl {
		get {
			if (CurrentUrl != null)
				return CurrentUrl.ToFolder();
			return null;
		}
	}

	public virtual string SortCaption {
		get {
			if (CurrentUrl != null)
				return CurrentUrl.Name;
			if (Title != null)
				return Title;
			return "";
		}
	}

	public virtual IUrl CurrentUrl {
		get;
		private set;
	}

	public virtual IUrl SelectedFolderUrl {
		get {
			return CurrentFolderUrl;
		}
	}

	public virtual IUrl SelectedUrl {
		get {
			return CurrentUrl;
		}
	}

	/// <summary>
	/// Constructor defaults: header, tooltips, context menu, auto focus, sending, close-all
	/// membership and dependent-control refresh are on; menu and toolbars are off. The handlers for
	/// focus and clicks are added here, before InitializeComponent runs.
	/// </summary>
	public Pane() {
		DesiredDockSize = 300;
		EnableHeader = true;
		EnableHeaderWhenTab = true;
		EnableToolTips = true;
		EnableContextMenu = true;
		EnableMenu = false;
		EnableToolBar = false;
		EnableToolBarBottom = false;
		EnableAutoFocus = true;
		EnableSend = true;
		EnablePartOfCloseAll = true;
		EnableAutoUpdateDependentControls = true;
		Responders = new List<ResponderController>();
		ThingsToDispose = new List<IDisposable>();

		var defaultBack = SystemColors.MenuBarBrush;
		Background = defaultBack;
		IsVisibleChanged += OnIsVisibleChanged;
		
		this.Loaded += Pane_Loaded;
		this.AddHandler(Keyboard.GotKeyboardFocusEvent, new RoutedEventHandler (this.OnGotFocusEvent), false);
		this.AddHandler(Button.ClickEvent, new RoutedEventHandler (this.CommonClickHandler), false);
	}

	private void Pane_Loaded(object sender, RoutedEventArgs e)
	{
		LoadToolTips();
	}

	/// <summary>
	/// Builds the pane's visuals once, inside WithinLoading so control events from setup are
	/// ignored. Docked bars are added before the body grid, because DockPanel stretches its last
	/// child over the remaining space. PaneDock is created before the content, since
	/// ContentPaneTarget depends on it; the Note comes after the content so it sits on top.
	/// Settings load once all controls exist, and control event handlers and commands are
	/// registered last.
	/// </summary>
	public void InitializeComponent()
	{
		if (HasInitializedComponent) {
			return;
		}
		try {
			WithinLoading++;
			HasInitializedComponent = true;
			InitializeComponent1();
			LoadEarlySettings();
			InitializeHelpSystem();
			if (EnableHeader) {
				Header = new PaneHeader();
				Children.Add(Header);
				Header.SetValue(DockPanel.DockProperty, Dock.Top);
				HeaderCaption = HeaderTitle;
				if (EnableContextMenu) {
					Header.ContextMenu = new CustomContextMenu();
				}
			}
			if (EnableContextMenu) {
				ContextMenu = new CustomContextMenu();
			}
			if (EnableMenu) {
				Menu = new CustomMenu();
				Children.Add(Menu);
				Menu.SetValue(DockPanel.DockProperty, Dock.Top);
				InitializeMenu (Menu);
			}
			if (EnableToolBar) {
				bool b = true;
				ToolBarStretchTray = new ToolBarStretchTray ();
				ToolBarTray = new CustomToolBarTray();
				ToolBar = new CustomToolBar();
				if (!b) {
					Children.Add(ToolBarTray);
					ToolBarTray.SetValue(DockPanel.DockProperty, Dock.Top);
					ToolBarTray.ToolBars.Add(ToolBar);
				} else {
					Children.Add(ToolBarStretchTray);
					ToolBarStretchTray.SetValue(DockPanel.DockProperty, Dock.Top);
					ToolBar.Background = Brushes.Transparent;
					ToolBarStretchTray.Content = ToolBar;
				}
				InitializeToolBar(ToolBar);
				if (EnableContextMenu) {
					ToolBar.ContextMenu = new CustomContextMenu();
				}
			}
			if (EnableToolBarBottom) {
				var b2 = true;
				ToolBarBottomStretchTray = new ToolBarStretchTray ();
				ToolBarBottomTray = new CustomToolBarTray();
				ToolBarBottom = new CustomToolBar();
				if (!b2) {
					Children.Add(ToolBarBottomTray);
					ToolBarBottomTray.SetValue(DockPanel.DockProperty, Dock.Bottom);
					ToolBarBottomTray.ToolBars.Add(ToolBarBottom);
				} else {
					Children.Add(ToolBarBottomStretchTray);
					ToolBarBottomStretchTray.SetValue(DockPanel.DockProperty, Dock.Bottom);
					ToolBarBottom.Background = Brushes.Transparent;
					ToolBarBottomStretchTray.Content = ToolBarBottom;
				}
				InitializeToolBarBottom(ToolBarBottom);
				if (EnableContextMenu) {
					ToolBarBottom.ContextMenu = new CustomContextMenu();
				}
			}
			_mBody = new Grid();
			Children.Add(_mBody);
			if (EnablePanes) {
				PaneDock = new PaneDock();
				PaneDock.OwnerPane = this;
			}
			ContentControl = CreateContentControl();
			if (PageSelector != null) {
				PageSelector.PropertyBag = PropertyBag;
				InitializePageSelector(PageSelector);
			}
			Note = new PaneNote();
			_mBody.Children.Add(Note);
			LoadSettings();
			EndInitializeComponent1();
			AddControlEventHandlers();
			RegisterGestures();
			this.RegisterCommands();
		} finally {
			WithinLoading--;
		}
	}

	/// <summary>
	/// Keyboard gestures for rename and refresh are registered on every pane; derived panes can add
	/// or replace gestures.
	/// </summary>
	protected virtual void RegisterGestures()
	{
		new EditRenameCommand().RegisterGesture (this);
		new ViewRefreshCommand().RegisterGesture (this);
	}

	/// <summary>
	/// HasBeenVisual records the first attach to a visual parent. Reparenting also cancels a
	/// pending delayed focus aimed at this pane.
	/// </summary>
	protected override void OnVisualParentChanged (DependencyObject oldParent)
	{
		if (oldParent == null) {
			HasBeenVisual = true;
		}
		if (Pane.PendingSelectPrimaryTarget == this)
			Pane.PendingSelectPrimaryTarget = null;
		base.OnVisualParentChanged (oldParent);
	}

	/// <summary>
	/// Marking the press handled keeps outer panes from also claiming it; clicking empty pane space
	/// moves focus to the primary control.
	/// </summary>
	protected override void OnMouseDown (MouseButtonEventArgs e)
	{
		base.OnMouseDown (e);
		e.Handled = true;
		SelectPrimary();
	}

	protected override void OnInitialized(EventArgs e)
	{
		base.OnInitialized(e);
	}

	protected virtual UIElement CreateContentControl()
	{
		if (EnablePageSelector) {
			return new PageSelector();
		}
		return new StackPanel();
	}

	protected virtual void InitializePageSelector(PageSelector menu)
	{
	}

	protected virtual void InitializeMenu (CustomMenu menu)
	{
	}

	protected virtual void InitializeToolBar (CustomToolBar menu)
	{
	}

	protected virtual void InitializeToolBarBottom (CustomToolBar menu)
	{
	}

	internal void InitializeStartPage(ItemsControl menu)
	{
		InitializeStartPage1(menu);
	}

	protected virtual void InitializeStartPage1(ItemsControl menu)
	{
	}

	protected virtual void LoadEarlySettings()
	{
	}

	protected virtual void EndInitializeComponent1()
	{
	}

	protected virtual void InitializeComponent1()
	{
	}

	//
	// Loaded
	//

	bool _mLoadedAndDocked;

	/// <summary>
	/// Runs once per pane. Optional content compilation comes before the hook, and the hook and
	/// page notifications run inside a load scope, so their control changes are not synced back.
	/// </summary>
	public void OnPaneLoadedAndDocked()
	{
		if (_mLoadedAndDocked) {
			return;
		}
		_mLoadedAndDocked = true;
		if (EnableCompileOnLoad) {
			CompileContent();
		}
		try {
			WithinLoading++;
			OnPaneLoadedAndDocked1();
			if (PageSelector != null) {
				foreach (var x in PageSelector.Pages) {
					x.OnPaneLoadedAndDocked();
				}
			}
		} finally {
			WithinLoading--;
		}
	}

	/// <summary>
	/// Only pages that were loaded (those with a LoadedBag) are asked. The first page that refuses
	/// stops the check.
	/// </summary>
	public bool AcceptAllPages()
	{
		if (PageSelector != null) {
			foreach (var x in PageSelector.Pages) {
				if (x.LoadedBag != null) {
					var b = x.AcceptInput ();
					if (b == false)
						return false;
				}
			}
		}
		return true;
	}

	protected virtual void OnPaneLoadedAndDocked1()
	{
	}

	protected void AddResponder(ResponderController c)
	{
		Responders.Add(c);
	}

	public virtual void OnWindowFirstTimeActivated (EventArgs e)
	{
		SelectPrimary();
		if (PaneFirstTimeActivated != null)
			PaneFirstTimeActivated (this, e);
	}

	/// <summary>
	/// Static across all panes: only the most recent DelayedSelectPrimary target gets focus, and
	/// the counter turns off SelectPrimary during layout loads, opens and closes.
	/// </summary>
	internal static FrameworkElement PendingSelectPrimaryTarget { get; set; }
	internal static CounterLock DisableSelectPrimary { get; set; }

	/// <summary>
	/// If another pane requests focus, or this pane is reparented before the delay ends, the
	/// delayed call does nothing.
	/// </summary>
	public void DelayedSelectPrimary (int milliseconds)
	{
		PendingSelectPrimaryTarget = this;
		this.DelayAction (() => {
			if (PendingSelectPrimaryTarget == this)
				SelectPrimary();
		}, milliseconds);
	}

	/// <summary>
	/// Clearing the pending target here cancels any delayed request once a direct selection has
	/// happened.
	/// </summary>
	public void SelectPrimary ()
	{
		if (Pane.DisableSelectPrimary.IsLocked)
			return;
		Pane.PendingSelectPrimaryTarget = null;
		if (IsClosed)
			return;
		SelectPrimary1();
	}

	void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
	}

	protected virtual void SelectPrimary1()
	{
		// Focus already inside the pane, but not in its toolbar tray, is left where it is. This
		// check applies only to panes that have a stretch tray.
		if (this.IsKeyboardFocusWithin && ToolBarStretchTray != null && !ToolBarStretchTray.IsKeyboardFocusWithin)
			return;
		if (PrimaryFocusControl != null) {
			PrimaryFocusControl.Focus();
			return;
		}
		if (ContentControl is Pane) {
			(ContentControl as IsFocusAware).SelectPrimary();
			return;
		}
		if (ContentControl is PageSelector) {
			(ContentControl as PageSelector).SelectPrimary();
			return;
		}
		if (CollapsibleControl != null) {
			if (CollapsibleControl.IsVisible) {
				CollapsibleControl.Focus();
				return;
			}
		}
		// Focuses the first focusable descendant when there is one, else the content control
		// itself.
		if (ContentControl != null) {
			var child = ContentControl.LookupFocusable();
			if (child != null) {
				var b = child.Focus();
				if (!b)
					return;
			} else {
				ContentControl.Focus();
			}
			return;
		}
		if (this is MdiEditor)
			return;
		Focus();
	}

	/// <summary>
	/// Handles hyperlink clicks bubbling through the pane. Command links create and execute a
	/// command; mail and custom send schemes are dispatched through the messenger; Frame and
	/// WebBrowser are left to navigate; every other link is opened externally.
	/// </summary>
	void CommonClickHandler(object sender, RoutedEventArgs e)
	{
		if (e.OriginalSource is Hyperlink) {
			var hl = e.OriginalSource as Hyperlink;
			if ((!e.Handled)&&(hl.NavigateUri != null)) {
				ApplicationTracker.Default.TrackHyperlink(hl.NavigateUri.ToString());
				// A URI starting with the namespace prefix is treated as a command type name and
				// instantiated by reflection.
				if (hl.NavigateUri.ToString().StartsWith("BELRIDOR.")) {
					var c = AssemblyHelpers.CreateObject< Command >(hl.NavigateUri.ToString());
					c.ExecuteOn(hl);
					e.Handled = true;
				} else if (hl.NavigateUri.ToString().StartsWithIgnoreCase("command:")) {
					// The "command:" prefix is stripped before creation. Example:
					// "command:Foo.BarCommand" takes Substring(8) and creates "Foo.BarCommand".
					var c = AssemblyHelpers.CreateObject< Command >(hl.NavigateUri.ToString().Substring("command:".Length));
					c.ExecuteOn(hl);
					e.Handled = true;
				} else if (hl.NavigateUri.ToString().StartsWithIgnoreCase("do:")) {
					// "do:" links become a MiscItemCommand with the text after the three-character
					// prefix.
					var c = new MiscItemCommand(hl.NavigateUri.ToString().Substring(3), "");
					c.ExecuteOn(hl);
					e.Handled = true;
				} else {
					// The custom send schemes are converted to file URLs before being sent or
					// opened as a folder.
					IUrl u1 = new Url(hl.NavigateUri);
					if (u1.Scheme == Uri.UriSchemeMailto) {
						UM.TrySendFile (null, u1);
						e.Handled = true;
					} else if (u1.Scheme == "bsssend") {
						u1 = u1.ToScheme ("file");
						UM.TrySendFile (null, u1);
						e.Handled = true;
					} else if (u1.Scheme == "bsscreatesend") {
						u1 = u1.ToScheme ("file");
						UM.OpenWindowsFolder (u1, true);
						e.Handled = true;
				    } else if (e.Source is Frame) {
						// allow to navigate
					} else if (e.Source is WebBrowser) {
						// allow to navigate
					} else {
						UM.TrySendFile (null, u1);
						e.Handled = true;
					}
				}
			}
		}

	}

	/// <summary>
	/// An Editor gaining focus becomes the global ActiveEditor and tells its project editor; the
	/// MdiEditor host is excluded.
	/// </summary>
	void OnGotFocusEvent(object sender, RoutedEventArgs e)
	{
		if (this is MdiEditor) {
		} else if (this is Editor) {
			Editor.ActiveEditor = this as Editor;
			if (Editor.ActiveEditor.ProjectEditor != null) {
				Editor.ActiveEditor. ProjectEditor. OwnedEditorGotFocus (Editor.ActiveEditor);
			}
		}
		UpdateStatusBar();
		OnPaneGotFocus();
	}

	/// <summary>
	/// Only documents hosted in an MdiEditor show their location in the status bar; an empty string
	/// is shown for untitled documents.
	/// </summary>
	protected virtual void UpdateStatusBar()
	{
		if (Owner is MdiEditor) {
			if (CurrentUrl != null) {
				ExecContext.SetStatus (CurrentUrl.ToUIString());
			} else {
				ExecContext.SetStatus ("");
			}
		}
	}

	protected virtual void OnPaneGotFocus()
	{
	}

	//
	// Common Handlers
	//

	public IUrl HelpSystemSource { get; set; }
	public IUrl HelpSystemConvertedSource { get; set; }
	public bool ImportingHelpSystem { get; private set; }
	public Exception ImportingHelpSystemException { get; private set; }

	HelpSystem _mHelpSystem;
	HelpSystem _mLoadedHelpSystem;

	public HelpSystem HelpSystem {
		get {
			return _mHelpSystem;
		}
		set {
			
			_mHelpSystem = value;
		}
	}

	public string ContextHelpId {
		get {
			return Custom.GetContextHelpId(this);
		}
		set {
			Custom.SetContextHelpId(this, value);
		}
	}

	public HelpSystem LoadedHelpSystem {
		get {
			return _mLoadedHelpSystem;
		}
		protected set {
			_mLoadedHelpSystem = value;
		}
	}

	public HelpSystem RootHelpSystem {
		get {
			if (_mHelpSystem != null) {
				return _mHelpSystem;
			} else {
				return RootPane.HelpSystem;
			}
		}
	}

	/// <summary>
	/// Loads the help system from HelpSystemSource. A docx source is first converted in the
	/// background into a cached file, and the method re-runs itself as the end action once the
	/// conversion is done.
	/// </summary>
	public void InitializeHelpSystem()
	{
		int v;

		if (HelpSystemSource == null)
			return;
		if (HelpSystem == null) {
			if (HelpSystemSource.HasExtensionIn ("docx")) {
				// A failed earlier import falls back to a XamlHelpHelpSystem, so the pane still
				// gets a help system.
				if (ImportingHelpSystemException != null) {
					HelpSystem = new XamlHelpHelpSystem (this);
					ThingsToDispose.Add (HelpSystem);
					return;
				}
				v = 2;
				// The cache name combines the source name, a fixed number and the source's last
				// write time, so editing the source leads to a new conversion instead of reusing a
				// stale cache.
				var nname = HelpSystemSource.NameWithoutExtension + "_" + v + HelpSystemSource.GetLastWriteTime ().ToString (). ToFileName ();
				HelpSystemConvertedSource = Url.UserApplicationDataPath.AddFile (nname, FileExtensions.XamlCompressedHelp.DefaultExtension);
				var b = true;
				if (b && HelpSystemConvertedSource.DoesFileExist ()) {
					HelpSystemSource = HelpSystemConvertedSource;
				} else {
					// The import starts only when no other background job is running. When it
					// ends, InitializeHelpSystem runs again and finds either the converted file or
					// the stored import exception.
					if (BackgroundThread == null) {
						StartBackgroundThread (ImportHelpSystem, InitializeHelpSystem);
					}
					return;
				}
			}
		}
		HelpSystem = HelpSystem.Load (HelpSystemSource, this);
		ThingsToDispose.Add (HelpSystem);
	}

	/// <summary>
	/// Runs on the background thread. The importer is created by type name; on success the source
	/// points at the converted file, and on failure the exception is stored for the retry above.
	/// </summary>
	void ImportHelpSystem()
	{
		ImportingHelpSystem = true;
		try {
			try {
				var n = AssemblyHelpers.CreateObject<IHelpSystemImporter> ("BELRIDOR.DocSetLibrary.HelpSystemImporter");
				n.Import (HelpSystemSource, HelpSystemConvertedSource);
				HelpSystemSource = HelpSystemConvertedSource;
			} catch (Exception e) {
				ImportingHelpSystemException = e;
			}
		} finally {
			ImportingHelpSystem = false;
		}
	}

	/// <summary>
	/// F5 refreshes the pane unless a child control has already handled the key.
	/// </summary>
	protected override void OnPreviewKeyDown(KeyEventArgs e)
	{
		base.OnPreviewKeyDown(e);
		if (e.Handled)
			return;
		if (e.Key == Key.F5) {
			e.Handled = true;
			new ViewRefreshCommand().ExecuteOn(this);
		}
	}

	public bool OpenWasCanceled { get; private set; }

	protected virtual void OnOpenedCore ()
	{
		OnOpened();
	}

	protected virtual void OnAfterOpenedCore()
	{
		OnAfterOpened();
	}

	protected virtual void OnAfterOpened()
	{
	}

	protected virtual void OnOpened ()
	{
	}

	/// <summary>
	/// Help and app packages of certain types, opened without an explicit OpenAs, go to a modal
	/// help browser, and null tells OpenFile that the URL was handled. Other URLs pass to the
	/// HandleUrl hook.
	/// </summary>
	protected IUrl HandleUrlCore (IUrl url)
	{
		if (url == null)
			return url;

		// These two groups apply only under particular brandings; the later checks apply under
		// every branding.
		if (Branding.Name == BELRIDOR.FoundationLibrary.Brand.HelpBrowser || Branding.Name == BELRIDOR.FoundationLibrary.Brand.Xaml4Word) {
			if (url.OpenAs == null && url.HasExtensionIn (FileExtensions.Silverlight.Extensions)) {
				RunHelpSystem (url);
				return null;
			}
		}

		if (Branding.Name == BELRIDOR.FoundationLibrary.Brand.HelpBrowser || Branding.Name == BELRIDOR.FoundationLibrary.Brand.Droid4Word) {
			if (url.OpenAs == null && url.HasExtensionIn (FileExtensions.AndroidApp.Extensions)) {
				RunHelpSystem (url);
				return null;
			}
		}

		if (url.OpenAs == null && url.HasExtensionIn (FileExtensions.AndroidHelp.Extensions)) {
			RunHelpSystem (url);
			return null;
		}

		if (url.OpenAs == null && url.HasExtensionIn (FileExtensions.DotNetHelp.Extensions)) {
			RunHelpSystem (url);
			return null;
		}

		if (url.OpenAs == null && url.Name == FileExtensions.RoboHelp.ProjectFile) {
			RunHelpSystem (url);
			return null;
		}

		if (url.OpenAs == null && url.HasExtensionIn (FileExtensions.XamlHelp.Extensions)) {
			RunHelpSystem (url);
			return null;
		}

		return HandleUrl (url);
	}

	/// <summary>
	/// Runs a separate help browser editor modally with a fixed startup size, then closes it after
	/// the dialog returns.
	/// </summary>
	protected virtual void RunHelpSystem (IUrl url)
	{
		var q2 = new HelpBrowserMdiEditor();
		q2.EnableAutoOpenStartPage = false;
		q2.StartupUrl = url;
		q2.StartupSize = new Size(793, 597);
		System.Windows.Application.Current.RunDialog (this, q2);
		q2.Close();
	}

	protected virtual IUrl HandleUrl (IUrl url)
	{
		return url;
	}

	/// <summary>
	/// The whole open runs in a load scope, so control events raised while filling the pane are not
	/// synced back. OnAfterOpenedCore runs only after that scope ends, and only on success.
	/// </summary>
	public virtual void OpenFile (IUrl url, bool select)
	{
		var success = false;
		try {
			WithinLoading++;
			ShowNote = false;
			var u = url;
			var go = true;
			if (url != null) {
				// A null result from HandleUrlCore means the URL was handled elsewhere, so nothing
				// is opened.
				u = HandleUrlCore (url);
				go = (u != null);
			}
			if (go) {
				Pane p = null;
				try {
					Pane.DisableSelectPrimary ++;
					p = OpenFile0(u);
				} finally {
					Pane.DisableSelectPrimary--;
				}
				// A pane that still lacks CurrentUrl and is not the MDI host records the opened
				// URL together with its write time.
				if (p != null && !p.OpenWasCanceled) {
					if ((this is MdiEditor) == false && CurrentUrl == null)
						SetCurrentUrl (u);
					p.OnPaneLoadedAndDocked();
					// While the dock is loading a layout, the open-time actions (OnOpened,
					// bringing to front, focusing) are skipped, and success stays false.
					if (PaneContainer == null || Custom.GetInLoad(PaneContainer.PaneDock) == 0) {
						success = true;
						OnOpenedCore();
						if (WithinReloading == 0)
							p.BringToFront();
						if (select) {
							p.DelayedSelectPrimary (-1);
						}
					}
				}
			}
		} catch (Exception e) {
			// With EnableSafeOpen, a failure shows the Note, either with BadOpenNote or the
			// exception text, instead of throwing.
			if (EnableSafeOpen) {
				ShowNote = true;
				if (BadOpenNote != null) {
					NoteText = BadOpenNote;
				} else {
					if (url != null) {
						NoteText = e.ToLongString("Open File " + url.Name);
					} else {
						NoteText = e.ToLongString("Open File");
					}
				}
			} else {
				throw;
			}
		} finally {
			WithinLoading--;
		}
		if (success)
			OnAfterOpenedCore();
	}

	public bool HasExtensionIn (string exts)
	{
		if (CurrentUrl == null)
			return false;
		return CurrentUrl.HasExtensionIn(exts);
	}

	/// <summary>
	/// The write time is recorded with the URL so that later code can compare it with the file on
	/// disk.
	/// </summary>
	protected void SetCurrentUrl (IUrl url)
	{
		CurrentUrl = url;
		if (url != null) {
			CurrentUrlWriteTimeOnOpened = url.GetLastWriteTime();
		}
	}

	/// <summary>
	/// WithinReloading stops OpenFile from bringing the pane to the front. Errors are reported
	/// instead of thrown.
	/// </summary>
	protected void ReloadFile()
	{
		try {
			WithinReloading++;
			OpenFile (CurrentUrl, false);
		} catch (Exception e) {
			UM.ReportOpenableException ("Reload file", e);
		} finally {
			WithinReloading--;
		}
	}

	/// <summary>
	/// CurrentUrl is set before OpenFile1 runs so the loading code can use it; if loading throws,
	/// the previous URL is restored, when there was one.
	/// </summary>
	protected virtual Pane OpenFile0 (IUrl url)
	{
		var oldurl = CurrentUrl;
		OpenWasCanceled = false;
		try {
			CurrentUrl = url;
			// Files larger than 2,000,000 bytes load on a worker thread behind a non-closable
			// progress dialog. A dialog result other than true counts as a cancelled open and
			// returns null.
			if (EnableOpenWithProgress && url. TryGetByteSize() > 2000000) {
				var gd = new GenericDialog<ThreadProgressDialogPage>(InitMode.InitializeComponent);
				gd.Page.DialogType = DialogType.NonClosable;
				gd.Page.AutoClosePostThreadAction = true;
				gd.Page.ProgressBar.Visibility = Visibility.Visible;
				gd.Page.ActionBlock.FontWeight = FontWeights. Normal;
				gd.Page.ActionCaption = "Loading {0}".Fmt (url.Name).Ellipses ();
				gd.Page.ActionCaptionBody = "";
				gd.Page.ThreadActionName = "Open File {0}".Fmt (url.Name);
				gd.Page.ThreadAction = () => {
					OpenFile1(url);
				};
				var result = gd.Run (this);
				if (!result.IsTrue()) {
					OpenWasCanceled = true;
					return null;
				}
			} else {
				OpenFile1(url);
			}
			return this;
		} catch {
			if (oldurl != null) {
				CurrentUrl = oldurl;
			}
			throw;
		}
	}

	/// <summary>
	/// Panes that open files override this; the base implementation throws NotSupportedException.
	/// </summary>
	protected virtual void OpenFile1 (IUrl url)
	{
		throw new NotSupportedException();
	}

	public int SelectionForPropertiesChangeCount { get; set; }

	public virtual bool HasProperties {
		get {
			return false;
		}
	}

	public bool HasDocumentProperties { get; set; }

	public virtual object SelectionForProperties {
		get {
			return null;
		}
	}

	public virtual void LoadSelectionPropertyPages (PropertiesPane pane)
	{
	}

	public virtual void LoadDocumentPropertyPages (PropertiesPane pane)
	{
	}

	public ProgressBar ConsoleOverallProgressBar { get; set; }
	public ProgressBar ConsoleProgressBar { get; set; }
	public ProgressBar ConsoleSecondaryProgressBar { get; set; }

	public void IncOverallProgress(int d)
	{
		if (ConsoleOverallProgressBar != null) {
			ConsoleOverallProgressBar.Value += d;
		}
	}

	public void IncProgress(int d)
	{
		if (ConsoleProgressBar != null) {
			ConsoleProgressBar.Value += d;
		}
	}

	public void IncSecondaryProgress(int d)
	{
		if (ConsoleSecondaryProgressBar != null) {
			ConsoleSecondaryProgressBar.Value += d;
		}
	}

	/// <summary>
	/// A value of -1 switches the bar to indeterminate mode. Example: SetProgress(-1, 100) shows an
	/// indeterminate bar, while SetProgress(30, 100) shows 30 percent.
	/// </summary>
	public void SetProgress(int v, int max)
	{
		if (ConsoleProgressBar != null) {
			ConsoleProgressBar.IsIndeterminate = (v == -1);
			ConsoleProgressBar.Maximum = max;
			ConsoleProgressBar.Value = v;
		}
	}

	public void SetSecondaryProgress(int v, int max)
	{
		if (ConsoleSecondaryProgressBar != null) {
			ConsoleSecondaryProgressBar.IsIndeterminate = (v == -1);
			ConsoleSecondaryProgressBar.Maximum = max;
			ConsoleSecondaryProgressBar.Value = v;
		}
	}

	public void SetOverallProgress(int v, int max)
	{
		if (ConsoleOverallProgressBar != null) {
			ConsoleOverallProgressBar.IsIndeterminate = (v == -1);
			ConsoleOverallProgressBar.Maximum = max;
			ConsoleOverallProgressBar.Value = v;
		}
	}

	public bool EnableCompileOnLoad { get; set; }
	public bool HasCompiledContent { get; set; }

	/// <summary>
	/// Collects the pane and its ancestors that implement IVariableSource, then compiles the pane's
	/// content against them.
	/// </summary>
	public void CompileContent()
	{
		HasCompiledContent = true;
		var c = new XamlCompiler ();
		foreach (var x in this.EnumerateParentsAndSelf<IVariableSource>()) {
			c.VariableSources. Add (x);
		}
		c.Compile (this);
	}

	/// <summary>
	/// Resolves the Command:, HyperlinkedCommand: and short C: and HC: variables. The command path
	/// is taken with ToEndFrom(':') and trimmed, then created by reflection. Any other name returns
	/// null, so other variable sources can answer.
	/// </summary>
	public virtual object LookupVariable (string name)
	{
		if (name.StartsWith ("Command:") || name.StartsWith ("HyperlinkedCommand:") || name.StartsWith ("C:") || name.StartsWith ("HC:")) {
			var cpath = name. ToEndFrom (':'). Trim();
			var c = AssemblyHelpers.TryCreateObject<Command>(cpath);
			if (c != null) {
				c.Owner = this;
				// Hyperlink forms get a command binding on this pane, which lets the hyperlink's
				// CanExecute and Execute reach the command, plus an optional icon and the command
				// text. The plain forms become an inline toolbar containing the command's button.
				if (name.StartsWith ("HyperlinkedCommand:") || name.StartsWith ("HC:")) {
					var hl = new Hyperlink();
					hl.Command = c;
					hl.CommandTarget = this;
					var cb = new CommandBinding (c, Command.OnExecute, Command.OnCanExecute);
					CommandBindings.Add (cb);
					if (c.ImageSource != null) {
						var iuc = new InlineUIContainer();
						hl.Inlines.Add (iuc);
						var img = new Image();
						img.SnapsToDevicePixels = true;
						iuc.Child = img;
						img.Stretch = System.Windows.Media.Stretch.None;
						img.Source = c.ImageSource;
						img.Margin = new Thickness (0, 0, 4, 0);
					}
					var run = new Run (c.Text);
					hl.Inlines.Add (run);
					return hl;
				} else {
					CustomToolBar tb = new CustomToolBar();
					tb.SnapsToDevicePixels = true;
					c.AddTo (tb, this);
					var iuc = new InlineUIContainer(tb);
					return iuc;
				}
			} else {
				// An unknown command renders as red inline text naming the path, rather than
				// failing the compile.
				return new Span() { Foreground = Brushes.Red, Inlines = { new Run ("Unknown command: {0}".Fmt (cpath)) } };
			}
		}
		return  null;
	}

	public event RoutedEventHandler PanelClosed {
		add {
			AddHandler (PanelClosedEvent, value);
		}
		remove {
			RemoveHandler (PanelClosedEvent, value);
		}
	}


	public CounterLock WithinSilentClose;

	/// <summary>
	/// The WithinSilentClose counter stays raised for the close, so code that checks it can skip
	/// prompts; the finally restores it even if closing throws.
	/// </summary>
	public bool BeginSilentClose()
	{
		try {
			WithinSilentClose++;
			return BeginClose();
		} finally {
			WithinSilentClose--;
		}
	}

	/// <summary>
	/// Returns false when a pinned pane is only hidden, when ConfirmCanClose refuses, or when a
	/// modal window closing with a true result fails AcceptInputCore. Otherwise the pane is closed.
	/// </summary>
	public bool BeginClose()
	{
		if (PaneContainer != null) {
			if (PaneContainer.IsPinned) {
				PaneContainer.Hide();
				return false;
			}
		}
		var ccl = ConfirmCanClose();
		if (!ccl)
			return false;
		if (CustomWindow != null) {
			if (CustomWindow.IsModal) {
				if (CustomWindow.DialogResult != null) {
					if (CustomWindow.DialogResult.Value) {
						var accept = AcceptInputCore();
						if (!accept) {
							return false;
						}
					}
				}
			}
		}
		Pane np = null;
		// In an MDI container, the last other pane in the container's order is chosen to receive
		// focus after this one closes, except while the MdiEditor itself is closing.
		if (MdiEditor != null && MdiEditor.WithinClosing == 0 && ParentPaneContainer != null && ParentPaneContainer.ContainerStyle == PaneContainerStyle.Mdi) {
			foreach (var x in ParentPaneContainer.Subpanes.Reverse ()) {
				if (x != this) {
					np = x;
					break;
				}
			}
		}
		// Focus selection is disabled during Close so teardown does not move focus. The neighbour
		// is then focused after a delay.
		try {
			DisableSelectPrimary++;
			Close();
		} finally {
			DisableSelectPrimary--;
		}
		if (np != null) {
			np.DelayedSelectPrimary (-1);
			return true;
		}
		return true;
	}

	/// <summary>
	/// Validation runs only when the pane's modal window is closing with a true DialogResult; every
	/// other close is allowed.
	/// </summary>
	public virtual bool ConfirmCanClose()
	{
		if (CustomWindow != null) {
			if (CustomWindow.IsModal) {
				if (CustomWindow.DialogResult != null) {
					if (CustomWindow.DialogResult.Value) {
						return ValidateInputCore();
					}
				}
			}
		}
		return true;
	}

	public static readonly RoutedEvent PanelClosedEvent = EventManager.RegisterRoutedEvent("PanelClosedEvent", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (Pane));

	/// <summary>
	/// Raised from Close before the pane is detached, so bubbling handlers on its ancestors still
	/// receive it.
	/// </summary>
	void RaisePanelClosedEvent()
	{
		var args = new RoutedEventArgs (PanelClosedEvent);
		this.RaiseEvent(args);
	}
}
} // BELRIDOR.AppLibrary
