/*
 * Maps each Reminder choice to prompt text and to the date it falls due. Every date is counted
 * from midnight of the current day, and OnLaunch and Never use the extreme DateTime values. Values
 * without a case throw NotImplementedException in both methods.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
	//-----------------------------------------------------------------------
	#region Extension_Methods
	public static class Extensions_Reminder
	{
		//.............................................
		public static string ToUIString(this Reminder self)
		{
			switch (self)
			{
				case Reminder.OnLaunch:
					return "Remind me at next launch";
				case Reminder.InOneDay:
					return "Remind me in one day";
				case Reminder.InOneWeek:
					return "Remind me in one week";
				case Reminder.InTwoWeeks:
					return "Remind me in two weeks";
				case Reminder.InOneMonth:
					return "Remind me in one month";
				case Reminder.Never:
					return "Never remind me";
				default:
					throw new NotImplementedException();
			}
		}

		//.............................................
		public static DateTime ToDate(this Reminder self)
		{
			switch (self)
			{
				case Reminder.OnLaunch:
                    // The earliest possible date, which comes before any real date.
                    return DateTime.MinValue;
				case Reminder.InOneDay:
                    // DateTime.Today has no time part, so a call at 3 pm still gives midnight at
                    // the start of the next day.
                    return DateTime.Today + new TimeSpan(1, 0, 0, 0);
				case Reminder.InOneWeek:
                    return DateTime.Today + new TimeSpan(7, 0, 0, 0);
				case Reminder.InTwoWeeks:
                    return DateTime.Today + new TimeSpan(14, 0, 0, 0);
				case Reminder.InOneMonth:
                    // A month is taken as a fixed 31 days, whatever the calendar month.
                    return DateTime.Today + new TimeSpan(31, 0, 0, 0);
				case Reminder.Never:
                    // The latest possible date, which comes after any real date.
                    return DateTime.MaxValue;
				default:
					throw new NotImplementedException();
			}
		}
	}
	#endregion //Extension_Methods
	//-----------------------------------------------------------------------
}
