/*
 * Reports a filter query that exceeded a length limit. It keeps the table name and the rejected
 * query, puts both into the message, and keeps the causing exception as the inner exception.
 */
using System;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class TooLongFilterException : Exception
    {
        public string Query { get; set; }
        public string TableName { get; set; }
        public TooLongFilterException(string tablename, string badquery, Exception ex)
            : base("Query filter too long. Max is 128 characters. Try the 'Use unsafe Category Filters' switch in the Settings tab. Table = {0}. Query = {1}".Fmt(tablename, badquery), ex)
        {
            TableName = tablename;
            Query = badquery;
        }
    }
}
