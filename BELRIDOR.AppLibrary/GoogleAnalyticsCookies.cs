/*
 * Builds and parses Google Analytics style __utma/__utmz cookie strings for a site. The site
 * constructor reads and updates values stored per site in the shared registry (visitor id, first
 * and previous visit, visit count) and joins the cookie values into Source, separated by ";+". The
 * URL constructor reverses this: it splits the same format out of a URL argument and fills the
 * fields back in without touching storage. Times are whole seconds since the Unix epoch.
 */
using System;
using System.Text;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
public class GoogleAnalyticsCookies
{
    public string Site { get; set; }

    public DateTime FirstVisitTime { get; private set; }
    public DateTime PreviousVisitTime { get; private set; }

    public int VisitCount { get; private set; }

    public uint VisitorID { get; private set; }
    public uint SessionID { get; private set; }

    public string UTMA { get; private set; }
    public string UTMB { get; private set; }
    public string UTMC { get; private set; }
    public string UTMV { get; private set; }
    public string UTMZ { get; private set; }

    public string Source { get; private set; }

    // Source
    public string UTMCCN { get; private set; }
    public string UTMCSR { get; private set; }
    public string UTMCMD { get; private set; }

    public int PageViewCountThisSession { get; private set; }
    public DateTime CurrentVisitStartTime { get; private set; }

    public static string UTMAParam { get { return "__utma"; } }
    public static string UTMBParam { get { return "__utmb"; } }
    public static string UTMCParam { get { return "__utmc"; } }
    public static string UTMZParam { get { return "__utmz"; } }
    public static string UTMVParam { get { return "__utmv"; } }

    public GoogleAnalyticsCookies(string site)
        : this(site, DateTime.Now)
    { }

    public GoogleAnalyticsCookies(string site, DateTime time)
    {
        Site = site;
        // SessionID is fresh for each instance. The site's string hash, taken unsigned, serves as
        // the domain id in every cookie.
        SessionID = (uint)Guid.NewGuid().GetHashCode();
        uint domainHash = (uint)Site.GetHashCode();

        // VisitorID is created once and reused by later constructions; a stored value that fails
        // to parse falls back to 1.
        if (GetCookie("VisitorID") == null) SetCookie("VisitorID", ((uint)Guid.NewGuid().GetHashCode()).ToString());
        VisitorID = uint.TryParse(GetCookie("VisitorID"), out uint storedVisitorID) ? storedVisitorID : 1;

        FirstVisitTime = GetFirstVisit(time);
        long slvFirstVisit = GetJavaScriptTime(FirstVisitTime);

        // The previous visit must be read before SetPreviousVisit overwrites it with this visit's
        // start. On a first run both equal time.
        PreviousVisitTime = GetPreviousVisit(time);
        long slvPreviousVisit = GetJavaScriptTime(PreviousVisitTime);

        CurrentVisitStartTime = time;
        long slvCurrentVisitStarttime = GetJavaScriptTime(CurrentVisitStartTime);

        SetPreviousVisit(CurrentVisitStartTime);

        // Each construction counts as one visit, so a stored count of 3 becomes 4 and is saved.
        VisitCount = IncVisitCount();

        // Setup for now as Direct visit
        UTMCSR = "(direct)";
        UTMCCN = "(direct)";
        UTMCMD = "(none)";

        // UTMA: domain id, visitor id, first visit, previous visit, current visit, visit count
        UTMA = $"{domainHash}.{VisitorID}.{slvFirstVisit}.{slvPreviousVisit}.{slvCurrentVisitStarttime}.{VisitCount}";
        UTMZ = $"{domainHash}.{VisitorID}.{slvFirstVisit}.{VisitCount}.utmcsr={UTMCSR}|utmccn={UTMCCN}|utmcmd={UTMCMD}";

        StringBuilder s = new StringBuilder();
        // In this constructor UTMB, UTMC and UTMV stay null, so Source is "__utma=…;+__utmz=…".
        // Every piece but the closing __utmz ends with ";+", which the URL constructor splits on.
        if (UTMA != null)
        {
            s.Append(UTMAParam);
            s.Append("=");
            s.Append(UTMA);
            s.Append(";");
            s.Append("+");
        }
        if (UTMB != null)
        {
            s.Append(UTMBParam);
            s.Append("=");
            s.Append(UTMB);
            s.Append(";");
            s.Append("+");
        }
        if (UTMC != null)
        {
            s.Append(UTMCParam);
            s.Append("=");
            s.Append(UTMC);
            s.Append(";");
            s.Append("+");
        }
        if (UTMV != null)
        {
            s.Append(UTMVParam);
            s.Append("=");
            s.Append(UTMV);
            s.Append(";");
            s.Append("+");
        }
        if (UTMZ != null)
        {
            s.Append(UTMZParam);
            s.Append("=");
            s.Append(UTMZ);
        }
        Source = s.ToString();
    }

    public void IncPageViewCountThisSession()
    {
        PageViewCountThisSession++;
        long slvCurrentViewTime = GetJavaScriptTime(DateTime.Now);
        uint domainHash = (uint)Site.GetHashCode();
        // Only UTMB changes, while Source keeps the string built earlier. For example, the third
        // view gives "H.3.10.T".
        UTMB = $"{domainHash}.{PageViewCountThisSession}.10.{slvCurrentViewTime}";
    }

    public GoogleAnalyticsCookies(IUrl url)
    {
        Source = url.GetUnescapedArgument(GoogleAnalyticsSession.CookiesParam, "");
        // Turning ";+" into newlines restores one name=value pair per line.
        string s = Source.Replace(";+", "\n");
        StringList sr = new StringList(s, StringParseMethod.Newlines);
        foreach(string scr in sr)
        {
            // Values are matched by name prefix, and each value is the text after "name=".
            if (scr.StartsWith(UTMAParam)) UTMA = scr.Substring((UTMAParam + "=").Length);
            else if (scr.StartsWith(UTMBParam)) UTMB = scr.Substring((UTMBParam + "=").Length);
            else if (scr.StartsWith(UTMCParam)) UTMC = scr.Substring((UTMCParam + "=").Length);
            else if (scr.StartsWith(UTMVParam)) UTMV = scr.Substring((UTMVParam + "=").Length);
            else if (scr.StartsWith(UTMZParam)) UTMZ = scr.Substring((UTMZParam + "=").Length);
        }
        if (!UTMA.IsNull())
        {
            //__utma=107438585.1476595739.1281647631.1285314400.1285315719.76
            var param = UTMA.Split('.');
            // param[0], the domain hash, is skipped. Fields 1 to 5 are the visitor id, three visit
            // times in seconds and the count.
            VisitorID = uint.Parse(param[1]);
            FirstVisitTime = FromJavaScriptTime(int.Parse(param[2]));
            PreviousVisitTime = FromJavaScriptTime(int.Parse(param[3]));
            CurrentVisitStartTime = FromJavaScriptTime(int.Parse(param[4]));
            VisitCount = (int)uint.Parse(param[5]);
        }
        if (!UTMZ.IsNull())
        {
            //__utmz=107438585.1281647631.1.1.utmcsr=(direct)|utmccn=(direct)|utmcmd=(none) 
            //__utmz=107438585.1281647631.1.1.utmcsr=google|utmccn=(organic)|utmcmd=organic|utmctr=(not%20provided)
            int pp = UTMZ.IndexOf("utmcsr=");
            // A match at position 0 is ignored, because "utmcsr=" follows the numeric fields.
            if (pp > 0)
            {
                var s2 = UTMZ.Substring(pp);
                // Parts are split on pipes, and unknown keys such as utmctr are ignored.
                var param = new StringList(s2, StringParseMethod.Pipe);
                foreach(string part in param)
                {
                    if (part.StartsWith("utmcsr="))
                        UTMCSR = part.Substring("utmcsr=".Length);
                    else if (part.StartsWith("utmccn="))
                        UTMCCN = part.Substring("utmccn=".Length);
                    else if (part.StartsWith("utmcmd="))
                        UTMCMD = part.Substring("utmcmd=".Length);
                }
            }
        }
    }

    DateTime FromJavaScriptTime(int seconds)
    {
        DateTime dt = new DateTime(1970, 1, 1).AddSeconds(seconds);
        return dt;
    }

    long GetJavaScriptTime(DateTime d)
    {
        // Truncates to whole seconds since the Unix epoch. The DateTime's Kind is not converted,
        // so a local time stays local.
        return (long)(d.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
    }

    string GetCookie(string prop)
    {
        // Each value is stored per site under a path such as GoogleAnalytics/{Site}/VisitCount.
        string s = $"GoogleAnalytics/{Site}/{prop}";
        return Registry.Shared.GetString(s);
    }

    void SetCookie(string prop, object oval)
    {
        string val = Value.GetStringValue(oval, "");
        string s = $"GoogleAnalytics/{Site}/{prop}";
        Registry.Shared.Set(s, val);
    }

    DateTime GetFirstVisit(DateTime t)
    {
        string s;
        s = GetCookie("FirstVisit");
        // When the value is missing, t is stored and used as the fallback, so the first visit is
        // fixed by the first construction.
        if (s == null) SetCookie("FirstVisit", t);
        var d = Value.GetDateTimeValue(s, t);
        return d;
    }

    void SetPreviousVisit(DateTime t)
    {
        SetCookie("PreviousVisit", t);
    }

    DateTime GetPreviousVisit(DateTime t)
    {
        string s;
        s = GetCookie("PreviousVisit");
        if (s == null) SetCookie("PreviousVisit", t);
        var d = Value.GetDateTimeValue(s, t);
        return d;
    }

    int IncVisitCount()
    {
        var v = Value.GetIntValue(GetCookie("VisitCount"), 0);
        v++;
        SetCookie("VisitCount", v);
        return v;
    }

    public override string ToString()
    {
        if (Source == null) return base.ToString();
        return Source;
    }
}
}
