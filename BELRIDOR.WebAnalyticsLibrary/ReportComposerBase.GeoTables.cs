/*
 * Builds analytics report tables for each configured location, going through continents, then
 * countries, regions and cities, and lastly a rest-of-world entry if IncludeROW is set. For each
 * location it takes the location's query from AnalyticsFile and adds the requested metrics, a
 * source filter, the over-time setting and the rest-of mode. It then downloads one table and, in
 * Period mode, adds a second date range to it. Every method is a lazy iterator, so nothing is
 * queried until the caller enumerates, and stopping early skips the remaining downloads.
 */
using System.Diagnostics.CodeAnalysis;
using System.Data;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using System.Linq;
using System.Collections.Generic;
using BELRIDOR.ChartLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public abstract partial class ReportComposerBase<T> : DisposableController, IVariableSource, IReportComposer where T : WebAnalyticsFile
    {
        #region Brought up from ReportComposer

        /// <summary>
        /// Yields the table's downloaded rows first, then its estimated rows, but only when the
        /// analytics file has ApplyStatistics set.
        /// </summary>
        private IEnumerable<DataRow> RowsWithEstimates(ReportTable table)
        {
            foreach (DataRow row in table.DataRows)
                yield return row;

            // This check runs only after every real row has been yielded, so a caller that stops
            // enumerating early never triggers estimate preparation.
            if (AnalyticsFile.ApplyStatistics)
            {
                // Estimates are prepared only when none are attached to the table yet; the loop
                // below reads table.EstimatedData straight after, so PrepareEstimatedData must
                // leave it non-null.
                if (table.EstimatedData == null)
                    PrepareEstimatedData(table);

                foreach (DataRow row in table.EstimatedData.DataRows)
                    yield return row;
            }
        }

        /// <summary>
        /// Yields one downloaded table per location, filtered to a single traffic medium. When
        /// metrics is null, each location query keeps the metrics it came with. The fourth argument
        /// to DownloadTable is the dimension name matching the location level, for example
        /// "ga:country" for the country loop.
        /// </summary>
        protected IEnumerable<ReportTable> SimpleTables(QueryMedium source, OverTime overtime, RestOfMode ropmode,
            IEnumerable<string> metrics)
        {
            foreach (string continentName in AnalyticsFile.Continents)
            {
                string reportTitle;

                QueryBuilder continentQuery = AnalyticsFile.GetContinentQuery(continentName);

                if (metrics != null)
                    continentQuery.SetMetrics(metrics);

                // The settings are applied in this order before the title is built, so the title
                // text reflects the query's final filters.
                continentQuery.SetMediumFilter(source);
                SetOverTime(continentQuery, overtime);
                SetRestOf(continentQuery, ropmode);
                // For a country the title becomes "Source: " plus the medium, " - " and the UI
                // geographic text of the country query's filters.
                reportTitle = "Source: {0} - {1}".Fmt(source, continentQuery.Filters.ToUIGeographicString());

                // The query is turned into a string only here, after every setting has been
                // applied, so any change made to the query afterwards would not reach the
                // download.
                var table = DownloadTable(continentQuery.ToString(), reportTitle, continentName, "ga:continent");
                // Only Period mode fetches a second date range into the same table; every other
                // OverTime value yields the single-range table as downloaded.
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
            foreach (string countryName in AnalyticsFile.Countries)
            {
                string reportTitle;

                QueryBuilder countryQuery = AnalyticsFile.GetCountryQuery(countryName);

                if (metrics != null)
                    countryQuery.SetMetrics(metrics);

                countryQuery.SetMediumFilter(source);
                SetOverTime(countryQuery, overtime);
                SetRestOf(countryQuery, ropmode);
                reportTitle = "Source: {0} - {1}".Fmt(source, countryQuery.Filters.ToUIGeographicString());

                var table = DownloadTable(countryQuery.ToString(), reportTitle, countryName, "ga:country");
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
            foreach (string regionName in AnalyticsFile.Regions)
            {
                string reportTitle;

                QueryBuilder regionQuery = AnalyticsFile.GetRegionQuery(regionName);

                if (metrics != null)
                    regionQuery.SetMetrics(metrics);

                regionQuery.SetMediumFilter(source);
                SetOverTime(regionQuery, overtime);
                SetRestOf(regionQuery, ropmode);
                reportTitle = "Source: {0} - {1}".Fmt(source, regionQuery.Filters.ToUIGeographicString());

                var table = DownloadTable(regionQuery.ToString(), reportTitle, regionName, "ga:region");
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
            foreach (string cityName in AnalyticsFile.Cities)
            {
                string reportTitle;

                QueryBuilder cityQuery = AnalyticsFile.GetCityQuery(cityName);

                if (metrics != null)
                    cityQuery.SetMetrics(metrics);

                cityQuery.SetMediumFilter(source);
                SetOverTime(cityQuery, overtime);
                SetRestOf(cityQuery, ropmode);
                reportTitle = "Source: {0} - {1}".Fmt(source, cityQuery.Filters.ToUIGeographicString());

                var table = DownloadTable(cityQuery.ToString(), reportTitle, cityName, "ga:city");
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
            // The rest-of-world entry comes last and only when IncludeROW is set. Its title uses
            // the literal "ROW" instead of filter text, and its dimension argument is null.
            if (AnalyticsFile.IncludeROW)
            {
                string reportTitle;

                QueryBuilder restQuery = AnalyticsFile.GetRestOfTheWorldQuery();

                if (metrics != null)
                    restQuery.SetMetrics(metrics);

                restQuery.SetMediumFilter(source);
                SetOverTime(restQuery, overtime);
                SetRestOf(restQuery, ropmode);
                reportTitle = "Source: {0} - {1}".Fmt(source, "ROW");

                var table = DownloadTable(restQuery.ToString(), reportTitle, "ROW", null);
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
        }

        /// <summary>
        /// Like SimpleTables, but the filter is taken from a whole QueryBuilder. Its Filters are
        /// added to each location query, and its Name appears in the title and is passed to
        /// DownloadTable in place of the dimension name.
        /// </summary>
        protected IEnumerable<ReportTable> MultiTables(
            QueryBuilder source, OverTime overtime, RestOfMode ropmode, IEnumerable<string> metrics)
        {
            // A null metrics argument becomes visits, time on site and pageviews, so in this
            // method every later metrics null check passes and each query gets explicit metrics.
            if (metrics == null)
                metrics = new[] {"ga:visits", "ga:timeOnSite", "ga:pageviews"};

            foreach (string continentName in AnalyticsFile.Continents)
            {
                string reportTitle;

                QueryBuilder continentQuery = AnalyticsFile.GetContinentQuery(continentName);

                if (metrics != null)
                    continentQuery.SetMetrics(metrics);

                // The source query's complete filter expression is added as text to the location
                // query.
                continentQuery.AddFilter(source.Filters.ToString());
                SetOverTime(continentQuery, overtime);
                SetRestOf(continentQuery, ropmode);
                // The third part of the title is the OverTime value's name put through
                // ToEndFrom('.').
                reportTitle = "Timer: {0} - {1} - {2}".Fmt(
                    source.Name, continentQuery.Filters.ToUIGeographicString(),
                    overtime.ToString().ToEndFrom('.'));

                // Unlike SimpleTables, the last argument is the source's Name for every location
                // level, including rest of world.
                var table = DownloadTable(continentQuery.ToString(), reportTitle, continentName, source.Name);
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
            foreach (string countryName in AnalyticsFile.Countries)
            {
                string reportTitle;

                QueryBuilder countryQuery = AnalyticsFile.GetCountryQuery(countryName);

                if (metrics != null)
                    countryQuery.SetMetrics(metrics);

                countryQuery.AddFilter(source.Filters.ToString());
                SetOverTime(countryQuery, overtime);
                SetRestOf(countryQuery, ropmode);
                reportTitle = "Timer: {0} - {1} - {2}".Fmt(source.Name,
                    countryQuery.Filters.ToUIGeographicString(), overtime.ToString().ToEndFrom('.'));

                var table = DownloadTable(countryQuery.ToString(), reportTitle, countryName, source.Name);
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
            foreach (string regionName in AnalyticsFile.Regions)
            {
                string reportTitle;

                QueryBuilder regionQuery = AnalyticsFile.GetRegionQuery(regionName);

                if (metrics != null)
                    regionQuery.SetMetrics(metrics);

                regionQuery.AddFilter(source.Filters.ToString());
                SetOverTime(regionQuery, overtime);
                SetRestOf(regionQuery, ropmode);
                reportTitle = "Timer: {0} - {1} - {2}".Fmt(source.Name,
                    regionQuery.Filters.ToUIGeographicString(), overtime.ToString().ToEndFrom('.'));

                var table = DownloadTable(regionQuery.ToString(), reportTitle, regionName, source.Name);
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
            foreach (string cityName in AnalyticsFile.Cities)
            {
                string reportTitle;

                QueryBuilder cityQuery = AnalyticsFile.GetCityQuery(cityName);

                if (metrics != null)
                    cityQuery.SetMetrics(metrics);

                cityQuery.AddFilter(source.Filters.ToString());
                SetOverTime(cityQuery, overtime);
                SetRestOf(cityQuery, ropmode);
                reportTitle = "Timer: {0} - {1} - {2}".Fmt(source.Name,
                    cityQuery.Filters.ToUIGeographicString(), overtime.ToString().ToEndFrom('.'));

                var table = DownloadTable(cityQuery.ToString(), reportTitle, cityName, source.Name);
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
            // The rest-of-world table is built the same way, with "ROW" as both its title location
            // and its location name.
            if (AnalyticsFile.IncludeROW)
            {
                string reportTitle;

                QueryBuilder restQuery = AnalyticsFile.GetRestOfTheWorldQuery();

                if (metrics != null)
                    restQuery.SetMetrics(metrics);

                restQuery.AddFilter(source.Filters.ToString());
                SetOverTime(restQuery, overtime);
                SetRestOf(restQuery, ropmode);
                reportTitle = "Timer: {0} - {1} - {2}".Fmt(source.Name, "ROW",
                    overtime.ToString().ToEndFrom('.'));

                var table = DownloadTable(restQuery.ToString(), reportTitle, "ROW", source.Name);
                if (overtime == OverTime.Period)
                    DownloadAndAddSecondaryDateRange(table);
                yield return table;
            }
        }

        /// <summary>
        /// Yields the location queries without downloading anything, in the same continent,
        /// country, region, city, rest-of-world order as the table builders. Each query's Name is
        /// set to its location and its Tag to the matching dimension name, so the caller can tell
        /// the level of each query without tracking which loop produced it.
        /// </summary>
        private IEnumerable<QueryBuilder> MasterQueries(bool materializeRegions = false)
        {
            foreach (string continentName in AnalyticsFile.Continents)
            {
                QueryBuilder continentQuery = AnalyticsFile.GetContinentQuery(continentName);
                continentQuery.Name = continentName;
                continentQuery.Tag = "ga:continent";
                yield return continentQuery;
            }
            foreach (string countryName in AnalyticsFile.Countries)
            {
                QueryBuilder countryQuery = AnalyticsFile.GetCountryQuery(countryName);
                countryQuery.Name = countryName;
                countryQuery.Tag = "ga:country";
                yield return countryQuery;
            }
            foreach (string regionName in AnalyticsFile.Regions)
            {
                QueryBuilder regionQuery = AnalyticsFile.GetRegionQuery(regionName);
                regionQuery.Name = regionName;
                regionQuery.Tag = "ga:region";
                yield return regionQuery;
            }
            foreach (string cityName in AnalyticsFile.Cities)
            {
                QueryBuilder cityQuery = AnalyticsFile.GetCityQuery(cityName);
                cityQuery.Name = cityName;
                cityQuery.Tag = "ga:city";
                yield return cityQuery;
            }
            // The rest-of-world query gets "ROW" as both Name and Tag, so a caller that looks at
            // Tag sees "ROW" here rather than a dimension name.
            if (AnalyticsFile.IncludeROW)
            {
                QueryBuilder restQuery = AnalyticsFile.GetRestOfTheWorldQuery();
                restQuery.Name = "ROW";
                restQuery.Tag = "ROW";
                yield return restQuery;
            }
        }
        #endregion
    }
}
