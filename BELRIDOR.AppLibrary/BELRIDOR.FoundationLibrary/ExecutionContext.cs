/*
 * Routes status text, progress updates and log output from working code to display targets,
 * running each target call through Dispatcher.Invoke on a dispatcher chosen per call. Each target
 * is resolved again on every call: a preset property wins, then the owner's own IConsole targets,
 * then the owner cast straight to the target interface. Exceptions raised by the targets or by
 * Invoke are caught, so display failures do not interrupt the caller. Log methods fall back to
 * System.Console when no log target resolves. Abort checks combine the thread's abort state, the
 * Abort flag and the owner's CheckAborted, the last one run on the dispatcher.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using System.Windows;


namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// Execution context that forwards status, progress and log output
    /// to the owner or to preset targets on their dispatcher.
    /// (Calls go through Dispatcher.Invoke(Delegate, ...), which Mono's WindowsBase has too.)
    /// </summary>
    public class ExecContext : IConsole, IConsoleLog
    {
        #region IConsoleStatusBar Members
        /// <summary>
        /// Does nothing when no status bar resolves, and catches any exception from Invoke or from
        /// the status bar; the other status and progress methods follow the same check, Invoke and
        /// catch pattern.
        /// </summary>
        public void PopOverallStatus()
        {
            if (ConsoleStatusBar != null)
            {
                try
                {
                    // Invoke blocks the calling thread until the lambda has run on the
                    // dispatcher's thread; ConsoleStatusBar is read again inside the lambda, so
                    // the target is resolved a second time on that thread.
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.PopOverallStatus()));
                }
                catch (Exception) { }
            }
        }

        public void PopSecondaryStatus()
        {
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.PopSecondaryStatus()));
                }
                catch (Exception) { }
            }
        }

        public void PopStatus()
        {
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.PopStatus()));
                }
                catch (Exception) { }
            }
        }

        public void PushOverallStatus(string message)
        {
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.PushOverallStatus(message)));
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// string.Format runs only when args has at least one element, so a format with braces and
        /// no arguments is passed on unchanged: PushOverallStatus("{0} of {1}", 3, 10) pushes "3 of
        /// 10", while a call with just "{x}" binds to the single-string overload and pushes "{x}"
        /// as is.
        /// </summary>
        public void PushOverallStatus(string format, params object[] args)
        {
            string message = format;
            if (args != null && args.Length > 0)
                message = string.Format(format, args);
            PushOverallStatus(message);
        }

        public void PushSecondaryStatus(string message)
        {
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.PushSecondaryStatus(message)));
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Same formatting rule as the overall overload, but it calls the status bar itself rather
        /// than going through PushSecondaryStatus(string); the result is the same.
        /// </summary>
        public void PushSecondaryStatus(string format, params object[] args)
        {
            string message = format;
            if (args != null && args.Length > 0)
                message = string.Format(format, args);
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.PushSecondaryStatus(message)));
                }
                catch (Exception) { }
            }
        }

        public void PushStatus(string format, params object[] args)
        {
            string message = format;
            if (args != null && args.Length > 0)
                message = string.Format(format, args);
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.PushStatus(message)));
                }
                catch (Exception) { }
            }
        }

        public void PushStatus(string message)
        {
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.PushStatus(message)));
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Formats under the same rule, then delegates to the single-string overload for the null
        /// check and dispatch.
        /// </summary>
        public void SetOverallStatus(string format, params object[] args)
        {
            string message = format;
            if (args != null && args.Length > 0)
                message = string.Format(format, args);
            SetOverallStatus(message);
        }

        public void SetOverallStatus(string message)
        {
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.SetOverallStatus(message)));
                }
                catch (Exception) { }
            }
        }

        public void SetSecondaryStatus(string message)
        {
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.SetSecondaryStatus(message)));
                }
                catch (Exception) { }
            }
        }

        public void SetSecondaryStatus(string format, params object[] args)
        {
            string message = format;
            if (args != null && args.Length > 0)
                message = string.Format(format, args);
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.SetSecondaryStatus(message)));
                }
                catch (Exception) { }
            }
        }

        public void SetStatus(string message)
        {
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.SetStatus(message)));
                }
                catch (Exception) { }
            }
        }

        public void SetStatus(string format, params object[] args)
        {
            string message = format;
            if (args != null && args.Length > 0)
                message = string.Format(format, args);
            if (ConsoleStatusBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleStatusBar.SetStatus(message)));
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region IConsoleProgressBar Members
        /// <summary>
        /// Calls GlobalVariables.SlowDown() before forwarding, as IncSecondaryProgress does and
        /// IncProgress does not; d is passed through unchanged, so zero and negative steps reach
        /// the progress bar as given.
        /// </summary>
        public void IncOverallProgress(int d)
        {
            GlobalVariables.SlowDown();

            if (ConsoleProgressBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleProgressBar.IncOverallProgress(d)));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Shorthand for a step of 1 through IncProgress(int).
        /// </summary>
        public void IncProgress()
        {
            IncProgress(1);
        }

        public void IncProgress(int d)
        {
            if (ConsoleProgressBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleProgressBar.IncProgress(d)));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Calls GlobalVariables.SlowDown() first, as IncOverallProgress does.
        /// </summary>
        public void IncSecondaryProgress(int d)
        {
            GlobalVariables.SlowDown();

            if (ConsoleProgressBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleProgressBar.IncSecondaryProgress(d)));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Invokes through ConsoleProgressBar.Dispatcher instead of the Dispatcher property, so
        /// this update runs on the progress bar's own dispatcher even when a preset or owner
        /// dispatcher is a different one.
        /// </summary>
        public void SetProgress(int v, int max)
        {
            if (ConsoleProgressBar != null)
            {
                try
                {
                    ConsoleProgressBar.Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleProgressBar.SetProgress(v, max)));
                }
                catch (Exception) { }
            }
        }

        public void SetSecondaryProgress(int v, int max)
        {
            if (ConsoleProgressBar != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleProgressBar.SetSecondaryProgress(v, max)));
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        #region IConsoleLog Members
        /// <summary>
        /// Fixed tab names that the Log helpers pass to the log target; ExceptionLogName maps to
        /// the "Error" tab.
        /// </summary>
        public static string StandardLogName { get { return "Standard"; } }
        public static string DebugLogName { get { return "Debug"; } }
        public static string TraceLogName { get { return "Trace"; } }
        public static string ExceptionLogName { get { return "Error"; } }
        public static string WarningLogName { get { return "Warning"; } }

        /// <summary>
        /// EnableTracing gates only the LogTrace methods; Silent stops ClearLog, IndentLog and both
        /// Log overloads, and through them every helper that calls Log, but the LogException
        /// overloads do not check it.
        /// </summary>
        public bool EnableTracing { get; set; }
        public bool Silent { get; set; }

        /// <summary>
        /// With no log target resolved, the fallback clears the process console instead; Silent
        /// makes the whole call a no-op.
        /// </summary>
        public void ClearLog(string tab)
        {
            if (Silent) return;

            if (ConsoleLog != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleLog.ClearLog(tab)));
                }
                catch (Exception) { }
            }
            else
            {
                Console.Clear();
            }
        }

        /// <summary>
        /// Has no console fallback: without a log target the indent request is dropped, and dx is
        /// forwarded unchanged.
        /// </summary>
        public void IndentLog(string tab, int dx)
        {
            if (Silent) return;

            if (ConsoleLog != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleLog.IndentLog(tab, dx)));
                }
                catch (Exception) { }
            }
        }

        public void IndentStandardLog(int dx)
        {
            IndentLog(StandardLogName, dx);
        }

        /// <summary>
        /// The message is format as given unless args has elements, is then passed through
        /// AssureNewlineChar when assureNewline is true, and is wrapped in a LogEntry for the log
        /// target; for example Log("Standard", "{0} files", true, 5) formats "5 files" before the
        /// newline step.
        /// </summary>
        public void Log(string tab, string format, bool assureNewline, params object[] args)
        {
            if (Silent) return;

            string message;
            message = format;
            if (args != null && args.Length > 0)
                message = string.Format(format, args);
            if (assureNewline)
                message = message.AssureNewlineChar();
            LogEntry le = new LogEntry(message);
            if (ConsoleLog != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleLog.Log(tab, le)));
                }
                catch (Exception) { }
            }
            else
            {
                // Write adds no line break of its own, so whether console output ends a line
                // depends on assureNewline.
                Console.Write(message);
            }
        }

        /// <summary>
        /// Sends the entry as given; the console fallback writes le.ToString() with WriteLine, so
        /// each entry ends its own line.
        /// </summary>
        public void Log(string tab, LogEntry le)
        {
            if (Silent) return;

            if (ConsoleLog != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleLog.Log(tab, le)));
                }
                catch (Exception) { }
            }
            else
            {
                Console.WriteLine(le.ToString());
            }
        }

        public void LogDebug(string tab, LogEntry le)
        {
            Log(StandardLogName, le);
        }

        public void LogDebug(string format, params object[] args)
        {
            Log(DebugLogName, format, false, args);
        }

        public void LogDebugLine(string format, params object[] args)
        {
            Log(DebugLogName, format, true, args);
        }

        /// <summary>
        /// Here AssureNewlineChar is applied to the format before string.Format, the reverse of
        /// Log's order, and the entry is then sent to the "Error" tab whatever Silent says.
        /// </summary>
        public void LogException(string format, params object[] args)
        {
            string message = format.AssureNewlineChar();
            if (args != null && args.Length > 0)
                message = string.Format(message, args);
            LogEntry le = new LogEntry(message);
            LogException(le);
        }

        /// <summary>
        /// Rewrites le.Message through AssureNewlineChar before dispatch, so entries built
        /// elsewhere also get the newline step on the exception tab.
        /// </summary>
        public void LogException(LogEntry le)
        {
            le.Message = le.Message.AssureNewlineChar();
            if (ConsoleLog != null)
            {
                try
                {
                    Dispatcher.Invoke((Delegate)new System.Action(() => ConsoleLog.Log(ExceptionLogName, le)));
                }
                catch (Exception) { }
            }
            else
            {
                Console.WriteLine(le.ToString());
            }
        }

        public void LogStandard(string format, params object[] args)
        {
            Log(StandardLogName, format, false, args);
        }

        public void LogStandard(string tab, LogEntry le)
        {
            Log(StandardLogName, le);
        }

        public void LogStandardLine(string format, params object[] args)
        {
            Log(StandardLogName, format, true, args);
        }

        public void LogWarningLine(string format, params object[] args)
        {
            Log(WarningLogName, format, true, args);
        }

        /// <summary>
        /// The trace helpers have no effect unless EnableTracing is true; when enabled they still
        /// obey Silent through Log.
        /// </summary>
        public void LogTrace(string format, params object[] args)
        {
            if (EnableTracing)
                Log(TraceLogName, format, false, args);
        }

        public void LogTrace(string tab, LogEntry le)
        {
            if (EnableTracing)
                Log(TraceLogName, le);
        }

        public void LogTraceLine(string format, params object[] args)
        {
            if (EnableTracing)
                Log(TraceLogName, format, true, args);
        }
        #endregion

        #region Event Source
        /// <summary>
        /// Writes only when Environment.UserDomainName contains GlobalVariables.CompanyShort,
        /// compared case-sensitively by string.Contains; otherwise it returns without doing
        /// anything.
        /// </summary>
        public void AddToCompanyInternalEventLog(string message)
        {
            if (!Environment.UserDomainName.Contains(GlobalVariables.CompanyShort))
                return;

            // A separate source, ProgramTitle followed by " Internal", is created on first use
            // under the log named by GlobalVariables.Company; any failure in creating or writing
            // is caught and dropped.
            string logSource = GlobalVariables.ProgramTitle + " Internal";
            try
            {
                if (!System.Diagnostics.EventLog.SourceExists(logSource))
                    System.Diagnostics.EventLog.CreateEventSource(logSource, GlobalVariables.Company);

                System.Diagnostics.EventLog.WriteEntry(logSource, message);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same create-source-then-write steps, with ProgramTitle as the source; a failure is
        /// reported through Trace.WriteLine rather than dropped without a trace.
        /// </summary>
        public void AddToEventLog(string message)
        {
            try
            {
                if (!System.Diagnostics.EventLog.SourceExists(GlobalVariables.ProgramTitle))
                    System.Diagnostics.EventLog.CreateEventSource(GlobalVariables.ProgramTitle, GlobalVariables.Company);

                System.Diagnostics.EventLog.WriteEntry(GlobalVariables.ProgramTitle, message);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception: " + e.Message);
            }
        }

        /// <summary>
        /// string.Format always runs here, even with an empty args array, so literal braces in
        /// message must be doubled as {{ and }}, and a FormatException is raised outside the try in
        /// AddToEventLog(string).
        /// </summary>
        public void AddToEventLog(string message, params object[] args)
        {
            AddToEventLog(string.Format(message, args));
        }
        #endregion

        #region IConsole Members

        /// <summary>
        /// Owner is first tried as an IConsole, whose own targets and dispatcher are then used;
        /// failing that, it is cast straight to each target interface.
        /// </summary>
        public object Owner { get; set; }

        public Exception LastException { get; set; }

        /// <summary>
        /// Once set, CheckAborted and ThrowOnAborted report an abort without asking the owner.
        /// </summary>
        public bool Abort { get; set; }

        public BackgroundWorker BackgroundWorker { get; set; }
        public Thread BackgroundThread { get; set; }

        // preset properties
        public IConsoleLog PresetLog { get; set; }
        /// <summary>
        /// Presets take priority over anything the owner supplies, property by property.
        /// </summary>
        public IConsoleProgressBar PresetProgressBar { get; set; }
        public IConsoleStatusBar PresetStatusBar { get; set; }
        /// <summary>
        /// When set, this is returned by Dispatcher ahead of every other source.
        /// </summary>
        public Dispatcher PresetDispatcher { get; set; }
        #endregion

        #region functional extract
        /// <summary>
        /// This is just for safely casting the owner
        /// </summary>
        public IConsole OwnerConsole { get { return Owner as IConsole; } }

        /// <summary>
        /// Dispatcher is preset, from the owner, from the preset log or progress bar, or the current one
        /// </summary>
        public Dispatcher Dispatcher
        {
            // Order: PresetDispatcher, the owner console's dispatcher, the preset log's or the
            // preset progress bar's dispatcher when they are DispatcherObjects, and finally
            // Dispatcher.CurrentDispatcher; with that last fallback Invoke runs the call on the
            // caller's own thread.
            get
            {
                if (PresetDispatcher != null)
                    return PresetDispatcher;

                if (OwnerConsole != null)
                    return OwnerConsole.Dispatcher;

                if (PresetLog is DispatcherObject)
                    return (PresetLog as DispatcherObject).Dispatcher;

                if (PresetProgressBar is DispatcherObject)
                    return (PresetProgressBar as DispatcherObject).Dispatcher;

                return Dispatcher.CurrentDispatcher;
            }
        }

        /// <summary>
        /// IConsoleLog can be preset or from the owner
        /// </summary>
        public IConsoleLog ConsoleLog
        {
            // When the owner is an IConsole its ConsoleLog is returned even if null, and the plain
            // Owner cast is then not tried.
            get
            {
                if (PresetLog != null)
                    return PresetLog;

                if (OwnerConsole != null)
                    return OwnerConsole.ConsoleLog;

                return Owner as IConsoleLog;
            }
        }

        /// <summary>
        /// IConsoleProgress bar can be preset or from owner
        /// </summary>
        public IConsoleProgressBar ConsoleProgressBar
        {
            get
            {
                if (PresetProgressBar != null)
                    return PresetProgressBar;

                if (OwnerConsole != null)
                    return OwnerConsole.ConsoleProgressBar;

                return Owner as IConsoleProgressBar;
            }
        }

        /// <summary>
        /// IConsoleStatus bar can be preset or from owner
        /// </summary>
        public IConsoleStatusBar ConsoleStatusBar
        {
            // Resolved like ConsoleLog; a preset status bar plays no part in choosing the
            // dispatcher, so it is driven on whichever dispatcher the other sources give.
            get
            {
                if (PresetStatusBar != null)
                    return PresetStatusBar;

                if (OwnerConsole != null)
                    return OwnerConsole.ConsoleStatusBar;

                return Owner as IConsoleStatusBar;
            }
        }


        /// <summary>
        /// Since we may be thrown a nonexecution context exception.
        /// </summary>
        public string LastExceptionString
        {
            // Returns the message of LastException, or an empty string when none is recorded.
            get
            {
                if (LastException != null)
                    return LastException.Message;

                return "";
            }
        }


        #endregion


        #region constructors
        /// <summary>
        /// Null owner
        /// </summary>
        public ExecContext() { }

        /// <summary>
        /// Make execution context with the given owner
        /// </summary>
        /// <param name="c"></param>
        public ExecContext(object c)
        {
            // Only the owner is set; all presets stay null, so targets and dispatcher come from
            // the owner or the current thread.
            Owner = c;
        }

        /// <summary>
        /// Make equivalent execution context
        /// </summary>
        /// <param name="le"></param>
        public ExecContext(ExecContext le)
        {
            // Copies the resolved Dispatcher into PresetDispatcher, fixing the copy to the
            // dispatcher the source resolves now, for example the constructing thread's
            // CurrentDispatcher when nothing else is set.
            this.Owner = le.Owner;
            this.PresetDispatcher = le.Dispatcher;
            this.PresetLog = le.PresetLog;
            this.PresetProgressBar = le.PresetProgressBar;
            this.PresetStatusBar = le.PresetStatusBar;
            // Abort, LastException, BackgroundWorker and BackgroundThread are not copied, so a
            // copy starts with Abort false.
            this.Silent = le.Silent;
            this.EnableTracing = le.EnableTracing;
        }

        #endregion

        #region Abort
        /// <summary>
        /// Soft check whether aborted or not.
        /// </summary>
        /// <returns></returns>
        public bool CheckAborted()
        {
            // The local checks come first, so an abort already requested returns before
            // GlobalVariables.SlowDown() runs or the dispatcher is called.
            if (Thread.CurrentThread.ThreadState == System.Threading.ThreadState.AbortRequested)
                return true;

            if (Abort)
                return true;

            GlobalVariables.SlowDown();
            
            if (OwnerConsole == null)
                return false;

            bool aborted;
            try
            {
                // Asks the owner on the dispatcher and unboxes the object Invoke returns to bool;
                // any exception counts as not aborted, so a failing check lets the work go on.
                aborted = (bool)Dispatcher.Invoke((Delegate)new Func<bool>(() => { return OwnerConsole.CheckAborted(); }));
            }
            catch (Exception)
            {
                aborted = false;
            };
            return aborted;
       }

        /// <summary>
        /// Throws exception 
        /// </summary>
        public void ThrowOnAborted()
        {
            // Same order of checks as CheckAborted, but an abort is signalled by throwing
            // UserAbortedException instead of returning true.
            if(Thread.CurrentThread.ThreadState == System.Threading.ThreadState.AbortRequested)
                throw new UserAbortedException();
            
            if (Abort)
                throw new UserAbortedException();

            GlobalVariables.SlowDown();
            if (OwnerConsole == null)
                return;

            bool aborted = false;
            try
            {
                aborted = (bool)Dispatcher.Invoke((Delegate)new Func<bool>(() => { return OwnerConsole.CheckAborted(); }));
            }
            catch (Exception e)
            {
                // The failure is stored for LastExceptionString while aborted stays false, so no
                // exception is thrown and the work continues.
                LastException = e;

            };

            if (aborted)
            {
                throw new UserAbortedException();
            }
        }
        #endregion
    }
}
