/*
 * Lists the choices for two options as value and label pairs: minimum pageview thresholds and
 * split methods. Each parameterless constructor passes false for both base flags.
 */
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class MinPageviewsUIValueCollection : UIValueCollection
	{
		public MinPageviewsUIValueCollection() : this(false, false) { }
		public MinPageviewsUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			// Passing 0 to SetMinPageviewsFilter adds no filter, because that method returns at
			// once on zero, so "(not set)" matches its behaviour.
			Add(0, "(not set)");
			Add(1, "1");
			Add(5, "5");
			Add(10, "10");
			Add(50, "50");
			Add(100, "100");
			Add(250, "250");
			Add(500, "500");
			Add(1000, "1000");
			Add(5000, "5000");
			Add(10000, "10000");
		}
	}

	public class SplitMethodUIValueCollection : UIValueCollection
	{
		public SplitMethodUIValueCollection() : this(false, false) { }
		public SplitMethodUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			// Each SplitMethod member gets its display label.
			Add(SplitMethod.NoSplit, "(no split)");
			Add(SplitMethod.SplitOnTime, "Time");
			Add(SplitMethod.SplitOnGeos, "Geo(s)");
			Add(SplitMethod.SplitOnPages, "Page(s)");
			Add(SplitMethod.SplitOnSources, "Sources");
			Add(SplitMethod.SplitOnBouncers, "Bouncers");
			Add(SplitMethod.SplitOnTenPlusers, "TenPlusers");
			Add(SplitMethod.SplitOnFeed, "Other Web site");
			Add(SplitMethod.SplitOnDemoSite, "Demo site");
		}
	}
}
