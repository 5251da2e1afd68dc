/*
 * A selection-table row holding one page or one category, its visit count and its percentage,
 * copied from a UIPage or a UIPageCategory. The constructor chosen sets the QueryPath type to Page
 * or Category. Only IsSelected raises a change notification, so the other values are expected to
 * stay fixed after construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;


namespace BELRIDOR.WebAnalyticsLibrary
{
	public class UIPageOrCategory : FrameworkPropertyHolder
	{
		/// <summary>Ticked in the selection tables of the TELDEDOR user interface (their IsSelected column).</summary>
		public bool IsSelected { get { return _mIsSelected; } set { _mIsSelected = value; RaisePropertyChangedEvent("IsSelected"); } }
		bool _mIsSelected;

		/// <summary>
		/// Reads through Path, which both constructors set.
		/// </summary>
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
            // A path /home with Percent 12 shows as "/home (12%)".
            return "{0} ({1}%)".Fmt(Path.Path, Percent);
		}
	}
}
