/*
 * Holds an ordered list of MetricFilter entries that make up a Google Analytics filter string. The
 * constructor parses that list from text and ToString writes it back. The Set* methods first call
 * RemoveAll on a dimension and then add, while the Add*, Include* and Exclude* methods append
 * without removing, so a later Set call for the same dimension discards earlier entries. Path and
 * list helpers turn QueryPath, QueryPathFilter and string lists into regex alternations: each
 * literal is escaped with Regex.Escape and URL-escaped before it is wrapped in a MetricFilter.
 * Extensions_Op maps the Op enum to the operator codes declared on FilterBuilder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System .Text .RegularExpressions;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Extension methods that turn an Op into the operator text used in filter strings or in the
	/// UI.
	/// </summary>
	public static class Extensions_Op
	{
		/// <summary>
		/// Returns the FilterBuilder operator code for the given Op; any Op not listed here throws
		/// NotImplementedException.
		/// </summary>
		public static string ToGoogle( this Op self )
		{
			switch( self ) {
				case Op.Equals:
					{
						return FilterBuilder.EqualsCode;
					}
				case Op.NotEquals:
					{
						return FilterBuilder.NotEqualsCode;
					}
				case Op.GreaterThan:
					{
						return FilterBuilder.GreaterThanCode;
					}
				case Op.GreaterThanOrEqual:
					{
						return FilterBuilder.GreaterThanOrEqualCode;
					}
				case Op.LesserThan:
					{
						return FilterBuilder.LesserThanCode;
					}
				case Op.LesserThanOrEqual:
					{
						return FilterBuilder.LesserThanOrEqualCode;
					}
				case Op.DoesMatchRegex:
					{
						return FilterBuilder.DoesMatchRegexCode;
					}
				case Op.DoesNotMatchRegex:
					{
						return FilterBuilder.DoesNotMatchRegexCode;
					}
				case Op.DoesContainSubstring:
					{
						return FilterBuilder.DoesContainSubstringCode;
					}
				case Op.DoesNotContainSubstring:
					{
						return FilterBuilder.DoesNotContainSubstringCode;
					}
				default:
					{
						throw new NotImplementedException();
					}
			}
		}

		/// <summary>
		/// Looks the Op up in a new MetricOperatorUIValueCollection created on every call.
		/// </summary>
		public static string ToUI( this Op self )
		{
			return new MetricOperatorUIValueCollection().ToUI( self );
		}

		public static string ToLongUI( this Op self )
		{
			return new MetricOperatorUIValueCollection().ToUI( self );
		}
	}

	/// <summary>
	/// Used to build, edit and clone filters in a consistent and correct manner.
	/// </summary>
	public class FilterBuilder
	{
		/// <summary>
		/// Percent-encoded operator tokens written between dimension and value in a filter string;
		/// ToUIGeographicString compares MetricFilter.Operator against EqualsCode and NotEqualsCode
		/// to choose its wording.
		/// </summary>
		public static string EqualsCode = "%3D%3D";
		public static string NotEqualsCode = "!%3D";
		public static string GreaterThanCode = "%3E";
		public static string LesserThanCode = "%3C";
		public static string GreaterThanOrEqualCode = "%3E%3D";
		public static string LesserThanOrEqualCode = "%3C%3D";
		public static string DoesMatchRegexCode = "%3D~";
		public static string DoesNotMatchRegexCode = "!~";
		public static string DoesContainSubstringCode = "%3D@";
		public static string DoesNotContainSubstringCode = "!@";

		/// <summary>
		/// Returns the internal list itself, not a copy.
		/// </summary>
		public IEnumerable<MetricFilter> Filters
		{
			get
			{
				return _mList;
			}
		}

		/// <summary>
		/// Lazily yields, in list order, the filters whose Left is one of the four geographic
		/// dimensions; each enumeration rescans Filters, so every Count() call walks the whole list
		/// again.
		/// </summary>
		public IEnumerable<MetricFilter> GeographicFilters
		{
			get
			{
				foreach( MetricFilter x in Filters ) {
					if( x.Left == "ga:continent" ) yield return x;
					if( x.Left == "ga:country" ) yield return x;
					if( x.Left == "ga:region" ) yield return x;
					if( x.Left == "ga:city" ) yield return x;
				}
			}
		}

		/// <summary>
		/// Filters in insertion order; ToString writes them in this order.
		/// </summary>
		List<MetricFilter> _mList = new List<MetricFilter>();

		/// <summary>
		/// Splits the text on ';' and ','; a separator closes the current item and is then appended
		/// to the next one, so each later item keeps its leading separator for MetricFilter to
		/// read. For "a==1;b==2" the items are "a==1" and ";b==2". Null is treated as empty, and
		/// items for which IsNull is true are skipped.
		/// </summary>
		public FilterBuilder( string filters )
		{
			if( filters == null ) filters = "";

			using( StringReader sr = new StringReader( filters ) ) {
				StringBuilder sb = new StringBuilder();

				string item;
				while( sr.Peek() != -1 ) {
					char c = (char)sr.Read();

					if( c == ';' || c == ',' ) {
						item = sb.ToString();
						sb = new StringBuilder();

						if( item.IsNull() == false ) {
							_mList.Add( new MetricFilter( item ) );
						}
					}

					sb.Append( c );
				}

				item = sb.ToString();
				// A lone trailing separator, as left by input ending in ';' or ',', is not turned
				// into a filter.
				if( item.IsNull() == false && item != ";" && item != "," ) {
					_mList.Add( new MetricFilter( item ) );
				}
			}
		}

		/// <summary>
		/// Adds new filters while preserving existing filters
		/// </summary>
		/// <param name="what"></param>
		public void AddFilters( string what )
		{
			// Parses the text by the constructor's rules and appends each result, leaving existing
			// filters in place.
			FilterBuilder other = new FilterBuilder( what );
			foreach( MetricFilter mf in other.Filters ) {
				AddFilter( mf );
			}
		}

		void Sort()
		{
		}

		int CompareLogOp( MetricFilter a, MetricFilter b )
		{
			if( a.LogOp == b.LogOp ) return 0;
			if( b.LogOp == LogOp.And ) return 1;
			return 1;
		}

		/// <summary>
		/// Replaces every ga:medium filter: the name "ROS" becomes one not-equals filter per entry
		/// in SelectedMedia, any other name one equals filter on that name, and null only clears.
		/// </summary>
		public void SetMedium( LogOp op, QueryMedium c )
		{
			RemoveAll( "ga:medium" );

			if( c != null ) {
				if( c.Name == "ROS" ) {
					foreach( string m in c.SelectedMedia ) {
						Exclude( op, "ga:medium", m );
					}
				}
				else {
					Include( op, "ga:medium", c.Name );
				}
			}
		}

		/// <summary>
		/// Replaces the ga:pagePath filters with one equality filter on c, or only clears them when
		/// c is null.
		/// </summary>
		public void SetPagePathFilter( LogOp op, string c )
		{
			RemoveAll( "ga:pagePath" );

			if( c != null ) {
				Include( op, "ga:pagePath", c );
			}

		}

		/// <summary>
		/// Builds a regex anchored at the escaped CustomPrefix: with cat null any category starting
		/// with the prefix matches, otherwise only the prefix followed exactly by cat. Exclude uses
		/// the not-match operator; Neutral adds nothing.
		/// </summary>
		public void AddCustomEventFilter( LogOp op, FilterType ftype, string cat )
		{
			if( ftype == FilterType.Neutral ) return;

			string match = "";

			string customEscaped = Regex.Escape(ApplicationTracker.CustomPrefix );

			if( cat == null ) {
				match = "^{0}".Fmt( customEscaped );
			}
			else {
				match = "^{0}{1}$".Fmt( customEscaped, Regex.Escape( cat ) );
			}


			if( ftype == FilterType.Include ) {
				Include( op, "ga:eventCategory", Op.DoesMatchRegex, match );
			}
			else {
				Include( op, "ga:eventCategory", Op.DoesNotMatchRegex, match );
			}
		}

		/// <summary>
		/// Adds up to two filters, one on category and one on action, skipping whichever argument
		/// is null; Exclude turns each into a not-equals test.
		/// </summary>
		public void AddEventFilter( LogOp op, FilterType ftype, string cat, string action )
		{
			if( ftype == FilterType.Neutral ) return;

			if( cat != null ) {
				if( ftype == FilterType.Include ) {
					Include( op, "ga:eventCategory", Op.Equals, cat );
				}
				else {// FilterType.Exclude
					Include( op, "ga:eventCategory", Op.NotEquals, cat );
				}
			}

			if( action != null ) {
				if( ftype == FilterType.Include ) {
					Include( op, "ga:eventAction", Op.Equals, action );
				}
				else {// FilterType.Exclude
					Include( op, "ga:eventAction", Op.NotEquals, action );
				}
			}
		}

		/// <summary>
		/// Adds one geographic filter per region through the single-region Add, each joined with
		/// op.
		/// </summary>
		public void Add( LogOp op, FilterType inc, IEnumerable<UIRegion> what )
		{
			if( inc == FilterType.Neutral ) return;

			foreach( UIRegion ipath in what ) {
				Add( op, inc, ipath );
			}
		}

		/// <summary>
		/// Category paths become a "^path" prefix regex and other path types an exact comparison;
		/// neither is URL-escaped here, unlike in AddQueryPathFilter.
		/// </summary>
		public void Add( LogOp op, FilterType inc, QueryPath what )
		{
			if( inc == FilterType.Neutral ) return;

			if( what.PathType == QueryPath.Type.Category ) {
				if( inc == FilterType.Include ) {
					string re = "^{0}".Fmt( Regex.Escape( what.Path ) );
					Include( op, "ga:pagePath", Op.DoesMatchRegex, re );
				}
				else if( inc == FilterType.Exclude ) {
					string re = "^{0}".Fmt( Regex.Escape( what.Path ) );
					Include( op, "ga:pagePath", Op.DoesNotMatchRegex, re );
				}
			}
			else {
				if( inc == FilterType.Include ) {
					Include( op, "ga:pagePath", Op.Equals, what.Path );
				}
				else if( inc == FilterType.Exclude ) {
					Include( op, "ga:pagePath", Op.NotEquals, what.Path );
				}
			}

		}

		/// <summary>
		/// Appends an equality filter on ga:pagePath without clearing earlier ones, unlike
		/// SetPagePathFilter.
		/// </summary>
		public void AddPagePathFilter( LogOp op, string c )
		{
			Include( op, "ga:pagePath", c );
		}

		/// <summary>
		/// Replaces all ga:pagePath filters with those AddQueryPathFilter builds for what.
		/// </summary>
		public void SetQueryPathFilter( LogOp op, QueryPath what )
		{
			RemoveAll( "ga:pagePath" );
			AddQueryPathFilter( op, what );
		}

		/// <summary>
		/// Joins all paths into one regex alternation. A category P gives "(^P(/|$))", matching P
		/// and P/..., but with CategoryFilter.Unsafe "(^P)", which also matches longer paths
		/// starting with P. An exact path gives "(^P$)". Category sub-filters are collected
		/// separately and added as a second filter with the same operator.
		/// </summary>
		public void AddPagePathFilter( CategoryFilter cf, LogOp op, FilterType ftype, IEnumerable<QueryPath> paths )
		{
			if( ftype == FilterType.Neutral ) return;

			StringBuilder sbSuffix = new StringBuilder();
			StringBuilder sbOther = new StringBuilder();

			foreach( QueryPath qp in paths ) {
				// Filter-type paths take no separator here because AddFilterExpressions adds its
				// own "|" when the builder is not empty.
				if( sbSuffix.Length > 0 && qp.PathType != QueryPath.Type.Filter ) sbSuffix.Append( "|" );

				if( qp.PathType == QueryPath.Type.Category ) {
					string expr;

					if( cf == CategoryFilter.Unsafe ) {
						expr = "(^{0})".Fmt( Regex.Escape( qp.PathWithoutSlash ) );
					}
					else {
						expr = "(^{0}(/|$))".Fmt( Regex.Escape( qp.PathWithoutSlash ) );
					}

					expr = UriEscape( expr );

					sbSuffix.Append( expr );

					AddFilterExpressions( qp.Filters, sbOther );
				}
				else if( qp.PathType == QueryPath.Type.Filter ) {
					AddFilterExpressions( qp.Filters, sbSuffix );
				}
				else if( qp.PathType == QueryPath.Type.ExactPath ) {
					string expr = "(^{0}$)".Fmt( Regex.Escape( qp.Path ) );
					expr = UriEscape( expr );
					sbSuffix.Append( expr );
				}
				else {
					throw new NotImplementedException();
				}
			}

			// If paths is empty, a filter whose pattern is empty is still added.
			if( ftype == FilterType.Include ) {
				Include( op, "ga:pagePath", Op.DoesMatchRegex, sbSuffix.ToString() );
			}
			else {
				Include( op, "ga:pagePath", Op.DoesNotMatchRegex, sbSuffix.ToString() );
			}

			// Always include the substring paths, but obviously, do so only
			// when there are any to include.
			if( sbOther.Length > 0 ) {
				if( ftype == FilterType.Include ) {
					Include( op, "ga:pagePath", Op.DoesMatchRegex, sbOther.ToString() );
				}
				else {
					Include( op, "ga:pagePath", Op.DoesNotMatchRegex, sbOther.ToString() );
				}
			}
		}

		/// <summary>
		/// ROP delegates to AddPagePathFilter, excluding each of its Paths with safe category
		/// matching; other types add one filter, or two for a category with sub-filters.
		/// </summary>
		public void AddQueryPathFilter( LogOp op, QueryPath what )
		{
			if( what.PathType == QueryPath.Type.ROP ) {

				AddPagePathFilter( CategoryFilter.Safe, op, FilterType.Exclude, what.Paths );

			}
			else if( what.PathType == QueryPath.Type.ExactPath ) {
				string re = UriEscape( what.Path );
				Include( op, "ga:pagePath", re );
			}
			else if( what.PathType == QueryPath.Type.Category ) {
				string re = "^{0}".Fmt( Regex.Escape( what.Path ) );

				re = UriEscape( re );

				// Add the category
				Include( op, "ga:pagePath", Op.DoesMatchRegex, re );

				// Add the filters for the category
				if(what .Filters != null && what.Filters.FirstOrDefault() != null ) {
					// Category sub-filters are added with LogOp.And whatever op was passed, so
					// they narrow the category match.
					StringBuilder sb = new StringBuilder();
					AddFilterExpressions( what.Filters, sb );

					string fstr = sb.ToString();
					Include( LogOp.And, "ga:pagePath", Op.DoesMatchRegex, fstr );
				}
			}
			else if( what.PathType == QueryPath.Type.Filter ) {
				// The filter is only added when at least one expression was produced.
				StringBuilder sb = new StringBuilder();
				AddFilterExpressions( what.Filters, sb );
				if( sb.Length > 0 ) {
					string expr = sb.ToString();
					Include( LogOp.And, "ga:pagePath", Op.DoesMatchRegex, expr );
				}
			}
		}

		/// <summary>
		/// Appends one parenthesised regex per filter, separated by "|", and puts "|" before the
		/// first one too when sb already has content, so callers can share a builder. Regex text is
		/// used as written; other kinds go through Regex.Escape first, then everything is
		/// URL-escaped. Starts "news" gives "(^news)" and Ends "html" gives "(html$)".
		/// </summary>
		public void AddFilterExpressions( IEnumerable<QueryPathFilter> filters, StringBuilder sb )
		{
			foreach( QueryPathFilter qpf in filters ) {
				if( sb.Length > 0 ) sb.Append( "|" );

				if( qpf.FilterType == QueryPathFilter.Type.Regex ) {
					string re = qpf.Text;
					re = re.UrlEscapeDataString();
					sb.Append( "({0})".Fmt( re ) );
				}
				else if( qpf.FilterType == QueryPathFilter.Type.Substring ) {
					string re = Regex.Escape( qpf.Text );
					re = re.UrlEscapeDataString();
					sb.Append( "({0})".Fmt( re ) );
				}
				else if( qpf.FilterType == QueryPathFilter.Type.Starts ) {
					string re = Regex.Escape( qpf.Text );
					re = re.UrlEscapeDataString();
					sb.Append( "(^{0})".Fmt( re ) );
				}
				else if( qpf.FilterType == QueryPathFilter.Type.Ends ) {
					string re = Regex.Escape( qpf.Text );
					re = re.UrlEscapeDataString();
					sb.Append( "({0}$)".Fmt( re ) );
				}
				else if( qpf.FilterType == QueryPathFilter.Type.Extensions ) {
					// Each extension in the parsed list becomes its own "(\.ext$)" alternative.
					StringList sl = new StringList( qpf.Text, StringParseMethod.ExtensionsFilter );
					bool first = true;
					foreach( string ext in sl ) {
						if( !first ) sb.Append( "|" );
						first = false;

						string re = Regex.Escape( ext );
						re = re.UrlEscapeDataString();
						sb.Append( "(\\.{0}$)".Fmt( re ) );
					}
				}
				else {
					throw new NotImplementedException();
				}
			}
		}

		string UriEscape( string x )
		{
			string s2 = x.UrlEscapeDataString();
			return s2;
		}

		/// <summary>
		/// Replaces every filter on the dimension with one regex-match filter.
		/// </summary>
		public void SetRegexFilter( LogOp op, string dimension, string regexp )
		{
			RemoveAll( dimension );
			Include( op, dimension, Op.DoesMatchRegex, regexp );
		}

		// Paths, categories based on paths

		public void SetPageCategoryRegex( LogOp op, string regexp )
		{
			RemoveAll( "ga:pagePath" );
			Include( op, "ga:pagePath", Op.DoesMatchRegex, regexp );
		}

		/// <summary>
		/// Appends a regex-match filter without clearing earlier ga:pagePath filters.
		/// </summary>
		public void AddPageCategoryRegex( LogOp op, string regexp )
		{
			Include( op, "ga:pagePath", Op.DoesMatchRegex, regexp );
		}

		// Visits

		public void SetCountOfVistis( LogOp lop, Op aop, int x )
		{
			// Greater-than tests are written as a run of not-equals filters from 0 upward:
			// GreaterThanOrEqual 3 adds != 0, != 1, != 2, and GreaterThan 3 also adds != 3. For x
			// at or below zero, GreaterThanOrEqual adds nothing. Any operator other than these
			// four throws NotSupportedException after the old filters were already removed.
			RemoveAll( "ga:visitCount" );

			if( aop == Op.Equals ) {
				MetricFilter mf = new MetricFilter( lop, "ga:visitCount", aop, x );
				AddFilter( mf );
			}
			else if( aop == Op.NotEquals ) {
				MetricFilter mf = new MetricFilter( lop, "ga:visitCount", aop, x );
				AddFilter( mf );
			}
			else if( aop == Op.GreaterThanOrEqual ) {
				for( int i = 0; i < x; i++ ) {
					MetricFilter mf = new MetricFilter( lop, "ga:visitCount", Op.NotEquals, i );
					AddFilter( mf );
				}
			}
			else if( aop == Op.GreaterThan ) {
				for( int i = 0; i <= x; i++ ) {
					MetricFilter mf = new MetricFilter( lop, "ga:visitCount", Op.NotEquals, i );
					AddFilter( mf );
				}
			}
			else {
				throw new NotSupportedException();
			}

			Sort();
		}

		/// <summary>
		/// Google analytics raw filter
		/// </summary>
		/// <param name="what">Name of filter</param>
		/// <param name="aop">Filter operator</param>
		/// <param name="x">Value to check against</param>
		public void SetFilter( LogOp lop, string what, Op aop, int x )
		{
			// Replaces every filter on the named dimension with a single comparison against x.
			RemoveAll( what );
			MetricFilter mf = new MetricFilter( lop, what, aop, x );
			AddFilter( mf );
			Sort();
		}

		public void RemoveContinents()
		{
			RemoveAll( "ga:continent" );
		}

		public void IncludeContinent( LogOp op, string c )
		{
			Include( op, "ga:continent", c );
		}

		public void ExcludeContinent( LogOp op, string c )
		{
			Exclude( op, "ga:continent", c );
		}

		/// <summary>
		/// Removes all country (ga:country) filters from this filter,
		/// but preserves all other filter parts, such as browser, isp etc.
		/// </summary>
		public void RemoveCountries()
		{
			RemoveAll( "ga:country" );
		}

		/// <summary>
		/// Adds a country to the list of countries that return results for the query.
		/// When using this method you must first use <see cref="RemoveCountries"/> 
		/// to make sure that there are no country filters in this <see cref="FilterBuilder"/>.
		/// </summary>
		/// <param name="c"></param>
		public void IncludeCountry( LogOp op, string c )
		{
			Include( op, "ga:country", c );
		}

		public void ExcludeCountry( LogOp op, string c )
		{
			Exclude( op, "ga:country", c );
		}

		public void RemoveRegions()
		{
			RemoveAll( "ga:region" );
		}

		public void IncludeRegion( LogOp op, string c )
		{
			Include( op, "ga:region", c );
		}

		public void ExcludeRegion( LogOp op, string c )
		{
			Exclude( op, "ga:region", c );
		}

		public void RemoveCities()
		{
			RemoveAll( "ga:city" );
		}

		public void IncludeCity( LogOp op, string c )
		{
			Include( op, "ga:city", c );
		}

		public void ExcludeCity( LogOp op, string c )
		{
			Exclude( op, "ga:city", c );
		}

		/// <summary>
		/// Routes the region to the matching Include or Exclude call by its RegionType; a type not
		/// listed adds nothing.
		/// </summary>
		public void Add( LogOp op, FilterType inc, UIRegion what )
		{
			if( inc == FilterType.Neutral ) return;

			if( what.Type == UIRegion.RegionType.Continent ) {
				if( inc == FilterType.Include ) {
					IncludeContinent( op, what.Name );
				}
				else if( inc == FilterType.Exclude ) {
					ExcludeContinent( op, what.Name );
				}
			}
			else if( what.Type == UIRegion.RegionType.Country ) {
				if( inc == FilterType.Include ) {
					IncludeCountry( op, what.Name );
				}
				else if( inc == FilterType.Exclude ) {
					ExcludeCountry( op, what.Name );
				}
			}
			else if( what.Type == UIRegion.RegionType.Region )
			{
				if( inc == FilterType.Include ) {
					IncludeRegion( op, what.Name );
				}
				else if( inc == FilterType.Exclude ) {
					ExcludeRegion( op, what.Name );
				}
			}
			else if( what.Type == UIRegion.RegionType.City ) {
				if( inc == FilterType.Include ) {
					IncludeCity( op, what.Name );
				}
				else if( inc == FilterType.Exclude ) {
					ExcludeCity( op, what.Name );
				}
			}
		}

		/// <summary>
		/// Google analytics raw filter
		/// </summary>
		public void Include( LogOp lop, string what, Op op, string c )
		{
			// Appends the filter without removing earlier filters on the same dimension.
			AddFilter( new MetricFilter( lop, what, op, c ) );
			Sort();
		}

		public void AddFilter( MetricFilter mf )
		{
			_mList.Add( mf );
		}

		/// <summary>
		/// Uses EqualsCode directly as the operator text.
		/// </summary>
		public void Include( LogOp op, string what, string c )
		{
			AddFilter( new MetricFilter( op, what, EqualsCode, c ) );
			Sort();
		}

		public void Exclude( LogOp op, string what, string c )
		{
			AddFilter( new MetricFilter( op, what, NotEqualsCode, c ) );
			Sort();
		}

		public void Add( LogOp logop, FilterType type, string what, params string[] items )
		{
			Add( logop, type, what, (IEnumerable<string>)items );
		}

		/// <summary>
		/// Builds an alternation of exact, anchored matches, so items "a" and "b" give
		/// "(^a$)|(^b$)". Exclude uses the not-match operator; every other FilterType, Neutral
		/// included, uses the match operator. No items gives an empty pattern.
		/// </summary>
		public void Add( LogOp logop, FilterType type, string what, IEnumerable<string> items )
		{
			StringBuilder sb = new StringBuilder();

			foreach( string item in items ) {
				if( sb.Length > 0 ) {
					sb.Append( "|" );
				}

				string i = Regex.Escape( item );
				i = i.UrlEscapeDataString();

				sb.Append( "(^{0}$)".Fmt( i ) );
			}

			Op target = Op.DoesMatchRegex;
			if( type == FilterType.Exclude )
				target = Op.DoesNotMatchRegex;

			AddFilter( new MetricFilter( logop, what, target, sb.ToString() ) );
		}

		public void RemoveAll( string what )
		{
			// Walks backwards so RemoveAt does not shift entries not yet checked.
			for( int i = _mList.Count - 1; i >= 0; i-- ) {
				if( _mList[i].Left == what ) {
					_mList.RemoveAt( i );
				}
			}

			Sort();
		}

		/// <summary>
		/// Removes all geographical filters from the filter
		/// </summary>
		public void RemoveGeographicFilters()
		{
			// Clears the four dimensions that GeographicFilters yields and leaves all other
			// filters.
			RemoveCountries();
			RemoveContinents();
			RemoveRegions();
			RemoveCities();
		}

		/// <summary>
		/// Prefixes each filter with ';' unless its own text already starts with ';' or ',', so
		/// separators kept by the constructor survive, and the result usually begins with ';'.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			foreach( MetricFilter filter in _mList ) {
				string s = filter.ToString();

				if( s.StartsWith( ";" ) == false && s.StartsWith( "," ) == false ) {
					builder.Append( ";" );
				}

				builder.Append( s );
			}

			return builder.ToString();
		}

		/// <summary>
		/// With a single geographic filter, an equality shows just the value and a not-equals shows
		/// "ROW". With several, each shows "include" or "exclude" and the quoted value, and other
		/// operators show UIOperator and the quoted value, all joined by ", ".
		/// </summary>
		public string ToUIGeographicString()
		{
			StringBuilder sb = new StringBuilder();

			foreach( MetricFilter x in GeographicFilters ) {
				if( sb.Length > 0 ) sb.Append( ", " );

				if( x.Operator == FilterBuilder.EqualsCode ) {
					if( GeographicFilters.Count() > 1 ) {
						sb.Append( "include {0}".Fmt( x.Right.Quote() ) );
					}
					else {
						sb.Append( "{0}".Fmt( x.Right ) );
					}
				}
				else if( x.Operator == FilterBuilder.NotEqualsCode ) {
					if( GeographicFilters.Count() > 1 ) {
						sb.Append( "exclude {0}".Fmt( x.Right.Quote() ) );
					}
					else {
						sb.Append( "ROW" );
					}
				}
				else {
					sb.Append( "{0} {1}".Fmt( x.UIOperator, x.Right.Quote() ) );
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Operator text for display.
		/// </summary>
		public static string UIEqualsCode = "==";
		public static string UINotEqualsCode = "!=";
		public static string UIGreaterThanCode = ">";
		public static string UILesserThanCode = "<";
		public static string UIGreaterThanOrEqualCode = ">=";
		public static string UILesserThanOrEqualCode = "<=";
		public static string UIDoesMatchRegexCode = "=~";
		public static string UIDoesNotMatchRegexCode = "!~";
		public static string UIDoesContainSubstringCode = "=@";
		public static string UIDoesNotContainSubstringCode = "!@";

	}
}
