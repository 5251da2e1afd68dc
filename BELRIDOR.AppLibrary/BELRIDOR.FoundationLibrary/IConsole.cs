/*
 * Gathers log, status and progress access behind one console object that also logs itself, with
 * CheckAborted for polling cancellation.
 */
using System.Windows.Threading;

namespace BELRIDOR.FoundationLibrary
{
  public interface IConsole : IConsoleLog
  {
    Dispatcher Dispatcher { get; }
    IConsoleLog ConsoleLog { get; }
    IConsoleStatusBar ConsoleStatusBar { get; }
    IConsoleProgressBar ConsoleProgressBar { get; }
    bool CheckAborted();
  }
}
