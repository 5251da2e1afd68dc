/*
 * Offers visit-count thresholds of 0, 1, 5, 10, 15, 20, 25 and 50 percent. The value 0 is labelled
 * "no threshold" in the form Paren gives it.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class ScheduleVisitsCountTriggerUIValueCollection : UIValueCollection
	{
		public ScheduleVisitsCountTriggerUIValueCollection()
			: this(false, false)
		{
		}

		/// <summary>
		/// The base constructor runs first with both flags, and these eight choices follow whatever
		/// it adds.
		/// </summary>
		public ScheduleVisitsCountTriggerUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			// Let's add our choices
			Add(0, "no threshold".Paren());
            Add(1, "1 %");
			Add(5, "5 %");
			Add(10, "10 %");
			Add(15, "15 %");
			Add(20, "20 %");
			Add(25, "25 %");
			Add(50, "50 %");
		}
	}
}
