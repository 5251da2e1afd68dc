using BELRIDOR.FoundationLibrary;
using BELRIDOR;

#if WPF
using System.Windows.Controls;
using System.Windows;
#elif APPKIT
using MonoTouch.Foundation;
using MonoTouch.UIKit;
#endif

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class DateRangeForAppStatsUIValueCollection : BELRIDOR.AppLibrary.UIValueCollection
	{
		public DateRangeForAppStatsUIValueCollection() : this(false, false) { }

		public DateRangeForAppStatsUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			Add(DateRange.Last7Days, "Last 7 days");
			Add(DateRange.Last30Days, "Last 30 days");
			Add(DateRange.Last60Days, "Last 60 days");
			Add(DateRange.Last90Days, "Last 90 days");
			Add(DateRange.Last180Days, "Last 180 days");
			Add(DateRange.Last365Days, "Last 365 days");
			Add(DateRange.Last730Days, "Last two years");
			Add(DateRange.BetweenFirstEventAndLastEvent, "Between first and last event");
			Add(DateRange.FromFirstEventToNow, "From first event until today");
			Add(DateRange.ThisYearSofar, "From January 1 this year");
			Add(DateRange.FromDateToNow, "From start date until today");
			Add(DateRange.BetweenDates, "Between start date and end date");
		}
	}
}
