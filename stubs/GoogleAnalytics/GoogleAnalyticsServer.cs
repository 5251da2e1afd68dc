// Stand-in for Google Analytics as BELRIDOR's DataFeed calls it: Google's ClientLogin
// (POST /accounts/ClientLogin) and the GA Data Export API v2 data feed (GET /analytics/feeds/data)
// and account feed (GET /analytics/feeds/accounts/default), served over HTTP (HttpStandIn).
// It signs in the accounts of its data set and computes every feed from that data set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace GoogleAnalyticsStandIn
{
    public class GoogleAnalyticsServer : BELRIDOR.Stubs.Servers.HttpStandIn
    {
        static readonly XNamespace _smAtom = "http://www.w3.org/2005/Atom";
        static readonly XNamespace _smDxp = "http://schemas.google.com/analytics/2009";
        static readonly XNamespace _smOpenSearch = "http://a9.com/-/spec/opensearch/1.1/";

        readonly AnalyticsData _mData;
        readonly Dictionary<string, StandInAccount> _mTokens = new Dictionary<string, StandInAccount>();

        public GoogleAnalyticsServer(AnalyticsData data)
        {
            _mData = data;
        }

        /// <summary>The address once started ("http://HOST:PORT"), as GoogleAnalyticsAddresses.GoogleServer takes it.</summary>
        protected override string AddressBelow(string root)
        {
            return root.TrimEnd('/');
        }

        protected override void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath;
                if (path == "/accounts/ClientLogin" && context.Request.HttpMethod == "POST")
                    AnswerClientLogin(context);
                else if (path == "/analytics/feeds/data" && context.Request.HttpMethod == "GET")
                    AnswerDataFeed(context);
                else if (path == "/analytics/feeds/accounts/default" && context.Request.HttpMethod == "GET")
                    AnswerAccountFeed(context);
                else
                    Write(response, 404, "text/plain", "Not found: " + path);
            }
            catch (QueryException ex)
            {
                Write(response, 400, "text/plain", ex.Message);
            }
            catch (ArgumentException ex)
            {
                Write(response, 400, "text/plain", ex.Message);
            }
        }

        protected override void OnFailure(HttpListenerContext context, Exception ex)
        {
            Write(context.Response, 500, "text/plain", ex.ToString());
        }

        /// <summary>Checks Email and Passwd of the form; answers SID/LSID/Auth lines, or 403 Error=BadAuthentication.</summary>
        void AnswerClientLogin(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var form = HttpUtility.ParseQueryString(body);

            // Only Email and Passwd decide the answer here; accountType, service and source are
            // not checked, unlike Google's ClientLogin, which requires a service and can also
            // answer with errors such as CaptchaRequired.
            var account = _mData.FindAccount(form["Email"], form["Passwd"]);
            if (account == null)
            {
                Write(context.Response, 403, "text/plain", "Error=BadAuthentication\n");
                return;
            }

            string token = Guid.NewGuid().ToString("N");
            // A token issued here stays valid for as long as this server runs, unlike ClientLogin
            // Auth tokens, which expire after a period.
            lock (_mTokens)
                _mTokens[token] = account;
            Write(context.Response, 200, "text/plain",
                "SID=" + Guid.NewGuid().ToString("N") + "\nLSID=" + Guid.NewGuid().ToString("N") + "\nAuth=" + token + "\n");
        }

        /// <summary>The account of the request's "Authorization: GoogleLogin auth=TOKEN" header, or null (then 401 is sent).</summary>
        StandInAccount Authorize(HttpListenerContext context)
        {
            const string scheme = "GoogleLogin auth=";
            var header = context.Request.Headers["Authorization"];
            StandInAccount account = null;
            if (header != null && header.StartsWith(scheme))
                lock (_mTokens)
                    _mTokens.TryGetValue(header.Substring(scheme.Length).Trim(), out account);
            if (account == null)
                Write(context.Response, 401, "text/plain", "Token invalid");
            return account;
        }

        void AnswerDataFeed(HttpListenerContext context)
        {
            var account = Authorize(context);
            if (account == null)
                return;

            var query = DataQuery.Parse(context.Request.QueryString);
            var profile = account.Profiles.FirstOrDefault(p => p.TableId == query.Ids);
            if (profile == null)
            {
                Write(context.Response, 403, "text/plain", "User does not have permission to view this profile: " + query.Ids);
                return;
            }

            var result = query.Run(profile);
            var self = "http://www.google.com/analytics/feeds/data" + context.Request.Url.Query;
            var feed = new XElement(_smAtom + "feed",
                new XAttribute("xmlns", _smAtom.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "dxp", _smDxp.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "openSearch", _smOpenSearch.NamespaceName),
                new XElement(_smAtom + "id", self),
                new XElement(_smAtom + "updated", XmlDate(DateTime.Now)),
                new XElement(_smAtom + "title", "Google Analytics Data for Profile " + profile.ProfileId),
                new XElement(_smAtom + "link", new XAttribute("rel", "self"), new XAttribute("type", "application/atom+xml"), new XAttribute("href", self)),
                new XElement(_smAtom + "author", new XElement(_smAtom + "name", "Google Analytics")),
                new XElement(_smOpenSearch + "totalResults", result.Rows.Count),
                new XElement(_smOpenSearch + "startIndex", query.StartIndex),
                new XElement(_smOpenSearch + "itemsPerPage", query.MaxResults),
                new XElement(_smDxp + "aggregates", query.Metrics.Select((m, i) => Metric(m, result.Aggregates[i]))),
                new XElement(_smDxp + "dataSource",
                    new XElement(_smDxp + "tableId", profile.TableId),
                    new XElement(_smDxp + "tableName", profile.Title)),
                new XElement(_smDxp + "startDate", query.StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                new XElement(_smDxp + "endDate", query.EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));

            foreach (var row in result.Rows.Skip(query.StartIndex - 1).Take(query.MaxResults))
            {
                var title = string.Join(" | ", query.Dimensions.Select((d, i) => d + "=" + row.Dimensions[i]));
                feed.Add(new XElement(_smAtom + "entry",
                    new XElement(_smAtom + "id", self),
                    new XElement(_smAtom + "updated", XmlDate(query.EndDate)),
                    new XElement(_smAtom + "title", new XAttribute("type", "text"), title),
                    new XElement(_smAtom + "link", new XAttribute("rel", "alternate"), new XAttribute("type", "text/html"), new XAttribute("href", "http://www.google.com/analytics")),
                    query.Dimensions.Select((d, i) => new XElement(_smDxp + "dimension", new XAttribute("name", d), new XAttribute("value", row.Dimensions[i]))),
                    query.Metrics.Select((m, i) => Metric(m, row.Metrics[i]))));
            }
            SendFeed(context.Response, feed);
        }

        /// <summary>Lists the profiles of the signed-in account.</summary>
        void AnswerAccountFeed(HttpListenerContext context)
        {
            var account = Authorize(context);
            if (account == null)
                return;

            var feed = new XElement(_smAtom + "feed",
                new XAttribute("xmlns", _smAtom.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "dxp", _smDxp.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "openSearch", _smOpenSearch.NamespaceName),
                new XElement(_smAtom + "id", "http://www.google.com/analytics/feeds/accounts/" + account.Email),
                new XElement(_smAtom + "updated", XmlDate(DateTime.Now)),
                new XElement(_smAtom + "title", "Profile list for " + account.Email),
                new XElement(_smOpenSearch + "totalResults", account.Profiles.Count),
                new XElement(_smOpenSearch + "startIndex", 1),
                new XElement(_smOpenSearch + "itemsPerPage", account.Profiles.Count));

            foreach (var profile in account.Profiles)
            {
                feed.Add(new XElement(_smAtom + "entry",
                    new XElement(_smAtom + "id", "http://www.google.com/analytics/feeds/accounts/" + profile.TableId),
                    new XElement(_smAtom + "updated", XmlDate(DateTime.Now)),
                    new XElement(_smAtom + "title", new XAttribute("type", "text"), profile.Title),
                    new XElement(_smAtom + "link", new XAttribute("rel", "alternate"), new XAttribute("type", "text/html"), new XAttribute("href", "http://www.google.com/analytics")),
                    Property("ga:accountId", account.AccountId),
                    Property("ga:accountName", account.AccountName),
                    Property("ga:profileId", profile.ProfileId),
                    Property("ga:webPropertyId", profile.WebPropertyId),
                    new XElement(_smDxp + "tableId", profile.TableId)));
            }
            SendFeed(context.Response, feed);
        }

        static XElement Metric(string name, double value)
        {
            string type = AnalyticsData.Metrics[name];
            string text = type == "integer"
                ? ((long)Math.Round(value)).ToString(CultureInfo.InvariantCulture)
                : value.ToString("0.0##", CultureInfo.InvariantCulture);
            return new XElement(_smDxp + "metric",
                new XAttribute("confidenceInterval", "0.0"),
                new XAttribute("name", name),
                new XAttribute("type", type),
                new XAttribute("value", text));
        }

        static XElement Property(string name, string value)
        {
            return new XElement(_smDxp + "property", new XAttribute("name", name), new XAttribute("value", value ?? ""));
        }

        static string XmlDate(DateTime d)
        {
            return d.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }

        static void SendFeed(HttpListenerResponse response, XElement feed)
        {
            Write(response, 200, "application/atom+xml; charset=UTF-8", new XDocument(new XDeclaration("1.0", "UTF-8", null), feed).Declaration + feed.ToString(SaveOptions.DisableFormatting));
        }
    }
}
