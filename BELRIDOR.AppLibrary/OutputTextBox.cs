/*
 * A read-only text box used as an append-only console log. Each entry is turned into text,
 * indented by a running level and appended, and then the caret and scroll position are moved to
 * the end. The overloads taking a tab name ignore it, so one box acts as a single-tab log.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    using FL = FoundationLibrary;

    public class OutputTextBox : CustomTextBox, FL.IConsoleLog
    {
        /// <summary>
        /// Running indent level; IndentLog adds a delta, so IndentLog(2) followed by IndentLog(-2)
        /// restores the prior level.
        /// </summary>
        int _mIndent;

        public OutputTextBox()
        {
            MaxLength = Int32.MaxValue;
            TextWrapping = TextWrapping.WrapWithOverflow;
            BorderThickness = new Thickness(0);
            VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            IsUndoEnabled = false;
            IsReadOnly = true;
            VerticalAlignment = VerticalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        public virtual void ClearLog()
        {
            Text = "";
        }
        public virtual void IndentLog(int dc)
        {
            _mIndent += dc;
        }
        public virtual void Log(FL.LogEntry e)
        {
            var s0 = e.ToString();
            var s1 = s0.Indent(_mIndent);
            try
            {
                AppendText(s1);
                SelectionStart = Text.Length;
            }
            catch(OutOfMemoryException)
            {
                // When appending runs out of memory, the whole history is replaced by a notice and
                // the entry is appended after it, so logging carries on.
                Text = "Out memory, clearing log".Ellipses();
                AppendText(s1);
                SelectionStart = Text.Length;
            }
            ScrollToEnd();
            this.WaitForRender();
        }
        /// <summary>
        /// Appends raw text plus a newline, without the entry formatting or indent that Log
        /// applies.
        /// </summary>
        public void LogLine(string x)
        {
            var s = x + Environment.NewLine;
            AppendText(s);
            SelectionStart = Text.Length;
            ScrollToEnd();
            this.WaitForRender();
        }

        public virtual void ClearLog(string tab)
        {
            ClearLog();
        }
        public virtual void IndentLog(string tab, int dc)
        {
            IndentLog(dc);
        }
        public virtual void Log(string tab, FL.LogEntry e)
        {
            Log(e);
        }
    }
}
