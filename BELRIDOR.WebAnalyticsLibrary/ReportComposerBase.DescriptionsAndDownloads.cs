/*
 * Writes the descriptive text for report sections, compiles topic documents against the options in
 * AnalyticsFile, and downloads the data tables that the sections chart. AddDescription and
 * AddExplanation load a topic and pass it through CompileDocument, which hands this composer to a
 * XamlCompiler together with condition tags taken from the file's options. They then send the
 * result to Writer as a section that is added to the notes. The DownloadTables overloads build one
 * query string, fetch a base table, and fetch a split table when a split method applies. The split
 * method decides the date range and filters that each table gets. The class also builds Pearson
 * correlation matrices from downloaded tables and logs how long each section takes through the
 * paired StartSectionTime and StopSectionTime calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BELRIDOR.ChartLibrary;
using BELRIDOR.OpenOfficeLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Ink;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public abstract partial class ReportComposerBase<T> : DisposableController, IVariableSource, IReportComposer
	where T : WebAnalyticsFile
	{
		// add description
		protected void AddDescription(string section)
		{
			// The flag is set before the IncludeDescriptions check, so it records that the section
			// asked for a description even when descriptions are switched off and nothing is
			// written.
			HasSectionDescription = true;

			if (AnalyticsFile.IncludeDescriptions == false)
				return;

			// Under the Education brand only sections "1.1" and "1.3" get their real text; every
			// other section gets a fixed notice, written with the same open, add, close and notes
			// sequence as real content.
			if (Branding.Name == Brand.Education && section != "1.1" && section != "1.3")
			{
				Writer.OpenSection();
				Writer.Add(new Paragraph(new Run("The description for this section is not available in this EDU version")));
				Writer.CloseSection();
				Writer.AddToNotes();

				// Every branch that writes something ends with one extra empty paragraph in
				// spreadsheet reports.
				if (ReportType == ReportType.Spreadsheet)
					Writer.AddParagraph("");

				return;
			}

			// For example, section "2.4" looks up the topic "Description_2.4".
			string topic = "Description_" + section;

			var doc = LoadTopic(topic);
			// A missing topic is logged as a warning and shown inline as a parenthesised message,
			// without the OpenSection, CloseSection and AddToNotes sequence.
			if (doc == null)
			{
				var msg = "Missing description for section {0}.".Fmt(section.Quote());
				ExecContext.LogWarningLine("Note: {0}".Fmt(msg));
				Writer.AddParagraph(msg.Paren());

				if (ReportType == ReportType.Spreadsheet)
					Writer.AddParagraph("");

				return;
			}

			// From here on, doc is the compiled clone that CompileDocument returns, not the object
			// that LoadTopic returned.
			doc = CompileDocument(doc);

			// An underlined "Description" label with a colon and a space goes before the first
			// inline of the first paragraph; nothing is added if there is no paragraph or if that
			// paragraph has no inlines.
			if (AutoPrefixDescriptions)
			{
				var p = doc.EnumerateLogicalChildren<Paragraph>().FirstOrDefault();
				if (p != null && p.Inlines.FirstInline != null)
				{
					var h = new Span();
					h.TextDecorations = TextDecorations.Underline;
					h.Inlines.Add(new Run("Description".Colon() + " "));
					p.Inlines.InsertBefore(p.Inlines.FirstInline, h);
				}
			}

			// The compiled blocks are added between OpenSection and CloseSection, and only then is
			// AddToNotes called.
			Writer.OpenSection();
			Writer.Add(doc.Blocks);
			Writer.CloseSection();
			Writer.AddToNotes();

			if (ReportType == ReportType.Spreadsheet)
				Writer.AddParagraph("");
		}

		// add explanation
		protected void AddExplanation(string section)
		{
			// Follows AddDescription step for step, using the "Explanation_" topics,
			// IncludeExplanations and AutoPrefixExplanations, so a change to one method usually
			// needs the same change in the other.
			HasSectionExplanation = true;

			if (AnalyticsFile.IncludeExplanations == false)
				return;

			if (Branding.Name == Brand.Education && section != "1.1" && section != "1.3")
			{
				Writer.OpenSection();
				Writer.Add(new Paragraph(new Run("The explanation for this section is not available in this EDU version")));
				Writer.CloseSection();
				Writer.AddToNotes();

				if (ReportType == ReportType.Spreadsheet)
					Writer.AddParagraph("");

				return;
			}

			string topic = "Explanation_" + section;

			var doc = LoadTopic(topic);
			if (doc == null)
			{
				var msg = "Missing explanation for section {0}.".Fmt(section.Quote());
				ExecContext.LogWarningLine("Note: {0}".Fmt(msg));
				Writer.AddParagraph(msg.Paren());

				if (ReportType == ReportType.Spreadsheet)
					Writer.AddParagraph("");

				return;
			}

			doc = CompileDocument(doc);

			if (AutoPrefixExplanations)
			{
				var p = doc.EnumerateLogicalChildren<Paragraph>().FirstOrDefault();
				if (p != null && p.Inlines.FirstInline != null)
				{
					var h = new Span();
					h.TextDecorations = TextDecorations.Underline;
					h.Inlines.Add(new Run("Explanation".Colon() + " "));
					p.Inlines.InsertBefore(p.Inlines.FirstInline, h);
				}
			}

			Writer.OpenSection();
			Writer.Add(doc.Blocks);
			Writer.CloseSection();
			Writer.AddToNotes();

			if (ReportType == ReportType.Spreadsheet)
				Writer.AddParagraph("");
		}

		// compile document- equate conditions etc.
		protected FlowDocument CompileDocument(FlowDocument doc)
		{
			// Compilation and trimming act on doc2, and the argument is only the source of the
			// clone.
			var doc2 = doc.Clone<FlowDocument>();
			var comp = new XamlCompiler(this);

			// Each boolean option adds either its positive tag or two negative spellings, so a
			// topic may use either form; for example, ApplyStatistics false adds "!Statistics" and
			// "NoStatistics".
			comp.AutoPrefixConditionBlocks = AutoPrefixConditionBlocks;

			if (AnalyticsFile.ApplyStatistics)
				comp.IncludeConditions.Add("Statistics");
			else
			{
				comp.IncludeConditions.Add("!Statistics");
				comp.IncludeConditions.Add("NoStatistics");
			}

			if (AnalyticsFile.HasSplit)
				comp.IncludeConditions.Add("Split");
			else
			{
				comp.IncludeConditions.Add("NoSplit");
				comp.IncludeConditions.Add("!Split");
			}

			// The enum name of the split method is added only when a split is set, for example
			// "SplitOnGeos"; this is separate from the Split and NoSplit tags above.
			if (AnalyticsFile.SplitMethod != SplitMethod.NoSplit)
				comp.IncludeConditions.Add(AnalyticsFile.SplitMethod.ToString());

			if (AnalyticsFile.IncludeROP)
				comp.IncludeConditions.Add("ROP");
			else
			{
				comp.IncludeConditions.Add("!ROP");
				comp.IncludeConditions.Add("NoROP");
			}

			if (AnalyticsFile.IncludeROW)
				comp.IncludeConditions.Add("ROW");
			else
			{
				comp.IncludeConditions.Add("!ROW");
				comp.IncludeConditions.Add("NoROW");
			}

			if (AnalyticsFile.IncludeROS)
				comp.IncludeConditions.Add("ROS");
			else
			{
				comp.IncludeConditions.Add("!ROS");
				comp.IncludeConditions.Add("NoROS");
			}

			if (AnalyticsFile.IncludeDifferences)
				comp.IncludeConditions.Add("Differences");
			else
			{
				comp.IncludeConditions.Add("!Differences");
				comp.IncludeConditions.Add("NoDifferences");
			}

			// The granularity and the report type are always added as their enum member names, so
			// topics can use those names as conditions.
			comp.IncludeConditions.Add(AnalyticsFile.GranularityType.ToString());

			if (AnalyticsFile.IncludeIntermediateTables)
				comp.IncludeConditions.Add("Tables");
			else
			{
				comp.IncludeConditions.Add("!Tables");
				comp.IncludeConditions.Add("NoTables");
			}

			comp.IncludeConditions.Add(AnalyticsFile.ReportType.ToString());

			comp.Compile(doc2);

			// trim empty blocks from the end (this will typically happen whenever we have an empty paragraph right before </FlowDocument>)
			doc2.Blocks.TrimRight();

			return doc2;
		}

		// variable lookup
		public object LookupVariable(string name)
		{
			// Fixed names are checked in this order, and each returns straight away.
			if (name == "Feed")
				return AnalyticsFile.Feed;
			if (name == "Granularity")
				return AnalyticsFile.GranularityType.ToString().ToLower();
			if (name == "Website")
			{
				// With IncludeWebSiteAddress false, "Website" is not answered here and falls
				// through to the snippet lookup at the end.
				if (AnalyticsFile.IncludeWebSiteAddress)
					return AnalyticsFile.WebSiteAddress;
			}
			if (name == "StartDate")
				return AnalyticsFile.ComputedDateSpan.Start.ToLongDateString();
			if (name == "EndDate")
				return AnalyticsFile.ComputedDateSpan.End.ToLongDateString();
			if (name == "Section")
				return this.CurrentSection;

			if (name.StartsWith("Series."))
			{
				// The components at positions 1 and 2 are taken as the series name and the
				// function; TryGetAt gives null when either one is absent.
				var components = new StringList(name, StringParseMethod.UseSubstringsDiscardEmptyEntries);
				var series = components.TryGetAt(1, null);
				var function = components.TryGetAt(2, null);

				// Failures return parenthesised messages instead of null, so they show up as text
				// in the compiled document.
				if (CurrentChart == null)
					return "no current chart".Paren();

				if (!CurrentChart.Series.Contains(series))
					return "missing series {0}".Fmt(series).Paren();

				if (function == "Trend")
					return CurrentChart.GetTrend(series).ToUI();

				return "unknown series function {0}".Fmt(function).Paren();
			}

			// Any other name is looked up as a snippet; an unknown name gives null.
			var comment = _mTopicManager.LoadSnippet(name);
			if (comment != null)
				return comment;

			return null;
		}

		// add debug dimenions to the query
		protected void AddDebugDimensions(QueryBuilder qb)
		{
			// add dimensions to verify time-split
			if (AnalyticsFile.IncludeSplitVerificationDimensions == false)
				return;

			// Adds dimensions that let the downloaded data show how the split was made;
			// SplitOnBouncers and SplitOnTenPlusers add the same pair.
			if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnBouncers)
			{
				qb.AddDimension("ga:visitCount");
				qb.AddDimension("ga:pageDepth");
			}
			if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnSources)
				qb.AddDimension("ga:medium");
			if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnTenPlusers)
			{
				qb.AddDimension("ga:visitCount");
				qb.AddDimension("ga:pageDepth");
			}
			// pagePath is also added whenever ROP is off, and the geo dimensions whenever ROW is
			// off, whatever the split method is.
			if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnPages || !AnalyticsFile.IncludeROP)
				qb.AddDimension("ga:pagePath");
			if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnGeos || !AnalyticsFile.IncludeROW)
			{
				// Each geo dimension is added only when its list is non-empty and its first entry
				// is non-null.
				if (AnalyticsFile.Continents.FirstOrDefault() != null)
					qb.AddDimension("ga:continent");
				if (AnalyticsFile.Countries.FirstOrDefault() != null)
					qb.AddDimension("ga:country");
				if (AnalyticsFile.Regions.FirstOrDefault() != null)
					qb.AddDimension("ga:region");
				if (AnalyticsFile.Cities.FirstOrDefault() != null)
					qb.AddDimension("ga:city");
			}
		}

		// add debug dimensions
		protected string AddDebugDimensions(string qstring)
		{
			// When verification dimensions are off, the early return hands back the string
			// unchanged without parsing it into a QueryBuilder.
			if (AnalyticsFile.IncludeSplitVerificationDimensions == false)
				return qstring;

			var qb = new QueryBuilder(qstring);
			AddDebugDimensions(qb);
			qstring = qb.ToString();

			return qstring;
		}

		// consistently download tables
		public bool DownloadTables(string qstring, out ReportTable src, out ReportTable splitsrc, string tablename)
		{
			// Uses the file's own split method and PageFilterMode.CategoriesOnly.
			return this.DownloadTables(AnalyticsFile.SplitMethod, PageFilterMode.CategoriesOnly, qstring, out src, out splitsrc, tablename);
		}

		// consistently download tables
		public bool DownloadTablesForGeoSections(string qstring, out ReportTable src, out ReportTable splitsrc, string tablename)
		{
			var method = AnalyticsFile.SplitMethod;
			// Geo sections never split on geos: SplitOnGeos becomes NoSplit, so only a base table
			// is fetched, while other methods pass through unchanged.
			if (method == SplitMethod.SplitOnGeos)
				method = SplitMethod.NoSplit;
			return this.DownloadTables(method, PageFilterMode.CategoriesOnly, qstring, out src, out splitsrc, tablename);
		}

		// consistently download tables
		public bool DownloadTablesForMediaSections(string qstring, out ReportTable src, out ReportTable splitsrc, string tablename)
		{
			var method = AnalyticsFile.SplitMethod;
			// In the same way, media sections turn SplitOnSources into NoSplit.
			if (method == SplitMethod.SplitOnSources)
				method = SplitMethod.NoSplit;
			return this.DownloadTables(method, PageFilterMode.CategoriesOnly, qstring, out src, out splitsrc, tablename);
		}

		// consistently download tables
		public bool DownloadTables(SplitMethod sm, PageFilterMode cf, string qstring, out ReportTable src, out ReportTable splitsrc, string tablename)
		{
			// Debug dimensions are added first and the remaining filters after them, and the base
			// table and the split table are then built from the same query string.
			var qb = new QueryBuilder(qstring);
			AddDebugDimensions(qb);
			this.SetRestOfFilters(qb, sm, cf);

			src = this.DownloadBaseTable(sm, qb.ToString(), tablename);

			// splitsrc is assigned before the early return so that the out parameter is set on
			// every path.
			splitsrc = null;

			// The method returns false only when the base download fails; true can still come with
			// a null splitsrc, for example under NoSplit or when DownloadSplitTable returns null.
			if (src == null)
				return false;

			if (sm != SplitMethod.NoSplit)
				splitsrc = this.DownloadSplitTable(sm, qb.ToString(), tablename);

			return true;
		}

		// download base table
		public ReportTable DownloadBaseTable(SplitMethod sm, string qstring, string tablename)
		{
			QueryBuilder qb = null;

			switch (sm)
			{
				// Without a split, the query is used as it is if it already targets the file's
				// Feed and has a start date; otherwise it is rebuilt with the total date range.
				case SplitMethod.NoSplit:
					var qb2 = new QueryBuilder(qstring);
					if (qb2.Id == AnalyticsFile.Feed && qb2.StartDate.HasValue)
						qb = qb2;
					else
						qb = GetRawQueryWithTotalDates(qstring);
					break;

				// Every split method builds the base table over the primary date range.
				case SplitMethod.SplitOnTime:
					qb = GetRawQueryWithPrimaryDates(qstring);
					break;

				case SplitMethod.SplitOnSources:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetMedia(FilterType.IncludeOnly, AnalyticsFile.Media);
					break;

				// For bouncers and ten-plusers, the base table excludes the group that the split
				// table includes.
				case SplitMethod.SplitOnBouncers:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetBouncers(FilterType.Exclude);
					break;

				case SplitMethod.SplitOnTenPlusers:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetTenPlusers(FilterType.Exclude);
					break;

				case SplitMethod.SplitOnPages:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetPageFilters(CategoryFilterMode, FilterType.IncludeOnly, AnalyticsFile.PagesAndCategories);
					break;

				case SplitMethod.SplitOnGeos:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetGeoFilters(FilterType.IncludeOnly, AnalyticsFile.UIGeoList);
					break;

				case SplitMethod.SplitOnFeed:
					qb = GetRawQueryWithPrimaryDates(qstring);
					break;
			}

			var ts = this.DownloadTable(qb.ToString(), tablename);

			if (ts == null)
				return null;

			// Only SplitOnTime gets the secondary date range added to the base table after the
			// download.
			switch (sm)
			{
				case SplitMethod.SplitOnTime:
					this.DownloadAndAddSecondaryDateRange(ts);
					break;
			}

			return ts;
		}

		// download split table
		public ReportTable DownloadSplitTable(SplitMethod sm, string qstring, string tablename)
		{
			// For example, "Regions" gives the split table name "Regions - Split".
			var altname = tablename + " - Split";
			QueryBuilder qb = null;

			switch (sm)
			{
				case SplitMethod.SplitOnTime:
					// SplitOnTime needs SplitDateRange, and SplitOnFeed needs a non-null
					// SplitFeed; if either is missing, no split table is fetched.
					if (AnalyticsFile.SplitDateRange.HasValue == false)
						return null;
					qb = GetRawQueryWithSplitDates(qstring);
					break;

				// The split table uses FilterType.Include where the base table used Exclude or
				// IncludeOnly.
				case SplitMethod.SplitOnSources:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetMedia(FilterType.Include, AnalyticsFile.Media);
					break;

				case SplitMethod.SplitOnBouncers:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetBouncers(FilterType.Include);
					break;

				case SplitMethod.SplitOnTenPlusers:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetTenPlusers(FilterType.Include);
					break;

				case SplitMethod.SplitOnPages:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetPageFilters(CategoryFilterMode, FilterType.Include, AnalyticsFile.PagesAndCategories);
					break;

				case SplitMethod.SplitOnGeos:
					qb = GetRawQueryWithPrimaryDates(qstring);
					qb.SetGeoFilters(FilterType.Include, AnalyticsFile.UIGeoList);
					break;

				case SplitMethod.SplitOnFeed:
					if (!AnalyticsFile.SplitFeed.IsNull())
					{
						qb = GetRawQueryWithPrimaryDates(qstring);
						// The split feed runs the same query over the primary dates against a
						// different Id.
						qb.Id = AnalyticsFile.SplitFeed;
					}
					break;
			}

			// no split table to download under this method
			if (qb == null)
				return null;

			var ts = this.DownloadTable(qb.ToString(), altname);

			return ts;
		}

		// add standard visits per geo
		private void AddStandardsVisitsPerGeo(string section, string heading, string dim)
		{
			// Does nothing when the file has no geos.
			if (AnalyticsFile.HasGeos == false)
				return;

			var stable = CreateStandardVisitsTable("{0} per Geo".Fmt(heading), dim);
			stable.DefaultColumnWidth = "100px";
			var rts = new ReportTableSet();
			var g1 = new StringList();
			var g2 = new StringList();

			// All percent columns are added before any count column, one of each per geo, and g1
			// and g2 keep those two groups in order.
			foreach (var geo in GetGeos())
			{
				string name = geo.Name;
				string head1 = name + "%";
				string head2 = ToPercent(name);
				stable.AddDataColumn<double>(head1, head2);
				g1.Add(head1);
			}
			foreach (var geo in GetGeos())
			{
				stable.AddDataColumn<int>(geo.Name, ToCount(geo.Name));
				g2.Add(geo.Name);
			}

			foreach (var geo in GetGeos())
			{
				var name = geo.Name;

				// Each geo query is reduced to visits for the one dimension, sorted ascending,
				// with time dimensions and the medium filter removed, and then downloaded into
				// rts.
				geo.RemoveTimeDimensions();
				geo.SetMediumFilter(null);
				geo.SetSingleDimension(dim);
				geo.SetMetrics("ga:visits");
				geo.SetSort(SortOrder.Ascending, dim);

				var tname = "{0} - Geo - {1}".Fmt(heading, name);
				var tbl = DownloadTable(geo.ToString(), name, tname, geo.Name);

				rts.Add(tbl);
			}

			// Only the percent columns are left as data series; OutDataColumns1 holds the percent
			// columns and OutDataColumns2 the count columns.
			stable.DataSeries.Clear();
			stable.DataSeries.AddRange(g1);
			stable.OutDataColumns1 = new StringList(g1);
			stable.OutDataColumns2 = new StringList(g2);
			AddStandardVisits(section, heading, dim, stable, rts);
		}

		// 4.3 Users by region
		// 4.4 Visits by region
		protected void AddRegions(string section)
		{
			// The slide opens before any download, so a failed download returns after the slide is
			// already open.
			if (AnalyticsFile.IncludeSectionRegions == false)
				return;

			var title = "{0} Regions".Fmt(section);
			OpenSectionSlide(title);

			// A download is tried only when there is no ReportSheet; with a sheet, AddGeo gets
			// whatever the region fields currently hold.
			if (AnalyticsFile.ReportSheet == null && DownloadRegionsData() == false)
				return;

			this.AddGeo(_mRegions, _mRegionsForSplit, "Regions", "Region", "ga:region", AnalyticsFile.RegionsComputedChartType);
		}

		// download data
		bool DownloadRegionsData()
		{
			// A successful result is cached, while a failed one leaves _mRegions null, so the next
			// call tries again.
			if (_mRegions != null)
				return true;

			// setup query
			var baseUrl = "dimensions=ga:region&metrics=ga:visits";
			var qb = new QueryBuilder(baseUrl);

			// download the data
			ReportTable rt;
			ReportTable rts;
			this.DownloadTablesForGeoSections(qb.ToString(), out rt, out rts, "Regions");

			_mRegions = rt;
			_mRegionsForSplit = rts;

			return _mRegions != null;
		}

		// create correlation table
		public ReportTable CreateCorrelationTable(ReportTable src, params string[] columns)
		{
			// A call with no columns passes an empty array rather than null, which selects
			// DataColumnsIncludingTotals and keeps every column, because FirstOrDefault returns
			// null.
			return CreateCorrelationTable(null, src, columns);
		}
		public ReportTable CreateCorrelationTable(string title, ReportTable src, IEnumerable<string> cols)
		{
			// The label column is as wide as the widest data column when that width is positive,
			// and 100px otherwise.
			var maxWidth = src.GetMaxDataColumnWidth();
			var dcw = "100px";

			// ok for this we need it to be wider than it may appear
			if (maxWidth > 0)
				dcw = "{0}px".Fmt(maxWidth);

			if (title == null)
				title = "Correlations: {0}".Fmt(src.TableName);

			var tbl = new ReportTable(title);
			// When LoadSheetTable returns true, the table is not built here and only the cell
			// colours are applied.
			if (LoadSheetTable(tbl) == false)
			{
				tbl.DefaultColumnWidth = src.DefaultColumnWidth;
				tbl.AddLabelsColumn("Label", "", dcw);
				tbl.DefaultDecimalCount = 2;
				tbl.MaxValue = 1;
				tbl.MinValue = 0;

				var headers = src.DataColumns;

				// A null cols uses DataColumns; a non-null cols uses DataColumnsIncludingTotals,
				// filtered by column name unless the list is empty or its first entry is null.
				if (cols != null)
					headers = src.DataColumnsIncludingTotals;

				foreach (var dc in headers)
				{
					if (cols == null || cols.FirstOrDefault() == null || cols.Contains(dc.ColumnName))
						tbl.AddDataColumn<double>(dc.ColumnName, ToNoSuffix(src.GetColumnHeader(dc)), src.GetColumnWidthSource(dc.ColumnName));
				}

				// Builds a square matrix with one row per selected column; each off-diagonal cell
				// holds the Pearson coefficient and the diagonal is left unset.
				foreach (var d1 in tbl.DataColumns)
				{
					var tr = tbl.Rows.Add();
					tr[tbl.LabelsColumn] = ToNoSuffix(src.GetColumnHeader(d1));

					foreach (var d2 in tbl.DataColumns)
					{
						if (d1 != d2)
						{
							tr[d2.ColumnName] = pearson_c(src, d1.ColumnName, d2.ColumnName);
						}
					}
				}
			}

			tbl.ApplyProperDataCellColors(GetColorFactory(false));

			return tbl;
		}

		// get avg of region
		private double average_c(ReportTable area, string col1)
		{
			int count = 0;
			double total = 0;

			foreach (var row in area.ProperDataRows)
			{
				var val = row[col1];
	
				// Only boxed numeric values that pass IsProper are counted; with none, the average
				// is 0.
				if (val is double || val is int || val is float || val is decimal)
				{
					double dbl = Value.GetDoubleValue(val);
					if (dbl.IsProper())
					{
						total += dbl;
						count++;
					}
				}
			}

			if (count == 0)
				return 0;

			return total / count;
		}

		// get pearson coeff
		private double pearson_c(ReportTable area, string column1, string column2)
		{
			// Computes r = Σ(dx·dy) / √(Σdx²·Σdy²); for example, x = 1,2,3 and y = 2,4,6 give
			// 4/√(2·8) = 1. A constant column makes both the numerator and the denominator 0,
			// which gives NaN.
			double avg1 = average_c(area, column1);
			double avg2 = average_c(area, column2);

			double diff1 = 0;
			double diff2 = 0;
			double prod = 0;

			foreach (var row in area.ProperDataRows)
			{
				var val1 = row.Get<double>(column1);
				var val2 = row.Get<double>(column2);

				prod += (val1 - avg1) * (val2 - avg2);
				diff1 += Math.Pow(val1 - avg1, 2);
				diff2 += Math.Pow(val2 - avg2, 2);
			}

			var total = Math.Sqrt(diff1 * diff2);

			return prod / total;
		}

		// record section time
		protected void StartSectionTime(string text)
		{
			// The previous section is closed first, so sections can be started one after another
			// without calling StopSectionTime between them.
			StopSectionTime();

			_mCurrentSection = text;
			// Start and End both begin at now, and StopSectionTime replaces End; reusing a section
			// name overwrites its timing but adds it to _mSectionOrder again.
			_mSectionTimes[text] = new DateTimeSpan(DateTime.Now, DateTime.Now);
			_mSectionOrder.Add(text);
		}

		// record section time-end
		protected void StopSectionTime()
		{
			// Calling this with no open section does nothing.
			if (_mCurrentSection == null)
				return;

			var range = _mSectionTimes[_mCurrentSection];
			range.End = DateTime.Now;

			var ts = range.End - range.Start;

			var msg = "Section {0} finished in {1}.".Fmt(_mCurrentSection.Quote(), ts.ToPrettyString());
			this.ExecContext.LogStandardLine(msg);
			_mCurrentSection = null;

			// Passes the CurrentSection property, which is a different member from the
			// _mCurrentSection field that was just set to null.
			AppLibrary.ApplicationTracker.Default.TrackCustomEvent("GenerateSection", this.CurrentSection, ts);
		}
	}
}
