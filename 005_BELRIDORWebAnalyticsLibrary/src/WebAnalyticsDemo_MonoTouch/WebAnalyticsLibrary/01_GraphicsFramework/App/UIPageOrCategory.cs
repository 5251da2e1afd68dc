using System;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;


namespace BELRIDOR.WebAnalyticsLibrary
{
	public class UIPageOrCategory : FrameworkPropertyHolder
	{
		public string PathSource
		{
			get
			{
				return Path.Path;
			}
		}

		public QueryPath Path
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

		public UIPageOrCategory(UIPageCategory pc)
		{
			Path = new QueryPath(QueryPath.Type.Category, pc.Path, null);
			Visits = pc.Visits;
			Percent = pc.Percent;
		}

		public UIPageOrCategory(UIPage pc)
		{
			Path = new QueryPath(QueryPath.Type.Page, pc.Path, null);
			Visits = pc.Visits;
			Percent = pc.Percent;
		}

		public override string ToString()
		{
            return "{0} ({1}%)".Fmt(Path.Path, Percent);
		}
	}
}
