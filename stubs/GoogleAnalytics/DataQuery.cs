// Stand-in for Google Analytics (the GA Data Export API v2 data feed): a data feed query
// (ids, dimensions, metrics, filters, sort, start-date/end-date, start-index/max-results) and
// its evaluation over a profile's records: date range, dimension filters, grouping by the
// dimensions with the metrics summed, metric filters, sorting and paging.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GoogleAnalyticsStandIn
{
    /// <summary>A query the feed can't answer; the server answers 400 with the message.</summary>
    public class QueryException : Exception
    {
        public QueryException(string message) : base(message) { }
    }

    /// <summary>One row of a result: the values of the query's dimensions and metrics, in their order.</summary>
    public class ResultRow
    {
        public string[] Dimensions { get; set; }
        public double[] Metrics { get; set; }
    }

    /// <summary>The rows a query yields (all of them, before paging) and the metric totals.</summary>
    public class QueryResult
    {
        public List<ResultRow> Rows { get; set; }
        public double[] Aggregates { get; set; }
    }

    public class DataQuery
    {
        const int MaxDimensions = 7;
        const int MaxMetrics = 10;

        public string Ids { get; private set; }
        public List<string> Dimensions { get; private set; }
        public List<string> Metrics { get; private set; }
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
        public List<string> Sort { get; private set; }
        public int StartIndex { get; private set; }
        public int MaxResults { get; private set; }

        /// <summary>The filters: AND of OR-groups of single conditions.</summary>
        List<List<Condition>> _mFilters = new List<List<Condition>>();

        /// <summary>
        /// Only ids, dimensions, metrics, filters, sort, start-date, end-date, start-index and
        /// max-results are read here; any other parameter, such as segment, is ignored, whereas the
        /// real data feed applies a segment to the data before evaluating the query.
        /// </summary>
        public static DataQuery Parse(NameValueCollection q)
        {
            var query = new DataQuery();
            query.Ids = q["ids"];
            if (string.IsNullOrEmpty(query.Ids) || !query.Ids.StartsWith("ga:"))
                throw new QueryException("Invalid value for ids parameter: " + query.Ids);

            query.Dimensions = SplitList(q["dimensions"]);
            query.Metrics = SplitList(q["metrics"]);
            if (query.Metrics.Count == 0)
                throw new QueryException("At least one metric must be specified");
            if (query.Metrics.Count > MaxMetrics || query.Dimensions.Count > MaxDimensions)
                throw new QueryException("Too many dimensions or metrics");
            foreach (var m in query.Metrics)
                if (!AnalyticsData.Metrics.ContainsKey(m))
                    throw new QueryException("Invalid metric: " + m);
            foreach (var d in query.Dimensions)
                if (AnalyticsData.Metrics.ContainsKey(d) || !d.StartsWith("ga:"))
                    throw new QueryException("Invalid dimension: " + d);

            query.StartDate = ParseDate(q["start-date"], "start-date");
            query.EndDate = ParseDate(q["end-date"], "end-date");
            if (query.EndDate < query.StartDate)
                throw new QueryException("end-date is before start-date");

            query.Sort = SplitList(q["sort"]);
            foreach (var s in query.Sort)
            {
                var name = s.TrimStart('-');
                if (!query.Dimensions.Contains(name) && !query.Metrics.Contains(name))
                    throw new QueryException("Sort key is not among the dimensions or metrics: " + s);
            }

            query.StartIndex = ParseInt(q["start-index"], 1, "start-index");
            query.MaxResults = Math.Min(ParseInt(q["max-results"], 1000, "max-results"), 10000);

            if (!string.IsNullOrEmpty(q["filters"]))
            {
                foreach (var and in SplitUnescaped(q["filters"], ';'))
                {
                    var group = SplitUnescaped(and, ',').Select(Condition.Parse).ToList();
                    if (group.Any(p => p.IsMetric) && group.Any(p => !p.IsMetric))
                        throw new QueryException("Dimension and metric filters can't be combined with OR: " + and);
                    query._mFilters.Add(group);
                }
            }
            return query;
        }

        public QueryResult Run(StandInProfile profile)
        {
            var dimensionFilters = _mFilters.Where(g => !g[0].IsMetric).ToList();
            var metricFilters = _mFilters.Where(g => g[0].IsMetric).ToList();

            var groups = new Dictionary<string, ResultRow>();
            var order = new List<ResultRow>();
            foreach (var record in profile.Rows)
            {
                var date = DateTime.ParseExact(record["ga:date"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (date < StartDate || date > EndDate)
                    continue;
                if (!dimensionFilters.All(g => g.Any(c => c.Matches(GetDimension(record, date, c.Name)))))
                    continue;

                var dims = Dimensions.Select(d => GetDimension(record, date, d)).ToArray();
                var key = string.Join("\u0001", dims);
                ResultRow row;
                if (!groups.TryGetValue(key, out row))
                {
                    row = new ResultRow { Dimensions = dims, Metrics = new double[Metrics.Count] };
                    groups[key] = row;
                    order.Add(row);
                }
                for (int i = 0; i < Metrics.Count; i++)
                    row.Metrics[i] += GetMetric(record, Metrics[i]);
            }

            var rows = order.Where(r => metricFilters.All(g => g.Any(c => c.Matches(r.Metrics[MetricIndex(c.Name)])))).ToList();
            rows.Sort(Compare);

            var totals = new double[Metrics.Count];
            foreach (var r in rows)
                for (int i = 0; i < totals.Length; i++)
                    totals[i] += r.Metrics[i];

            return new QueryResult { Rows = rows, Aggregates = totals };
        }

        int MetricIndex(string name)
        {
            int i = Metrics.IndexOf(name);
            if (i < 0)
                throw new QueryException("A metric filter must name one of the query's metrics: " + name);
            return i;
        }

        int Compare(ResultRow a, ResultRow b)
        {
            var keys = Sort.Count > 0 ? Sort : Dimensions;
            foreach (var key in keys)
            {
                bool descending = key.StartsWith("-");
                var name = key.TrimStart('-');
                int c;
                int d = Dimensions.IndexOf(name);
                if (d >= 0)
                    c = string.CompareOrdinal(a.Dimensions[d], b.Dimensions[d]);
                else
                    c = a.Metrics[Metrics.IndexOf(name)].CompareTo(b.Metrics[Metrics.IndexOf(name)]);
                if (c != 0)
                    return descending ? -c : c;
            }
            return 0;
        }

        /// <summary>A dimension's value for a record; the date dimensions come from its date.</summary>
        static string GetDimension(Dictionary<string, string> record, DateTime date, string name)
        {
            switch (name)
            {
                case "ga:date": return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                case "ga:year": return date.ToString("yyyy", CultureInfo.InvariantCulture);
                case "ga:month": return date.ToString("MM", CultureInfo.InvariantCulture);
                case "ga:day": return date.ToString("dd", CultureInfo.InvariantCulture);
                case "ga:week": return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Sunday).ToString("00", CultureInfo.InvariantCulture);
                case "ga:dayOfWeek": return ((int)date.DayOfWeek).ToString(CultureInfo.InvariantCulture);
            }
            string value;
            return record.TryGetValue(name, out value) && value.Length > 0 ? value : "(not set)";
        }

        static double GetMetric(Dictionary<string, string> record, string name)
        {
            string value;
            double d;
            if (record.TryGetValue(name, out value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            return 0;
        }

        static List<string> SplitList(string s)
        {
            if (string.IsNullOrEmpty(s))
                return new List<string>();
            return s.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
        }

        static DateTime ParseDate(string s, string name)
        {
            DateTime d;
            if (s == null || !DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                throw new QueryException("Invalid value for " + name + " parameter: " + s);
            return d;
        }

        static int ParseInt(string s, int def, string name)
        {
            if (string.IsNullOrEmpty(s))
                return def;
            int i;
            if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) || i < 1)
                throw new QueryException("Invalid value for " + name + " parameter: " + s);
            return i;
        }

        /// <summary>Splits at sep where it is not escaped by a backslash (the escapes stay in the parts); an empty part is nothing.</summary>
        static List<string> SplitUnescaped(string s, char sep)
        {
            var parts = new List<string>();
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    sb.Append(s[i]).Append(s[i + 1]);
                    i++;
                }
                else if (s[i] == sep)
                {
                    parts.Add(sb.ToString());
                    sb.Length = 0;
                }
                else
                    sb.Append(s[i]);
            }
            parts.Add(sb.ToString());
            return parts.Where(p => p.Length > 0).ToList();
        }

        /// <summary>One filter condition, such as ga:country==Germany, ga:pagePath=~^/en/ or ga:visits&gt;10.</summary>
        class Condition
        {
            static readonly Regex _smSyntax = new Regex(@"^(ga:\w+)(==|!=|>=|<=|=~|!~|=@|!@|>|<)(.*)$", RegexOptions.Singleline);

            public string Name { get; private set; }
            public string Op { get; private set; }
            public string Operand { get; private set; }
            public bool IsMetric { get { return AnalyticsData.Metrics.ContainsKey(Name); } }

            public static Condition Parse(string text)
            {
                var m = _smSyntax.Match(text);
                if (!m.Success)
                    throw new QueryException("Invalid filter: " + text);
                var c = new Condition
                {
                    Name = m.Groups[1].Value,
                    Op = m.Groups[2].Value,
                    Operand = m.Groups[3].Value.Replace("\\,", ",").Replace("\\;", ";").Replace("\\\\", "\\"),
                };
                var metricOps = new[] { "==", "!=", ">", "<", ">=", "<=" };
                var dimensionOps = new[] { "==", "!=", "=~", "!~", "=@", "!@" };
                if (!(c.IsMetric ? metricOps : dimensionOps).Contains(c.Op))
                    throw new QueryException("Invalid operator for " + c.Name + ": " + c.Op);
                if (c.IsMetric)
                {
                    double d;
                    if (!double.TryParse(c.Operand, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        throw new QueryException("Invalid number in filter: " + text);
                }
                return c;
            }

            public bool Matches(string value)
            {
                switch (Op)
                {
                    case "==": return value == Operand;
                    case "!=": return value != Operand;
                    case "=~": return Regex.IsMatch(value, Operand, RegexOptions.IgnoreCase);
                    case "!~": return !Regex.IsMatch(value, Operand, RegexOptions.IgnoreCase);
                    case "=@": return value.IndexOf(Operand, StringComparison.OrdinalIgnoreCase) >= 0;
                    case "!@": return value.IndexOf(Operand, StringComparison.OrdinalIgnoreCase) < 0;
                }
                return false;
            }

            public bool Matches(double value)
            {
                double operand = double.Parse(Operand, NumberStyles.Float, CultureInfo.InvariantCulture);
                switch (Op)
                {
                    case "==": return value == operand;
                    case "!=": return value != operand;
                    case ">": return value > operand;
                    case "<": return value < operand;
                    case ">=": return value >= operand;
                    case "<=": return value <= operand;
                }
                return false;
            }
        }
    }
}
