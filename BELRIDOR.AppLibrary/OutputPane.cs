/*
 * Hosts several named output logs in one pane and shows one at a time. RegisterLog creates a text
 * box for each name and stores its display title. The first log registered becomes selected, and
 * SelectLog makes the chosen text box the pane content. The IConsoleLog methods send clear, indent
 * and log calls to the log with the given name and ignore names that are not registered. Log can
 * also copy entries into the standard log. A toolbar command lists the registered logs and
 * switches between them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
    public class OutputPane : Pane, IConsoleLog {
        /// <summary>
        /// Display titles, keyed by the same names as _mLogs.
        /// </summary>
        private Dictionary<string, string> _mLogTitles = new Dictionary<string, string>();
        private Dictionary<string, OutputTextBox> _mLogs = new Dictionary<string, OutputTextBox>();
        /// <summary>
        /// Name of the log whose text box is the pane content; null until the first log is
        /// registered.
        /// </summary>
        private string _mSelected;

        public bool CopyAllOutputToStandardLog { get; set; }

        #region Commands
        protected bool OnPaneOpenOutputPaneTabCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = true;
                if (cc.ItemsSelector != null) {
                    // The item list is built only while ChangeCount is still 0, so logs registered
                    // after that first build are not added to the list.
                    if (cc.Command.ChangeCount == 0) {
                        cc.Command.ChangeCount = 1;
                        cc.ItemsControl.Items.Clear();
                        foreach (string s in _mLogs.Keys) {
                            (new PaneOpenOutputPaneTabCommand(s, _mLogTitles[s])).AddTo(cc.Command);
                        }
                    }
                    // Each update marks the item for the selected log, so the list follows
                    // selection changes made elsewhere.
                    cc.Command.SelectItemWithArgument(SelectedLog);
                }
                return true;
            }
            // Running the command with a log name as its argument selects that log.
            if (cc.Command.StringArgument != null) {
                SelectLog(cc.Command.StringArgument);
            }
            return true;
        }
        public string SelectedLog {
            get { return _mSelected; }
            set {
                if (_mSelected == value) {
                    return;
                }
                // Assigning null leaves the selection unchanged, and SelectLog ignores a name that
                // is not registered.
                if (value != null) {
                    SelectLog(value);
                }
            }
        }
        public TextBox SelectedTextBox {
            get {
                if (SelectedLog == null) {
                    return null;
                }
                return _mLogs[SelectedLog];
            }
        }
        /// <summary>
        /// Focus goes to the visible log's text box when a log is selected, otherwise to the pane
        /// itself.
        /// </summary>
        public override object GetFirstResponder() {
            object first = SelectedTextBox;
            if (first != null) {
                return first;
            }
            return this;
        }
        public override bool OnCommand(CommandContext cc) {
            if (cc.Command is PaneOpenOutputPaneTabCommand) {
                return OnPaneOpenOutputPaneTabCommand(cc);
            }
            return base.OnCommand(cc);
        }
        #endregion

        #region Constructor
        public OutputPane() {
            DesiredDock = PaneDockStyle.Bottom;
            Title = "Messages";
            Name = PaneNames.OutputPaneName;
            EnableAutoFocus = false;
            ContextHelpId = "Messages_Window";
            VerticalAlignment = VerticalAlignment.Stretch;
        }
        #endregion
        protected override void InitializeComponent1() {
            base.InitializeComponent1();
            EnableToolBar = true;
        }
        /// <summary>
        /// The pane starts with no content; SelectLog later puts a log's text box there.
        /// </summary>
        protected override UIElement CreateContentControl() {
            return null;
        }
        protected override void InitializeToolBar(CustomToolBar item) {
            item.DisableItemLabels = true;
            (new PaneOpenOutputPaneTabCommand()).AddTo(item, this);
            (new EditClearAllCommand()).AddTo(item, this);
            (new EditSelectAllCommand()).AddTo(item, this);
        }
        public OutputTextBox GetLog(string name) {
            OutputTextBox o;
            if (_mLogs.TryGetValue(name, out o)) {
                return o;
            }
            return null;
        }
        /// <summary>
        /// Registering a name that already exists does nothing, so the first title and text box are
        /// kept.
        /// </summary>
        public void RegisterLog(string name, string title) {
            if (_mLogs.ContainsKey(name)) {
                return;
            }
            OutputTextBox o = new OutputTextBox();
            _mLogs[name] = o;
            _mLogTitles[name] = title;
            if (_mSelected == null) {
                SelectLog(name);
            }
        }
        public void SelectLog(string name) {
            OutputTextBox o;
            if (!_mLogs.TryGetValue(name, out o)) {
                return;
            }
            _mSelected = name;
            ContentControl = o;
        }
        #region IConsoleLog Members
        public virtual void ClearLog(string tab) {
            var o = GetLog(tab);
            if (o != null) {
                o.ClearLog();
            }
        }
        public virtual void IndentLog(string tab, int dc) {
            var o = GetLog(tab);
            if (o != null) {
                o.IndentLog(dc);
            }
        }
        public virtual void Log(string tab, LogEntry e) {
            var o = GetLog(tab);
            if (o != null) {
                o.Log(e);
            }
            // When CopyAllOutputToStandardLog is on, an entry sent to any other tab is also
            // written to the standard log; an entry sent to the standard log itself is written
            // only once.
            if ((tab != ExecContext.StandardLogName)&&(CopyAllOutputToStandardLog)) {
                o = GetLog(ExecContext.StandardLogName);
                if (o != null) {
                    o.Log(e);
                }
            }
        }
        #endregion
    }
}
