/*
 * A bottom-docked pane keeping named OutputTextBox logs, with each log's title held in a second
 * dictionary under the same name. Log forwards an entry to the box registered under that name and
 * drops entries for names that were never registered.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    using FL = FoundationLibrary;
    public class ErrorListPane : Pane
    {
        Dictionary<string, OutputTextBox> _mLogs = new Dictionary<string, OutputTextBox>();
        Dictionary<string, string> _mLogTitles = new Dictionary<string, string>();

        public ErrorListPane()
        {
            DesiredDock = PaneDockStyle.Bottom;
            Title = "Error List";
            this.Name=PaneNames.ErrorListPaneName;
            EnableAutoFocus = false;
        }
        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        public OutputTextBox GetLog(string name)
        {
            OutputTextBox log;
            if (_mLogs.TryGetValue(name, out log))
                return log;
            return null;
        }
        /// <summary>
        /// The first registration of a name wins: a repeated name keeps its existing box and title,
        /// so entries already logged there are not lost.
        /// </summary>
        public void RegisterLog(string name, string title)
        {
            if (_mLogs.ContainsKey(name))
                return;
            var log = new OutputTextBox();
            _mLogs[name] = log;
            _mLogTitles[name] = title;
        }
        public virtual void Log(string tab, FL.LogEntry e)
        {
            var log = GetLog(tab);
            if (log != null)
                log.Log(e);
        }
    }
}
