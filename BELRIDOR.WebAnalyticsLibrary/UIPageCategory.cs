using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class UIPageCategory : FrameworkPropertyHolder
	{
		/// <summary>Ticked in the selection tables of the TELDEDOR user interface (their IsSelected column).</summary>
		public bool IsSelected { get { return _mIsSelected; } set { _mIsSelected = value; RaisePropertyChangedEvent("IsSelected"); } }
		bool _mIsSelected;

		public string Path { get; set; }
		public int Percent { get; set; }
		public int Visits {get; set; }
		/// <summary>A category not (yet) found in the data (PickPageDialogPage), as UIPage(string path).</summary>
		public UIPageCategory(string f)
		{
			Path = f;
			Visits = -1;
			Percent = -1;
		}

		/// <summary>
		/// Percent stays 0 here, not -1 as in the single-argument constructor.
		/// </summary>
		public UIPageCategory(string f, int visits)
		{
			Path = f;
			Visits = visits;
		}

		public override string ToString()
		{
			// A category not found in the data prints with -1 visits.
			return Path + ", " + Visits;
		}
	}
}
