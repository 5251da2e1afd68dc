/*
 * Builds one column list by feeding a fresh dimension collection and then a fresh metric
 * collection through AddUnique.
 */
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class ColumnUIValueCollection : UIValueCollection
	{
		public ColumnUIValueCollection()
			: this(false, false)
		{
		}

		public ColumnUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			// Let's add our columns

			AddUnique(new DimensionUIValueCollection(false, false));
			AddUnique(new MetricUIValueCollection(false, false));
		}

		/// <summary>
		/// Shared instance built with both flags false; every user of Default sees the same list.
		/// </summary>
		public static ColumnUIValueCollection Default = new ColumnUIValueCollection(false, false);
	}
}
