/*
 * Turns a TimeSpan into a short English phrase whose unit grows with the span's length.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
	public static class ExtensionMethods_TimeSpan
	{
		public static string ToPrettyString (this TimeSpan self)
		{
			var MilliSecond = "millisecond(s)";
			var Second = "second(s)";
			var Minute = "minute(s)";
			var Hour = "hour(s)";

			// Under one second the milliseconds are rounded, so 0.4567 s gives 457 millisecond(s).
			if (self.TotalSeconds < 1.0)
				return "{0} {1}".Fmt (Math.Round (self.TotalMilliseconds), MilliSecond);
			if (self.TotalSeconds < 60.0)
				return "{0} {1}".Fmt (Math.Round (self.TotalSeconds), Second);
			// Under ten minutes whole minutes are joined with the seconds part, so 90 s gives 1
			// minute(s) and 30 second(s).
			if (self.TotalMinutes < 10.0)
				return "{0} {1} {2} {3} {4}".Fmt (Math.Floor (self.TotalMinutes), Minute, "and", self.Seconds, Second);
			if (self.TotalMinutes < 60.0)
				return "{0} {1}".Fmt (Math.Round (self.TotalMinutes), Minute);
			if (self.TotalHours < 24.0)
				return "{0} {1} {2} {3}".Fmt (Math.Floor (self.TotalHours), Hour, self.Minutes, Minute);

			// A day or more falls back to TimeSpan's own formatting.
			return self.ToString ();
			}
		}
}
