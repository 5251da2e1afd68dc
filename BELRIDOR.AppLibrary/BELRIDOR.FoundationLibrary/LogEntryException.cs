/*
 * Exception that carries a LogEntry and uses that entry's ToString() as its message; passing a
 * null entry throws NullReferenceException.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
    public class LogEntryException : Exception
    {
        public LogEntry LogEntry
        {
            get;
            set;
        }

        public LogEntryException(LogEntry e)
            : base(e.ToString())
        {
            this.LogEntry = e;
        }
    }
}
