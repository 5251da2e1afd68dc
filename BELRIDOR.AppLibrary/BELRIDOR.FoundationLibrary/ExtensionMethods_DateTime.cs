/*
 * Small DateTime helpers. One rounds a value to hundredths of a second. Two give week numbers in
 * the current culture's calendar, with weeks starting on Sunday. One formats a date as a compact
 * year-month-day string.
 */
namespace BELRIDOR.FoundationLibrary
    {
    using System;
    using System.Globalization;

    public static class ExtensionMethods_DateTime
        {
        /// <summary>
        /// A tick is 100 ns, so dividing by 100000 counts units of 10 ms before rounding. For
        /// example, 12.346 s becomes 1234.6 units, rounds to 1235, and gives 12.35 s. The new
        /// DateTime(long) value has Kind Unspecified.
        /// </summary>
        public static DateTime ToSqlCompactPrecision (this DateTime self)
           {
           // The rounding is specifically designed to get rid of all 
           // precision past 0.01 seconds.
            var a = (long)Math.Round (self.Ticks/100000.0) * 100000;
            var b = new System.DateTime (a);
            return b;
            }

        public static int GetWeekOfYear (this DateTime date)
            {
            CultureInfo myCI = System.Globalization.CultureInfo.CurrentCulture;
            int weekNum = myCI.Calendar.GetWeekOfYear (date,
                CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
            return weekNum;
            }

        public static int GetLastWeekOfYear(this DateTime date)
            {
            // December 31 is in the last week of its year, so its number under the same
            // Sunday/FirstDay rule is the year's highest week number.
            return GetWeekOfYear (new DateTime (date.Year, 12, 31));
            }

        public static string ToGoogleDate (this DateTime date)
            {
            // Gives year, then two-digit month and day. For example, month 3 and day 5 become "03"
            // and "05". The year itself is not padded.
            return string.Format ("{0}{1}{2}", 
              date.Year.ToString(),
              date.Month.ToString().PadLeft (2, '0'),
              date.Day.ToString().PadLeft (2, '0'));
            }

        }
    }
