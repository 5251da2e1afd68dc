using System;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// One entry of a log (output, error list): the message, and the exception and the
    /// action that caused it when the entry reports a failure.
    /// </summary>
    public class LogEntry
    {
        public string Message { get; set; }
        public string LongMessage { get; set; }
        public Exception Exception { get; set; }
        public string Context { get; set; }
        public string ExceptionSource { get; set; }

        public LogEntry()
        {
        }

        public LogEntry(string message)
        {
            Message = message;
        }

        public override string ToString()
        {
            // Falls back from Message to LongMessage to the exception's message; an entry with
            // none of them gives an empty string rather than null.
            return Message ?? LongMessage ?? (Exception != null ? Exception.Message : "");
        }
    }
}
