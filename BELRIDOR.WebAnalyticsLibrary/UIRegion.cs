/*
 * A selectable geographic row: continent, country, region, city or ROW, with its visits and
 * rounded share. It is built either from a DataRow with Name, Percent and Visits columns, or by
 * looking up the name in a WebAnalyticsFile's per-region selection visits. ToUI adds a marker and
 * the percentage for display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class UIRegion : FrameworkPropertyHolder
	{
		/// <summary>Ticked in the selection tables of the TELDEDOR user interface (their IsSelected column).</summary>
		public bool IsSelected { get { return _mIsSelected; } set { _mIsSelected = value; RaisePropertyChangedEvent("IsSelected"); } }
		bool _mIsSelected;

		public string Name
		{
			get;
			set;
		}

		public int Percent
		{
			get;
			set;
		}

		public int Visits
		{
			get;
			set;
		}

		public enum RegionType
		{
			Continent,
			Country,
			Region,
			City,
			ROW
		}

		public RegionType Type
		{
			get;
			set;
		}

		/// <summary>
		/// Type is not set here and keeps its default, Continent. Field&lt;Int32&gt; throws if
		/// Percent or Visits holds DBNull.
		/// </summary>
		public UIRegion(DataRow row)
		{
			Name = row.Field<String>("Name");
			Percent = row.Field<Int32>("Percent");
			Visits = row.Field<Int32>("Visits");
		}
		
		public UIRegion(RegionType type, string name, WebAnalyticsFile file)
		{
			Type = type;
			Name = name;

			// The dictionary and the total are read under file.DownloadLock, so both come from one
			// state with respect to other code holding that lock.
			lock (file.DownloadLock)
			{
				Int32 visits;
				// All three checks must pass, otherwise Visits and Percent stay 0; the positive
				// total also rules out dividing by zero.
				if (file.SelectionRegionVisits != null)
					if (file.SelectionVisits > 0)
						if (file.SelectionRegionVisits.TryGetValue(name, out visits))
						{
							Visits = visits;
							// 250 of 1000 visits gives 25. Math.Round rounds halves to even, so 1
							// of 200 (0.5) gives 0.
							Percent = (Int32) Math.Round((double) visits / file.SelectionVisits * 100.0);
						}
			}
		}
		
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Under SplitOnGeos every name except "ROW" gets a star, for example "Europe* (12%)". A
		/// row with zero visits shows only its bare name.
		/// </summary>
		public string ToUI(SplitMethod m)
		{
			string x = "";
			if (m == SplitMethod.SplitOnGeos && Name != "ROW")
				x = "*";
			
			if (Visits != 0)
				return "{0}{1} ({2}%)".Fmt(Name, x, Percent);
			
			return Name;
		}
	}


}
