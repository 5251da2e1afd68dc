/*
 * Offers the four chart types of the custom chart (bar, column, pie, line), each paired with its
 * display label.
 */
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class ChartTypeUIValueCollection : UIValueCollection
	{
		public ChartTypeUIValueCollection()
			: this(false, false)
		{
		}

		public ChartTypeUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			// Let's add our chart types

			Add(ChartLibrary.CustomChart.ChartType.Bar, "Bar");
			Add(ChartLibrary.CustomChart.ChartType.Column, "Column");
			Add(ChartLibrary.CustomChart.ChartType.Pie, "Pie");
			Add(ChartLibrary.CustomChart.ChartType.Line, "Line");
		}

		/// <summary>
		/// A single shared instance built with both base flags false; a change made through it is
		/// seen by every user of Default.
		/// </summary>
		public static ChartTypeUIValueCollection Default = new ChartTypeUIValueCollection(false, false);
	}
}
