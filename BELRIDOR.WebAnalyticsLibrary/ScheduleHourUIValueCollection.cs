using System;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Represents the set of hours for scheduling
	/// </summary>
	public class ScheduleHourUIValueCollection : UIValueCollection
	{
		/// <summary>
		/// Creates an instance of the collection with no default options
		/// </summary>
		public ScheduleHourUIValueCollection() : this(false, false) { }
        /// <summary>
		/// Creates an instance of the collection with specific options
		/// </summary>
		/// <param name="addAsIs"></param>
		/// <param name="addDefault"></param>
		public ScheduleHourUIValueCollection(bool addAsIs, bool addDefault) : base(addAsIs, addDefault)
        {
            // Adds hours 1 through 23 only, so 0 (midnight) is never offered. The date part is
            // only a carrier for the hour. Example: i = 13 stores 13 with label "1 PM".
            for (int i = 1; i < 24; i++)
            {
                var dt = new DateTime(1, 1, 1, i, 0, 0);
                var s = dt.ToString("h tt");
                Add(i, s);
            }
        }
	}
}
