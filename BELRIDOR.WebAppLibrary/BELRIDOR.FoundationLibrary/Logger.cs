/*
 * An exception that carries a LogEntry and uses the entry's ToString text as its message.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
    //--------------------------------------------------------------------
    #region LogEntryException
    public class LogEntryException : Exception
    {
        LogEntry entry;

        public LogEntry LogEntry
        {
            get { return entry; }
            set { entry = value; }
        }

        /// <summary>
        /// e.ToString() runs in the base initializer, so a null e throws NullReferenceException
        /// before the body runs.
        /// </summary>
        public LogEntryException(LogEntry e)
            : base(e.ToString())
        {
            this.LogEntry = e;
        }
    }
    #endregion
    //--------------------------------------------------------------------
}
