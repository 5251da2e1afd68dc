using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using System.Linq;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Simple class that allows us to process and build a Google Analytics query string
	/// </summary>
	public class QueryBuilder
	{
		string						_mSourceQuery = null;
		/// <summary>
		/// The parsed query is the only state. Every property getter builds a fresh list or builder
		/// from it, so a change to a returned value takes effect only once it is assigned back. All
		/// the Add/Set methods below follow that get, modify, assign pattern.
		/// </summary>
		CustomStringDictionary		_mDictionary = null;

		/// <summary>
		/// Generic name used to distinguish sequence of queries
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Generic tag used to transmit info to UI (planned use).
		/// </summary>
		public object Tag { get; set; }

		//////////////////////
		// query properties //
		//////////////////////
		static public string GeographicSource = "metrics=ga:bounces,ga:entrances,ga:exits,ga:newVisits,ga:pageviews,ga:timeOnSite,ga:visits";

		/// <summary>
		/// An absent "ids" key reads as an empty list. Assigning null or an empty list removes the
		/// key rather than storing an empty value.
		/// </summary>
		public StringList Ids
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("ids", out s))
					return new StringList("", StringParseMethod.CommaSeparated);

				return new StringList(s, StringParseMethod.CommaSeparated);
			}
			set
			{
				if (value == null || value.Count == 0)
				{
					if (_mDictionary.ContainsKey("ids"))
						_mDictionary.Remove("ids");

					return;
				}

				_mDictionary["ids"] = value.ToString(StringParseMethod.CommaSeparated);

			}
		}

		public StringList Sort
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("sort", out s))
					return new StringList("", StringParseMethod.CommaSeparated);

				return new StringList(s, StringParseMethod.CommaSeparated);
			}
			set
			{
				if (value == null || value.Count == 0)
				{
					if (_mDictionary.ContainsKey("sort"))
						_mDictionary.Remove("sort");

					return;
				}

				_mDictionary["sort"] = value.ToString(StringParseMethod.CommaSeparated);

			}
		}

		public StringList Dimensions
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("dimensions", out s))
					return new StringList("", StringParseMethod.CommaSeparated);

				return new StringList(s, StringParseMethod.CommaSeparated);
			}
			set
			{
				if (value == null || value.Count == 0)
				{
					if (_mDictionary.ContainsKey("dimensions"))
						_mDictionary.Remove("dimensions");

					return;
				}

				_mDictionary["dimensions"] = value.ToString(StringParseMethod.CommaSeparated);


			}
		}
		public StringList Metrics
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("metrics", out s))
					return new StringList("");

				return new StringList(s, StringParseMethod.CommaSeparated);	}
			set
			{
				if (value == null || value.Count == 0)
				{
					if (_mDictionary.ContainsKey("metrics"))
						_mDictionary.Remove("metrics");

					return;
				}

				_mDictionary["metrics"] = value.ToString(StringParseMethod.CommaSeparated);
			}
		}

		/// <summary>
		/// The raw "filters" text, or "" when the query has none. Add uses it to merge another
		/// query's filters without going through a builder.
		/// </summary>
		public string FiltersSource
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("filters", out s))
					return "";

				return s;
			}
		}

		public FilterBuilder Filters
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("filters", out s))
					return new FilterBuilder("");

				return new FilterBuilder(s);
			}
			set
			{
				// Only null removes the key. A non-null builder is always stored as its ToString,
				// even when it holds no filters.
				if (value == null)
				{
					if (_mDictionary.ContainsKey("filters"))
						_mDictionary.Remove("filters");

					return;
				}

				_mDictionary["filters"] = value.ToString();
			}
		}

		/// <summary>
		/// Reads the first of the ids, or null when there are none. Setting it replaces the whole
		/// ids list with a list built from this one value.
		/// </summary>
		public string Id
		{
			get
			{
				return Ids.FirstOrDefault();
			}
			set
			{
				Ids = new StringList(value);
			}
		}

		public DateTime? StartDate
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("start-date", out s))
					return null;

				return Value.GetDateTimeValue(s);
			}
			set
			{
				if (value == null)
				{
					if (_mDictionary.ContainsKey("start-date"))
						_mDictionary.Remove("start-date");

					return;
				}

				// Stored in yyyy-MM-dd form, so any time of day is dropped on the way in and does
				// not come back on read.
				_mDictionary["start-date"] = value.Value.ToString("yyyy-MM-dd");
			}
		}

		public DateTime? EndDate
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("end-date", out s))
					return null;

				return Value.GetDateTimeValue(s);
			}
			set
			{
				if (value == null)
				{
					if (_mDictionary.ContainsKey("end-date"))
						_mDictionary.Remove("end-date");

					return;
				}

				_mDictionary["end-date"] = value.Value.ToString("yyyy-MM-dd");
			}
		}

		public int? MaxResults
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("max-results", out s))
					return null;

				// Null only when the key is absent. A present key always yields an int.
				return Value.GetIntValue(s, 0);
			}
			set
			{
				if (value == null)
				{
					if (_mDictionary.ContainsKey("max-results"))
						_mDictionary.Remove("max-results");

					return;
				}

				_mDictionary["max-results"] = value.Value.ToString();
			}
		}
		public int? StartIndex
		{
			get
			{
				string s = null;
				if (!_mDictionary.TryGetValue("start-index", out s))
					return null;

				return Value.GetIntValue(s, 0);
			}
			set
			{
				if (value == null)
				{
					if (_mDictionary.ContainsKey("start-index"))
						_mDictionary.Remove("start-index");

					return;
				}

				_mDictionary["start-index"] = value.Value.ToString();
			}
		}


		/// <summary>
		/// The query text is parsed once into the dictionary. The property keys ("ids", "metrics",
		/// "start-date", ...) must match the parameter names used in that text.
		/// </summary>
		public QueryBuilder(string query)
		{
			_mSourceQuery = query;
			_mDictionary = new CustomStringDictionary(_mSourceQuery, StringParseMethod.QueryString);

		}

		/// <summary>
		/// A query made of parameters such as "dimensions=ga:country" (none: an empty query).
		/// </summary>
		public QueryBuilder(params string[] parameters)
			: this(string.Join("&", parameters))
		{
		}

		/// <summary>
		/// Adds the parameters of another query: its dimensions and metrics to these, its filters
		/// (and-ed) to these, and the parameters this query lacks (ids, dates, sort, ...).
		/// </summary>
		public void Add(QueryBuilder other)
		{
			// Dimensions, metrics and filters are merged before the copy loop below. That way
			// their keys already exist here whenever either query had a value, and the loop does
			// not overwrite the merged result.
			StringList dims = Dimensions;
			dims.AddUnique(other.Dimensions);
			Dimensions = dims;

			StringList mets = Metrics;
			mets.AddUnique(other.Metrics);
			Metrics = mets;

			AddFilter(other.FiltersSource);

			// Only keys this query lacks are copied, so its own ids, dates, sort and similar
			// settings win over the other query's.
			foreach (var kvp in other._mDictionary)
			{
				if (!_mDictionary.ContainsKey(kvp.Key))
					_mDictionary[kvp.Key] = kvp.Value;
			}

			// The other query's name is used only when this one has none.
			if (Name == null)
				Name = other.Name;
		}
		
		/// <summary>
		/// Resets default query element values.
		/// <para>
		/// This method assumes that there will always be a start and end date.
		/// </para>
		/// </summary>
		public void AddTimeDimensions(GranularityType gran)
		{
			// replace explicit time dimensions
			StringList l = Dimensions;

			// All four time dimensions are removed first, so switching granularity leaves no stale
			// ones. For example, "ga:country,ga:date" with Month becomes
			// "ga:country,ga:year,ga:month". A granularity not handled below leaves no time
			// dimension at all.
			l.Remove("ga:year");
			l.Remove("ga:date");
			l.Remove("ga:week");
			l.Remove("ga:month");

			if (gran == GranularityType.Year)
			{
				l.AddUnique("ga:year");
			}
			else if (gran == GranularityType.Month)
			{
				l.AddUnique("ga:year");
				l.AddUnique("ga:month");

			}
			else if (gran == GranularityType.Week)
			{
				
				// Weeks are paired with the year, as months are. Day needs nothing more because
				// ga:date already carries the year.
				l.AddUnique("ga:year");
				l.AddUnique("ga:week");
			}
			else if (gran == GranularityType.Day)
			{
				l.AddUnique("ga:date");
			}

			Dimensions = l;
		}

		/// <summary>
		/// Appends the day time dimension.
		/// </summary>
		public void AppendDayTimeDimension()
		{
			StringList l = Dimensions;
			l.AddUnique("ga:date");

			Dimensions = l;

		}
		/// <summary>
		/// Removes the time dimensions.
		/// </summary>
		public void RemoveTimeDimensions()
		{
			StringList l = Dimensions;

			l.Remove("ga:year");
			l.Remove("ga:date");
			l.Remove("ga:week");
			l.Remove("ga:month");

			Dimensions = l;
		}

		/// <summary>
		/// Adds a metric.
		/// </summary>
		/// <param name="what">what.</param>
		public void AddMetric(string what)
		{
			StringList l = Metrics;
			l.AddUnique(what);


			Metrics = l;
		}
		/// <summary>
		/// Resets the standard metrics.
		/// </summary>
		public void SetStandardMetrics()
		{
			StringList l = Metrics;
			l.AddUnique("ga:pageviews");
			l.AddUnique("ga:visits");

			Metrics = l;
		}
		/// <summary>
		/// Sets the metrics.
		/// </summary>
		public void SetMetrics(IEnumerable<string> m)
		{
			StringList l = Metrics;
			// The existing metrics are cleared first, so the input replaces them. Duplicates in
			// the input are kept once, and an empty input removes the "metrics" key.
			l.Clear();

			foreach (string s in m)
				l.AddUnique(s);

			Metrics = l;
		}
		/// <summary>
		/// Sets the metrics.
		/// </summary>
		public void SetMetrics(params string[] args)
		{
			StringList l = Metrics;
			l.Clear();

			foreach (string arg in args)
				l.AddUnique(arg);

			Metrics = l;
		}

		/// <summary>
		/// Adds all region dimensions.
		/// </summary>
		public void AddAllRegionDimensions()
		{
			StringList l = Dimensions;
			l.AddUnique("ga:continent");
			l.AddUnique("ga:country");
			l.AddUnique("ga:region");
			l.AddUnique("ga:city");

			Dimensions = l;

		}

		///////////
		// filters
		///////////
		/// <summary>
		/// Adds a generic ; delimited filter string
		/// </summary>
		/// <param name="what">what.</param>
		public void AddFilter(string what)
		{
			if (what.IsNull())
				return;

			// A lone separator carries no filter and is ignored.
			if(what==";")
				return;
			if (what == ",")
				return;

			FilterBuilder fb = Filters;
			fb.AddFilters(what);

			Filters = fb;
		}
		/// <summary>
		/// Adds a filter to the filter collection.
		/// </summary>
		/// <param name="dim">dim.</param>
		/// <param name="op">op.</param>
		/// <param name="arg">arg.</param>
		public void AddFilter(string dim, Op op, string arg)
		{
			FilterBuilder fb = Filters;
			fb.AddFilter(new MetricFilter(LogOp.And, dim, op, arg));

			Filters = fb;
		}
		/// <summary>
		/// Sets the medium filter.
		/// </summary>
		/// <param name="what">what.</param>
		public void SetMediumFilter(QueryMedium what)
		{
			FilterBuilder fb = Filters;
			fb.SetMedium(LogOp.And, what);

			Filters = fb;
		}
		/// <summary>
		/// Sets media to filter on.
		/// </summary>
		/// <param name="type">type.</param>
		/// <param name="selected">selected.</param>
		public void SetMedia(FilterType type, IEnumerable<string> selected)
		{
			FilterBuilder fb = Filters;
			// Existing medium filters are removed first, so repeated calls replace the selection
			// instead of accumulating it.
			fb.RemoveAll("ga:medium");
			
			fb.Add(LogOp.And, type, "ga:medium", selected);

			Filters = fb;
		}

		/// <summary>
		/// Sets the type of the visit.
		/// </summary>
		/// <param name="vtype">vtype.</param>
		public void SetVisitType(VisitType vtype)
		{
			// Every visit type is applied as Include, except NotBounce, which excludes bouncers.
			// Values not listed leave the filters unchanged.
			FilterType ft = FilterType.Include;

			switch (vtype)
			{
				case VisitType.Bouncers:
					SetBouncers(ft);
					break;
				case VisitType.OneTimers:
					{
						FilterBuilder fb = Filters;
						fb.RemoveAll("ga:visitCount");
						fb.RemoveAll("ga:pageDepth");

						// One visit that went beyond the entrance page: a visit count of 1 and a
						// page depth other than 1, which sets them apart from bouncers.
						fb.Include(LogOp.And, "ga:visitCount", "1");
						fb.Exclude(LogOp.And, "ga:pageDepth", "1");

						Filters = fb;
					}
					break;
				case VisitType.TwoTimers:
					{
						FilterBuilder fb = Filters;
						// Page-depth filters are removed without a replacement, so two-visit users
						// are counted whatever their depth.
						fb.RemoveAll("ga:visitCount");
						fb.RemoveAll("ga:pageDepth");

						fb.Include(LogOp.And, "ga:visitCount", "2");

						Filters = fb;
					}
					break;
				case VisitType.ThreetoNiners:
					SetThreeToNiners(ft);
					break;
				case VisitType.TenPlusers:
					SetTenPlusers(ft);
					break;
				case VisitType.NotBounce:
					SetBouncers(FilterType.Exclude);
					break;
				case VisitType.KeyEvent:
					SetCustomEventFilter(ft, null);
					break;
				case VisitType.FirstSession:
					SetCountOfVisitsFilter(Op.Equals, 1);
					break;
				case VisitType.RepeatSession:
					SetCountOfVisitsFilter(Op.NotEquals, 1);
					break;
			}
		}
		/// <summary>
		/// A bouncer visits once and only the entrance page (= 1 page visited in a session).
		/// </summary>
		public void SetBouncers(FilterType type)
		{
			if (type == FilterType.Exclude)
			{
				FilterBuilder fb = Filters;
				fb.RemoveAll("ga:visitCount");
				fb.RemoveAll("ga:pageDepth");

				// This negates "count is 1 AND depth is 1" as "count is not 1 OR depth is not 1",
				// which keeps every visit that is not a bounce.
				fb.Exclude(LogOp.And, "ga:visitCount", "1");
				fb.Exclude(LogOp.Or, "ga:pageDepth", "1");


				Filters = fb;
			}
			else if (type == FilterType.Include)
			{
				FilterBuilder fb = Filters;
				fb.RemoveAll("ga:visitCount");
				fb.RemoveAll("ga:pageDepth");

				fb.Include(LogOp.And, "ga:visitCount", "1");
				fb.Include(LogOp.And, "ga:pageDepth", "1");


				Filters = fb;
			}
		}
		/// <summary>
		/// Sets ten plusers.
		/// </summary>
		public void SetTenPlusers(FilterType type)
		{
			if (type == FilterType.Exclude)
			{
				FilterBuilder fb = Filters;
				fb.RemoveAll("ga:visitCount");

				// The logic is inverted on purpose. Excluding ten-plus visitors means including
				// the listed counts 1 through 9, and including them means excluding those counts.
				fb.Add(LogOp.And, FilterType.Include, "ga:visitCount",
					"1",
					"2",
					"3",
					"4",
					"5",
					"6",
					"7",
					"8",
					"9");

				Filters = fb;
			}
			else if (type == FilterType.Include)
			{
				FilterBuilder fb = Filters;
				fb.RemoveAll("ga:visitCount");

				fb.Add(LogOp.And, FilterType.Exclude, "ga:visitCount",
					"1",
					"2",
					"3",
					"4",
					"5",
					"6",
					"7",
					"8",
					"9");

				Filters = fb;
			}

		}
		/// <summary>
		/// Sets the three to niners.
		/// </summary>
		/// <param name="type">type.</param>
		public void SetThreeToNiners(FilterType type)
		{

			{
				FilterBuilder fb = Filters;
				fb.RemoveAll("ga:visitCount");

				// Unlike the ten-plus case, the filter type is passed through unchanged.
				fb.Add(LogOp.And, type, "ga:visitCount",
					"3",
					"4",
					"5",
					"6",
					"7",
					"8",
					"9");

				Filters = fb;
			}
		}

		/// <summary>
		/// Sets the geo filter.
		/// </summary>
		/// <param name="type">type.</param>
		/// <param name="geo">geo.</param>
		public void SetGeoFilter(FilterType type, UIRegion geo)
		{
			FilterBuilder fb = Filters;
			// All geographic filters are dropped before the new region is added, so only one
			// geographic selection is ever active.
			fb.RemoveGeographicFilters();
			
			// The cast selects the overload that takes a sequence of regions.
			fb.Add(LogOp.And, type, (IEnumerable<UIRegion>)new UIRegion[] { geo });

			Filters = fb;
		}

		/// <summary>
		/// Sets the geo filters.
		/// </summary>
		/// <param name="type">type.</param>
		/// <param name="geos">geos.</param>
		public void SetGeoFilters(FilterType type, IEnumerable<UIRegion> geos)
		{
			FilterBuilder fb = Filters;
			fb.RemoveGeographicFilters();

			fb.Add(LogOp.And, type, geos);

			Filters = fb;
		}

		/// <summary>
		/// Sets the event filters.
		/// </summary>
		/// <param name="type">type.</param>
		/// <param name="category">category.</param>
		/// <param name="action">action.</param>
		public void SetEventFilters(FilterType type, string category, string action)
		{
			FilterBuilder fb = Filters;
			// Both event filters are cleared, so a new category cannot combine with an action left
			// over from an earlier call.
			fb.RemoveAll("ga:eventCategory");
			fb.RemoveAll("ga:eventAction");

			fb.AddEventFilter(LogOp.And, type, category, action);

			Filters = fb;
		}
		/// <summary>
		/// Sets a single event setup.
		/// </summary>
		/// <param name="type">type.</param>
		/// <param name="category">category.</param>
		public void SetCustomEventFilter(FilterType type, string category)
		{
			FilterBuilder fb = Filters;
			fb.RemoveAll("ga:eventCategory");
			fb.RemoveAll("ga:eventAction");

			fb.AddCustomEventFilter(LogOp.And, type, category);

			Filters = fb;
		}
		/// <summary>
		/// Sets the page filters.
		/// </summary>
		/// <param name="cf">cf.</param>
		/// <param name="type">type.</param>
		/// <param name="paths">paths.</param>
		public void SetPageFilters(CategoryFilter cf, FilterType type, IEnumerable<QueryPath> paths)
		{
			FilterBuilder fb = Filters;
			fb.RemoveAll("ga:pagePath");

			fb.AddPagePathFilter(cf, LogOp.And, type, paths);

			Filters = fb;
		}

		/// <summary>
		/// Removes the page filters.
		/// </summary>
		public void RemovePageFilters()
		{
			FilterBuilder fb = Filters;
			fb.RemoveAll("ga:pagePath");

			Filters = fb;
		}

		/// <summary>
		/// Adds the pages.
		/// </summary>
		/// <param name="cf">cf.</param>
		/// <param name="op">op.</param>
		/// <param name="ftype">ftype.</param>
		/// <param name="paths">paths.</param>
		public void AddPages(CategoryFilter cf, LogOp op, FilterType ftype, IEnumerable<QueryPath> paths)
		{
			// Unlike SetPageFilters, existing page-path filters are kept, and the caller chooses
			// how the new ones combine with them.
			FilterBuilder fb = Filters;
			fb.AddPagePathFilter(cf, op, ftype, paths);

			Filters = fb;
		}
		/// <summary>
		/// Adds a query path filter.
		/// </summary>
		/// <param name="op">op.</param>
		/// <param name="what">what.</param>
		public void AddQueryPathFilter(LogOp op, QueryPath what)
		{
			FilterBuilder fb = Filters;
			fb.AddQueryPathFilter(op, what);

			Filters = fb;
		}

		/// <summary>
		/// Sets the query path filter.
		/// </summary>
		/// <param name="what">what.</param>
		public void SetQueryPathFilter(QueryPath what)
		{
			FilterBuilder fb = Filters;
			fb.SetQueryPathFilter(LogOp.And, what);

			Filters = fb;
		}

		/// <summary>
		/// Sets the query path reg ex filter.
		/// </summary>
		/// <param name="regex">regex.</param>
		public void SetRegexFilter(string dimension, string regex)
		{
			FilterBuilder fb = Filters;
			fb.SetRegexFilter(LogOp.And, dimension, regex);

			Filters = fb;
		}

		/// <summary>
		/// Sets the page category regex filter.
		/// </summary>
		/// <param name="regex">regex.</param>
		public void SetPageCategoryRegexFilter(string regex)
		{
			FilterBuilder fb = Filters;
			fb.SetPageCategoryRegex(LogOp.And, regex);
			
			Filters = fb;
		}

		/// <summary>
		/// Adds the page category regex filter.
		/// </summary>
		/// <param name="regex">regex.</param>
		public void AddPageCategoryRegexFilter(string regex)
		{
			FilterBuilder fb = Filters;
			fb.AddPageCategoryRegex(LogOp.And, regex);

			Filters = fb;
		}

		/// <summary>
		/// Sets the count of visits filter.
		/// </summary>
		/// <param name="op">op.</param>
		/// <param name="x">The x.</param>
		public void SetCountOfVisitsFilter(Op op, int x)
		{
			FilterBuilder fb = Filters;
			fb.SetCountOfVistis(LogOp.And, op, x);

			Filters = fb;
		}

		/// <summary>
		/// Sets the min pageviews filter.
		/// </summary>
		/// <param name="x">The x.</param>
		public void SetMinPageviewsFilter(int x)
		{
			// Zero leaves any existing pageviews filter untouched instead of setting a minimum of
			// 0.
			if (x == 0) return;

			FilterBuilder fb = Filters;
			fb.SetFilter(LogOp.And, "ga:pageviews", Op.GreaterThanOrEqual, x);

			Filters = fb;
		}

		/// <summary>
		/// Sets the min visits filter.
		/// </summary>
		/// <param name="x">The x.</param>
		public void SetMinVisitsFilter(int x)
		{
			if (x == 0) return;

			FilterBuilder fb = Filters;
			fb.SetFilter(LogOp.And, "ga:visits", Op.GreaterThanOrEqual, x);

			Filters = fb;
		}

		///////////
		// dimensions
		///////////


		/// <summary>
		/// Sets the single dimension.
		/// </summary>
		/// <param name="what">what.</param>
		public void SetSingleDimension(string what)
		{
			StringList l = Dimensions;
			l.Clear();

			// A what that IsNull accepts leaves no dimensions, so the "dimensions" key is removed.
			if (!what.IsNull())
				l.Add(what);


			Dimensions = l;
		}


		/// <summary>
		/// Removes a dimension to results.
		/// </summary>
		/// <param name="what">what.</param>
		public void RemoveDimension(string what)
		{
			StringList l = Dimensions;
			// RemoveAll drops every occurrence of the dimension.
			l.RemoveAll(what);

			Dimensions = l;

		}

		/// <summary>
		/// Adds a dimension to results.
		/// </summary>
		/// <param name="what">what.</param>
		public void AddDimension(string what)
		{
			StringList l = Dimensions;
			l.AddUnique(what);
			Dimensions = l;
		}

		/// <summary>
		/// Sets the region dimension.
		/// </summary>
		/// <param name="what">what.</param>
		public void SetRegionDimensions(string what)
		{
			StringList l = Dimensions;
			// Any region-level dimension is replaced by the given one, which is appended at the
			// end of the list.
			l.Remove("ga:continent");
			l.Remove("ga:country");
			l.Remove("ga:region");
			l.Remove("ga:city");

			l.Add(what);
			Dimensions = l;
		}

		/// <summary>
		/// Sets the max number of observations for a what: dimension.
		/// </summary>
		/// <param name="what">what.</param>
		/// <param name="max">max.</param>
		public void SetMaxNumberOfObservations(string what, int max)
		{
			// A zero or negative max leaves both the result limit and the sort unchanged.
			if (max <= 0) return;

			// Five times the requested number of rows is fetched. For example, max 10 sets
			// max-results to 50, with rows sorted descending on what.
			MaxResults = max * 5;

			SetSort(SortOrder.Descending, what);
		}

		/// <summary>
		/// Sets the sort.
		/// </summary>
		/// <param name="order">order.</param>
		/// <param name="what">what.</param>
		/// <remarks>
		/// The direction of the sort can also be denoted in the sort=
		/// parameter by prepending the field name with a "+" (ascending) or
		/// a "-" (descending).So the following are functionally equivalent.
		/// sort=ga:source&order-direction=descending
		/// sort=-ga:source
		/// </remarks>
		public void SetSort(SortOrder order, string what)
		{
			StringList l = Sort;
			// Sort holds a single key: any earlier sort keys are discarded.
			l.Clear();

			string s = what;
			if (order == SortOrder.Descending)
				s = "-" + what;  // "-ga:source.Dimension"

			l.Add(s);
			Sort = l;
		}

		/// <summary>
		/// Sets the standard dimensions.
		/// </summary>
		/// <remarks>
		/// Where the dimensions have a corresponding parameter
		/// (e.g.start-date, end-date, x-axis, segment)
		/// they will be ignored and no error will be returned.
		/// </remarks>
		public void SetStandardDimensions()
		{
			StringList l = Dimensions;
			l.AddUnique("ga:visitCount");

			Dimensions = l;
		}

		/// <summary>
		/// Returns System.String that represents this instance.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return _mDictionary.ToString();
		}

		/// <summary>
		/// To the UI string.
		/// </summary>
		/// <returns></returns>
		public string ToUIString()
		{
			string s = ToString();
			// Percent-escapes are decoded and parameters are separated by two spaces. For example,
			// "metrics=ga%3Avisits&dimensions=ga%3Adate" becomes "metrics=ga:visits
			// dimensions=ga:date". The result is for display only.
			s = Uri.UnescapeDataString(s);

			s = s.Replace("&", "  ");
			return s;
		}
	}


}
