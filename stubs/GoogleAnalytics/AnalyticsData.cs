// Stand-in for Google Analytics (the ClientLogin service and the GA Data Export API v2 feeds):
// the data set the stand-in answers from - accounts with their passwords, their profiles, and
// each profile's visit records (one record per date and combination of dimension values).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GoogleAnalyticsStandIn
{
    /// <summary>A Google account that may sign in, with the Analytics profiles it can read.</summary>
    public class StandInAccount
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string AccountId { get; set; }
        public string AccountName { get; set; }
        public List<StandInProfile> Profiles { get; private set; }

        public StandInAccount()
        {
            Profiles = new List<StandInProfile>();
        }
    }

    /// <summary>An Analytics profile (table "ga:ID") and its visit records.</summary>
    public class StandInProfile
    {
        public string ProfileId { get; set; }
        public string WebPropertyId { get; set; }
        public string Title { get; set; }

        /// <summary>The records: dimension and metric values by name ("ga:date" is yyyy-MM-dd).</summary>
        public List<Dictionary<string, string>> Rows { get; private set; }

        public string TableId
        {
            get { return "ga:" + ProfileId; }
        }

        public StandInProfile()
        {
            Rows = new List<Dictionary<string, string>>();
        }
    }

    /// <summary>
    /// The data set, read from XML:
    /// &lt;GoogleAnalyticsData&gt;
    ///   &lt;Account email="..." password="..." accountId="..." accountName="..."&gt;
    ///     &lt;Profile id="12345" webPropertyId="UA-1-1" title="www.example.org"&gt;
    ///       &lt;Row date="2009-01-05" medium="organic" source="google" country="Germany" pagePath="/" visits="12" pageviews="30" .../&gt;
    /// Every attribute of a Row is a dimension or a metric (see Metrics) without its "ga:" prefix.
    /// </summary>
    public class AnalyticsData
    {
        /// <summary>The metrics the stand-in computes (summed over records) and their feed types.</summary>
        public static readonly Dictionary<string, string> Metrics = new Dictionary<string, string>
        {
            { "ga:visits", "integer" },
            { "ga:visitors", "integer" },
            { "ga:newVisits", "integer" },
            { "ga:pageviews", "integer" },
            { "ga:uniquePageviews", "integer" },
            { "ga:entrances", "integer" },
            { "ga:exits", "integer" },
            { "ga:bounces", "integer" },
            { "ga:timeOnSite", "time" },
            { "ga:timeOnPage", "time" },
        };

        public List<StandInAccount> Accounts { get; private set; }

        public AnalyticsData()
        {
            Accounts = new List<StandInAccount>();
        }

        public static AnalyticsData Load(string path)
        {
            return Load(XDocument.Load(path));
        }

        public static AnalyticsData Load(XDocument doc)
        {
            var data = new AnalyticsData();
            foreach (var a in doc.Root.Elements("Account"))
            {
                var account = new StandInAccount
                {
                    Email = (string)a.Attribute("email"),
                    Password = (string)a.Attribute("password"),
                    AccountId = (string)a.Attribute("accountId"),
                    AccountName = (string)a.Attribute("accountName"),
                };
                foreach (var p in a.Elements("Profile"))
                {
                    var profile = new StandInProfile
                    {
                        ProfileId = (string)p.Attribute("id"),
                        WebPropertyId = (string)p.Attribute("webPropertyId"),
                        Title = (string)p.Attribute("title"),
                    };
                    foreach (var r in p.Elements("Row"))
                    {
                        var row = new Dictionary<string, string>();
                        foreach (var attr in r.Attributes())
                            row["ga:" + attr.Name.LocalName] = attr.Value;
                        DateTime date;
                        string text;
                        if (!row.TryGetValue("ga:date", out text) || !DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                            throw new FormatException("Each Row needs a date=\"yyyy-MM-dd\" (profile " + profile.ProfileId + ")");
                        profile.Rows.Add(row);
                    }
                    account.Profiles.Add(profile);
                }
                data.Accounts.Add(account);
            }
            return data;
        }

        /// <summary>The account with this e-mail (case-insensitive) and password, or null.</summary>
        public StandInAccount FindAccount(string email, string password)
        {
            return Accounts.FirstOrDefault(p => string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase) && p.Password == password);
        }
    }
}
