using System;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
#if WPF
using System.Windows.Controls;
#endif

namespace BELRIDOR.WebAnalyticsLibrary
{
	public static class Extensions_ScheduleTime
	{
		public static String ToUI(this ScheduleTime self)
		{
			return new ScheduleTimeUIValueCollection().ToUI(self);
		}
	}

	public class ScheduleTimeUIValueCollection : BELRIDOR.AppLibrary.UIValueCollection
	{
		public ScheduleTimeUIValueCollection() : this(false, false) { }

		public ScheduleTimeUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			Add(ScheduleTime.Never, "(never)");
			Add(ScheduleTime.EveryDay, "Daily");
			Add(ScheduleTime.EveryWorkDay, "Daily (Monday - Friday)");
			Add(ScheduleTime.EveryMonday, "Mondays");
			Add(ScheduleTime.EveryTuesday, "Tuesdays");
			Add(ScheduleTime.EveryWednesday, "Wednesdays");
			Add(ScheduleTime.EveryThursday, "Thursdays");
			Add(ScheduleTime.EveryFriday, "Fridays");
			Add(ScheduleTime.EverySaturday, "Saturdays");
			Add(ScheduleTime.EverySunday, "Sundays");
			Add(ScheduleTime.FirstDayOfMonth, "First day of the month");
		}

	}
}
