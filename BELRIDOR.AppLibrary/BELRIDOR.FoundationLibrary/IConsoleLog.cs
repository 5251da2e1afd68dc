/*
 * Logging contract keyed by a target string: append a LogEntry, clear the target, or shift its
 * indent by dx.
 */
using System.Windows.Threading;

namespace BELRIDOR.FoundationLibrary
{
  public interface IConsoleLog
  {
    void ClearLog(string target);
    void Log(string target, LogEntry e);
    void IndentLog(string target, int dx);
  }
}
