using System;
using System.Collections.Generic;
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// A medium (ga:medium value) a query is filtered on; "ROS" (rest of sources) stands for
	/// every medium except the ones selected in the analytics file.
	/// </summary>
	public class QueryMedium
	{
		WebAnalyticsFile _mFile;
		int _mVisits;
		int _mPercent;

		public string Name { get; private set; }

		/// <summary>
		/// Falls back to Name when the collection has no UI value for it.
		/// </summary>
		public string UIName { get { return new MediumUIValueCollection().ToUI(Name, Name); } }

		/// <summary>
		/// The media selected in the analytics file (those that "ROS" excludes).
		/// </summary>
		public IEnumerable<string> SelectedMedia
		{
			get
			{
				if (_mFile == null)
					return Enumerable.Empty<string>();
				return _mFile.Media;
			}
		}

		public QueryMedium(string name)
			: this(name, null)
		{
		}

		public QueryMedium(string name, WebAnalyticsFile file)
		{
			Name = name;
			_mFile = file;

			if (file == null)
				return;

			// The selection counts are read under the file's download lock, so a download running
			// at the same time cannot change them halfway through.
			lock (file.DownloadLock)
			{
				int visits;
				// Without media counts, with zero selection visits, or with a name that is not
				// counted, visits and percent stay 0. This also avoids dividing by zero.
				if (file.SelectionMediaVisits != null)
					if (file.SelectionVisits > 0)
						if (file.SelectionMediaVisits.TryGetValue(name, out visits))
						{
							_mVisits = visits;
							// Rounded to a whole percent. For example, 37 of 120 visits is 30.83,
							// which becomes 31.
							_mPercent = (int)Math.Round((double)visits / file.SelectionVisits * 100.0);
						}
			}
		}

		/// <summary>
		/// For each country selected in the analytics file, the query of its visits from this medium
		/// (named after the country).
		/// </summary>
		public IEnumerable<QueryBuilder> GetMediumCountries()
		{
			if (_mFile == null)
				yield break;

			// Lazy: the country queries are built only as the sequence is enumerated, and each one
			// carries this medium's filter.
			foreach (string country in _mFile.Countries)
			{
				var query = _mFile.GetCountryQuery(country);
				query.SetMediumFilter(this);
				query.Name = country;
				yield return query;
			}
		}

		public override string ToString()
		{
			return Name;
		}

		public string ToUI(SplitMethod m)
		{
			string x = "";
			// When splitting on sources, every medium except "ROS" is marked with an asterisk.
			if (m == SplitMethod.SplitOnSources && Name != "ROS")
				x = "*";

			// A medium with no counted visits is shown without a percentage.
			if (_mVisits != 0)
				return "{0}{1} ({2}%)".Fmt(UIName, x, _mPercent);

			return UIName;
		}
	}
}
