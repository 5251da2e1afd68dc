using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Represents the collection of date ranges
	/// </summary>
	public class DateRangeUIValueCollection : UIValueCollection
	{
		/// <summary>
		/// Creates an instance of the collection
		/// </summary>
		public DateRangeUIValueCollection() : this(false, false)
		{
		}

		/// <summary>
		/// Creates an instance of the collection with specific options
		/// </summary>
		/// <param name="addAsIs"></param>
		/// <param name="addDefault"></param>
		public DateRangeUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			// These are added before the fixed ranges, so they appear first in the list; each uses
			// its own ToString() as its display text.
			foreach (var dr in TestPeriodCollection.Default) //build collection to include legacy test periods
			{
				Add(dr.DateRange, dr.ToString());
			}
            
            Add(DateRange.Last7Days, "Last 7 days");
            Add(DateRange.Last30Days, "Last 30 days");
            Add(DateRange.Last60Days, "Last 60 days");
            Add(DateRange.Last90Days, "Last 90 days");
            Add(DateRange.Last180Days, "Last 180 days");
            Add(DateRange.Last365Days, "Last 365 days");
            Add(DateRange.Last730Days, "Last two years");
            // The remaining entries are not a fixed number of days; they depend on event dates or
            // on dates the user enters.
            Add(DateRange.BetweenFirstEventAndLastEvent, "Between first and last event");
            Add(DateRange.FromFirstEventToNow, "From first event until today");
            Add(DateRange.ThisYearSofar, "From January 1 this year");
            Add(DateRange.FromDateToNow, "From start date until today");
            Add(DateRange.BetweenDates, "Between start date and end date");
        }
	}
}
