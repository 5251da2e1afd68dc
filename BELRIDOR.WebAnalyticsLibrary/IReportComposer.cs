/*
 * Contract for a disposable controller that builds a report through ComposeReport and exposes the
 * generated tables, a bad-table count, a ComposeTime span and its DataFeed.
 */
using System;
using System.Collections.Generic;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public interface IReportComposer : IController, IDisposable
    {
        void ComposeReport();

        int BadTableCount { get; }
        IEnumerable<ReportTable> GeneratedTables { get; }
        TimeSpan ComposeTime { get; }

        DataFeed DataFeed { get; }
    }
}
