/*
 * Formats a TimeSpan as a short, readable duration whose precision drops as the span grows,
 * falling back to the standard TimeSpan format from 31 days.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods_TimeSpan
    {
        public static string ToPrettyString(this TimeSpan self)
        {
            string s = "s";
            string m = "m";
            string h = "h";
            string d = "day(s)";

            // Under a minute
            if (self.TotalSeconds < 60)
            {
                return "{0}{1}".Fmt(Math.Round(self.TotalSeconds), s);
            }

            // 10 minutes
            if (self.TotalMinutes < 10)
            {
                // Prints whole minutes plus the seconds component, so 90 seconds gives
                // TotalMinutes 1.5, printed as 1m, 30s.
                return "{0}{1}, {2}{3}".Fmt(Math.Floor(self.TotalMinutes), m, self.Seconds, s);
            }

            // 60 minutes
            if (self.TotalMinutes < 60)
            {
                // From 10 minutes on, seconds are dropped and minutes rounded, so 12.6 minutes
                // prints as 13m.
                return "{0}{1}".Fmt(Math.Round(self.TotalMinutes), m);
            }

            // 24 hours
            if (self.TotalHours < 24)
            {
                return "{0}{1}, {2}{3}".Fmt(Math.Floor(self.TotalHours), h, self.Minutes, m);
            }

            // 31 days
            if (self.TotalDays < 31)
            {
                return "{0}{1}, {2}{3}".Fmt(Math.Floor(self.TotalDays), d, self.Hours, h);
            }

            return self.ToString();
        }
    }
}
