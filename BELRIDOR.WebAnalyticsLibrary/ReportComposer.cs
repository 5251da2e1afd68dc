/*
 * Composes the report in two stages. ComposeReport1 first writes the analytics file's filter
 * settings to the execution log, then runs the report steps through Do in numbered groups: visitor
 * summary, traffic sources, geography, pages, per-page detail and multi-variable tables. It calls
 * IncProgress after each step, so progress moves forward once per step. PathRows is a helper that
 * picks the rows of a report table whose column holds a given page path, and
 * AnalyticsFile.IncludeROP decides whether that match is exact or by prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Creates a web analytics report from the web data. 
	/// </summary>
	public partial class ReportComposer : ReportComposerBase<TeldedorWebAnalyticsFile>
	{
		protected override void ComposeReport1()
		{
            var f = AnalyticsFile;

			// Add the parameters to the log, to assist in repeatability
			// NOTE - keep these in the same order that they appear in the parameter sheet
			ExecContext.LogStandardLine("{0} {1}", "Include ROW".Colon(), Value.GetStringValue(f.IncludeROW));
            // Each optional selection list is logged only when its first element is non-null, so
            // an empty list adds no line to the log. The three Include flags and Sources are
            // always logged.
            if (f.Continents.FirstOrDefault() != null)
                ExecContext.LogStandardLine("{0} {1}", "Continents".Colon(), new StringList(f.Continents).ToString(", ", SharedStrings.NoSelection));
            if (f.Countries.FirstOrDefault() != null)
                ExecContext.LogStandardLine("{0} {1}", "Countries".Colon(), new StringList(f.Countries).ToString(", ", SharedStrings.NoSelection));
            if (f.Regions.FirstOrDefault() != null)
                ExecContext.LogStandardLine("{0} {1}", "Regions".Colon(), new StringList(f.Regions).ToString(", ", SharedStrings.NoSelection));
            if (f.Cities.FirstOrDefault() != null)
                ExecContext.LogStandardLine("{0} {1}", "Cities".Colon(), new StringList(f.Cities).ToString(", ", SharedStrings.NoSelection));
			ExecContext.LogStandardLine("{0} {1}", "Include ROP".Colon(), Value.GetStringValue(f.IncludeROP));
            if (f.Pages.FirstOrDefault() != null)
                ExecContext.LogStandardLine("{0} {1}", "Pages".Colon(), new StringList(f.Pages).ToString(", ", SharedStrings.NoSelection));
            if (f.PageCategories.FirstOrDefault() != null)
                ExecContext.LogStandardLine("{0} {1}", "Categories".Colon(), new StringList(f.PageCategories).ToString(", ", SharedStrings.NoSelection));
            // Page filters are logged from the file's ready-made UIPrettyPageFilters text instead
            // of being joined into a comma-separated list like the other selections.
            if (f.PageFilters.FirstOrDefault() != null)
                ExecContext.LogStandardLine("{0} {1}", "Page Filters".Colon(), f.UIPrettyPageFilters);
			ExecContext.LogStandardLine("{0} {1}", "Include ROS".Colon(), Value.GetStringValue(f.IncludeROS));
			ExecContext.LogStandardLine("{0} {1}", "Sources".Colon(), f.UIMediaWithoutROSSingleLine);
			// Writes an empty line so the parameter block is set apart from the step output that
			// follows.
			ExecContext.LogStandardLine(""); // extra spacer line
            
			// Update analytics summary
			Do("1.1", AddVisitorsOverTime);
			ExecContext.IncProgress();
			Do("1.2", AddNumberOfVisits);
			ExecContext.IncProgress();
			Do("1.3", AddTypesOfVisits);
			ExecContext.IncProgress();
			Do("1.4", AddHoursOfTheDay);
			ExecContext.IncProgress();
			Do("1.5", AddWeekdays);
			ExecContext.IncProgress();
			Do("1.6", AddDaysBetweenVisits);
			ExecContext.IncProgress();
			Do("1.7", AddOutliers);
			ExecContext.IncProgress();

			// Update of Traffic Sources
			Do("2.1", AddSourcesAndCategoriesOverTime);
			ExecContext.IncProgress();
			Do("2.2", AddMedia);
			ExecContext.IncProgress();
			Do("2.3", AddReferringSites);
			ExecContext.IncProgress();
			Do("2.4", AddSearchEngines);
			ExecContext.IncProgress();
			Do("2.5", AddSearchWords);
			ExecContext.IncProgress();

			// Update Geographic Analytics
			Do("3.1", AddGeographicAreasOverTime);
			ExecContext.IncProgress();
			Do("3.2", AddContinents);
			ExecContext.IncProgress();
			Do("3.3", AddCountries);
			ExecContext.IncProgress();
			Do("3.4", AddRegions);
			ExecContext.IncProgress();
			Do("3.5", AddCities);
			ExecContext.IncProgress();

			// Update Page Analytics
			Do("4.1", AddPageViewsAndTime);
			ExecContext.IncProgress();
			Do("4.2", AddPageDepths);
			ExecContext.IncProgress();
			Do("4.3", AddBouncerPages);
			ExecContext.IncProgress();
			Do("4.4", AddLandingPages);
			ExecContext.IncProgress();
			Do("4.5", AddTopPages);
			ExecContext.IncProgress();
			Do("4.6", AddExitPages);
			ExecContext.IncProgress();
			Do("4.7", AddTimeOnPages);
			ExecContext.IncProgress();
			Do("4.8", AddNewPagesOverTime);
			ExecContext.IncProgress();

			// Update Detail on Pages
            Do("5.1", AddSelectedPages);
            ExecContext.IncProgress();
			Do("5.2", AddTypesOfVisitsPerPage);
			ExecContext.IncProgress();
			Do("5.3", AddSourcesAndCategoriesPerPage);
			ExecContext.IncProgress();
			Do("5.4", AddGeographicVisitsOverTimePerPage);
            ExecContext.IncProgress();

			// Update multi-variable analysis tables
			Do("7.1", AddSiteProfileSourcesAndGeo);
			ExecContext.IncProgress();
			Do("7.2", AddSiteProfileTypesAndRegions);
			ExecContext.IncProgress();
			Do("7.3", AddSiteProfileTypesAndSources);
			ExecContext.IncProgress();
			Do("7.4", AddPageViewsVisitTypes);
			ExecContext.IncProgress();
			Do("7.5", AddPageViewsSources);
			ExecContext.IncProgress();
			Do("7.6", AddPageViewsGeos);
			ExecContext.IncProgress();
			Do("7.7", AddTimeOnSiteVisitTypes);
			ExecContext.IncProgress();
			Do("7.8", AddTimeOnSiteGeos);
			ExecContext.IncProgress();
			Do("7.9", AddTimeOnSiteSources);
			ExecContext.IncProgress();
		}

		/// <summary>
		/// This is a lazy iterator, so nothing is filtered and IncludeROP is not read until the
		/// caller starts enumerating the result. Rows are returned in the same order as
		/// src.DataRows.
		/// </summary>
		private IEnumerable<DataRow> PathRows(ReportTable src, string path, string col)
		{
			Func<DataRow, bool> where = p => p.Field<string>(col) == path;
			// When IncludeROP is set, a row matches only if its column equals path exactly. For
			// example, with path "/blog", a row holding "/blog/post1" is skipped.
			if (AnalyticsFile.IncludeROP)
			{
				foreach (var d in src.DataRows.Where(where))
				{
					yield return d;
				}
			}
			else
            {
                // When IncludeROP is not set, the match is by prefix instead. With path "/blog",
                // rows holding "/blog" and "/blog/post1" are both returned.
                Func<DataRow, bool> where2 = p => p.Field<string>(col).StartsWithIgnoreCase(path);
                foreach (var d in src.DataRows.Where(where2))
				{
					yield return d;
				}
			}
		}
	}
}
