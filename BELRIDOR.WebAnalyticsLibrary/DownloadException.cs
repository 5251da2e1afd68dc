/*
 * Wraps a failure met while downloading one table, keeping the table name and the query that
 * failed as properties and passing the caught exception on as the inner exception.
 */
using System;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using System.Windows.Threading;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class DownloadException : Exception
    {
        public string Query { get; set; }
        public string TableName { get; set; }

        public DownloadException(string tablename, string badquery, Exception ex) : base("Download exception for table {0} with query {1}".Fmt(tablename, badquery), ex)
        {
            TableName = tablename;
            Query = badquery;
        }
    }
}
