using System.Collections.Generic;
using System;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class TestPeriodCollection : List<DateTimeSpan>
	{
		public TestPeriodCollection()
		{
			var url = new Url("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/Dates.xml");
			var doc = FileSystem.Default.ReadDocument(url);

			// Periods get DateRange values from 100 upward in file order. Future periods are
			// skipped, so a given value can move as today changes.
			int index = 100;
			foreach (var period in doc.Descendants("Date"))
			{
				// Throws if a Date element lacks Start or End.
				var start = period.GetDateTime("Start").Value;
				var end = period.GetDateTime("End").Value;
				if (start > DateTime.Today)
					continue;
				DateTimeSpan x = new DateTimeSpan(start, end);
				x.DateRange = (DateRange)index;
				index++;
				Add(x);
			}
		}

		/// <summary>
		/// Loaded once, when the type is first used.
		/// </summary>
		public static TestPeriodCollection Default = new TestPeriodCollection();

		/// <summary>
		/// Attempt to locate a sp. date period.
		/// </summary>
		/// <param name="smartString">The smart string, as returned by SmartString property of DateTimeSpan</param>
		/// <returns>A DateRange if successful, otherwise null</returns>
		public DateRange? FindSmartString(string smartString)
		{
			foreach (var dts in this)
			{
				if (dts.ToSmartString() == smartString)
					return dts.DateRange;
			}
			// Null when no period has that smart string.
			return null;
		}

		public DateTimeSpan FindRange(DateRange r)
		{
			foreach (var dts in this)
			{
				if (dts.DateRange == r)
					return dts;
			}
			// Null when no period carries that range.
			return null;
		}
	}
}
