/*
 * Extension methods turn a DateRange choice into concrete dates measured from today.
 * GetComputedStartDate and GetComputedEndDate first look for a fixed period in
 * TestPeriodCollection.Default and clamp it to today. Otherwise they choose by range kind, using
 * the caller's start and end dates or first and last event dates, and fall back to today or to
 * GetComputedDate.
 */
using System;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public static class Extensions_DateRange
	{
		/// <summary>
		/// Rolling kinds give today minus N whole days, for example Last7Days on day 10 of a month
		/// gives day 3. The open-ended kinds give today, and any value with no case reaches the
		/// NotImplementedException.
		/// </summary>
		public static DateTime GetComputedDate(this DateRange self)
		{
			switch (self)
			{
				case DateRange.Last7Days:
					return DateTime.Today.Subtract(new TimeSpan(7, 0, 0, 0));
				case DateRange.Last30Days:
					return DateTime.Today.Subtract(new TimeSpan(30, 0, 0, 0));
				case DateRange.Last60Days:
					return DateTime.Today.Subtract(new TimeSpan(60, 0, 0, 0));
				case DateRange.Last90Days:
					return DateTime.Today.Subtract(new TimeSpan(90, 0, 0, 0));
				case DateRange.Last180Days:
					return DateTime.Today.Subtract(new TimeSpan(180, 0, 0, 0));
				case DateRange.Last365Days:
					return DateTime.Today.Subtract(new TimeSpan(365, 0, 0, 0));
				case DateRange.Last730Days:
					return DateTime.Today.Subtract(new TimeSpan(730, 0, 0, 0));
				
				// The empty case labels fall through, so these three kinds share the next return.
				case DateRange.ThisYearSofar:
					
				case DateRange.FromFirstEventToNow:
					
				case DateRange.BetweenFirstEventAndLastEvent:
					return DateTime.Today;
				case DateRange.FromDateToNow:
				
				case DateRange.BetweenDates:
					return DateTime.Today;
			}

			throw new NotImplementedException();
		}

		public static DateTime GetComputedStartDate(this DateRange self, DateTime? start, DateTime? first)
		{
			var range = self;
			// A matching test period wins over every rule below; if it starts after today, today
			// is returned instead.
			var p = TestPeriodCollection.Default.FindRange(self);
			if (p != null)
			{
				if (p.Start > DateTime.Today)
					return DateTime.Today;
				return p.Start;
			}
			
			if (range == DateRange.ThisYearSofar)
			{
				return new DateTime(DateTime.Today.Year, 1, 1);
			}

			// If first is null there is no return here; control reaches GetComputedDate, which
			// gives today for both kinds.
			if (range == DateRange.FromFirstEventToNow || range == DateRange.BetweenFirstEventAndLastEvent)
			{
				if (first != null)
					return first.Value;
			}

			if (range == DateRange.BetweenDates || range == DateRange.FromDateToNow)
			{
				// A missing start yields today, so the range starts on the current day.
				return start != null ? start.Value : DateTime.Today;
			}
			
			return GetComputedDate(range);
		}

		/// <summary>
		/// ThisYearSofar, FromDateToNow and every rolling kind end today through the final return.
		/// </summary>
		public static DateTime GetComputedEndDate(this DateRange self, DateTime? end, DateTime? last)
		{
			var range = self;
			var p = TestPeriodCollection.Default.FindRange(self);
			if (p != null)
			{
				if (p.End > DateTime.Today)
					return DateTime.Today;
				return p.End;
			}
			
			if (range == DateRange.FromFirstEventToNow)
			{
				return DateTime.Today;
			}

			if (range == DateRange.BetweenDates)
			{
				return end != null ? end.Value : DateTime.Today;
			}

			if (range == DateRange.BetweenFirstEventAndLastEvent)
			{
				// A missing last event date also yields today.
				return last != null ? last.Value : DateTime.Today;
			}
			
			return DateTime.Today;
		}
	}
}
