/*
 * Supplies the four Analytics time-dimension keys, each paired with its display label, for a UI
 * value list; both constructor flags go to the base class unchanged.
 */
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary {
    public class TimeTypeUIValueCollection : UIValueCollection {
        public TimeTypeUIValueCollection()
            : this(false, false) {
        }

        public TimeTypeUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault) {
            this.Add("ga:date", "Day");
            this.Add("ga:week", "Week");
            this.Add("ga:month", "Month");
            this.Add("ga:year", "Year");
        }
    }
}
