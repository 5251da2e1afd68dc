using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class UIPageCategory : FrameworkPropertyHolder
	{
		public string Path { get; set; }
		public int Percent { get; set; }
		public int Visits {get; set; }
		public UIPageCategory(string f, int visits)
		{
			Path = f;
			Visits = visits;
		}

		public override string ToString()
		{
			return Path + ", " + Visits;
		}
	}
}
