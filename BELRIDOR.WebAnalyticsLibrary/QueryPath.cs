/*
 * Describes one query selection, which may be a page path, a category, a filter set or ROP, and
 * formats it for display. The constructor fills Title, Visits and Percent from a WebAnalyticsFile
 * under its DownloadLock. It finds the visits by using the ToString text as the key into
 * SelectionPageVisits, so changing that text changes the lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class QueryPath
	{
		public String Path { get; set; }

		/// <summary>
		/// ExactPath is an alias with the same value as Page, so every test for Page also matches
		/// ExactPath.
		/// </summary>
		public enum Type {Page, Category, Filter, ROP, ExactPath = Page}
		public Type PathType { get; set; }

		public String Title { get; set; }
		public IEnumerable<QueryPathFilter> Filters { get; set; }
		public IEnumerable<QueryPath> Paths { get; set; }

		/// <summary>
		/// TrimEnd removes every trailing slash, so "/a//" becomes "/a" and "/" becomes "".
		/// </summary>
		public String PathWithoutSlash
		{
			get
			{
				if (Path == null)
					return null;
				if (Path.EndsWith("/"))
					return Path.TrimEnd(new char[] {'/'});
				return Path;
			}
		}

		/// <summary>
		/// Adds one slash only when none is present, so "/a" becomes "/a/" and "/a/" is unchanged.
		/// </summary>
		public String PathWithSlash
		{
			get
			{
				if (Path == null)
					return null;
				if (Path.EndsWith("/") == false)
					return Path + "/";
				return Path;
			}
		}

		public int Visits { get; set; }
		public int Percent { get; set; }

		#region Constructors
		/// <summary>
		/// Only Category and Filter paths take the file's PagePathFilters; every other type gets an
		/// empty list. A ROP path is overwritten with "ROP", but the title lookup still uses the
		/// path argument.
		/// </summary>
		public QueryPath(Type t, String path, WebAnalyticsFile file)
		{
			PathType = t;
			Path = path;

			if (file != null && (t == Type.Category || t == Type.Filter))
				Filters = file.PagePathFilters;
			else
				Filters = new List<QueryPathFilter>();


			if (t == Type.ROP)
				Path = "ROP";

			if (file != null)
			{
				lock (file.DownloadLock)
				{
					if (t == Type.Page)
					{
						string title = null;
						file.PageTitles.TryGetValue(path, out title);

						Title = title;
					}


					// A division by zero is avoided by requiring SelectionVisits above zero.
					// Math.Round rounds halves to even, so 25 visits of 200 gives 12.5 and a
					// Percent of 12.
					int visits;
					if (file.SelectionPageVisits != null && file.SelectionVisits > 0
						&& file.SelectionPageVisits.TryGetValue(this.ToString(), out visits))
					{
						this.Visits = visits;
						this.Percent = (int) Math.Round((double) visits / (double) file.SelectionVisits * 100.0);
					}
				}
			}
		}

		#endregion

		#region Overload ToString
		/// <summary>
		/// Category text lists each filter quoted and comma-separated after "filters". Filter text
		/// with no filters ends after "Filter = ". The final throw is reached only by a value
		/// outside the enum.
		/// </summary>
		public override string ToString()
		{
			if (PathType == Type.Category)
			{
				String s = "Category = {0}".Fmt(Path.Quote());

				if (Filters != null && Filters.FirstOrDefault() != null)
				{
					s += " ";
					s += "filters".Colon().Space();

					StringBuilder sb = new StringBuilder();
					foreach (QueryPathFilter f in Filters)
					{
						if (sb.Length > 0)
							sb.Append(", ");

						sb.Append(f.ToString().Quote());
					}

					s += sb.ToString();
				}

				return s;
			}
			else if (PathType == Type.Page)
				return "Page = {0}".Fmt(Path.Quote());
			else if (PathType == Type.Filter)
			{
				String s = "Filter = ";
				if (Filters != null && Filters.FirstOrDefault() != null)
				{
					StringBuilder sb = new StringBuilder();
					foreach (QueryPathFilter f in Filters)
					{
						if (sb.Length > 0)
							sb.Append(", ");

						sb.Append(f.ToString().Quote());
					}

					s += sb.ToString();
				}

				return s;
			}
			else if (PathType == Type.ROP)
				return "ROP";
			else
				throw new NotImplementedException();
		}

		/// <summary>
		/// Page paths are wrapped in [l] and [/l] markers; every other type falls back to ToString.
		/// </summary>
		public String ToLinkString()
		{
			if (PathType == Type.Page)
				return "Page = \"[l]{0}[/l]\"".Fmt(Path);
			else
				return ToString();
		}

		/// <summary>
		/// A null title falls back to Title, and the title is left out when it equals Path.
		/// </summary>
		public String ToLinkString(String title)
		{
			if (PathType == Type.Page)
			{
				if (title == null)
					title = Title;

				if (title == Path)
					return "Page = [l]{0}[/l]".Fmt(Path);
				else
					return "Page = [l]{0}[/l], Title = {1}".Fmt(Path, title.Quote());
			}
			else
				return ToString();						
		}

		public String ToString(String title)
		{
			if (PathType == Type.Page)
			{
				if (title == null)
					title = Title;

				if (title == Path)
					return "Page = {0}".Fmt(Path.Quote());
				else
					return "Page = {0}, Title = {1}".Fmt(Path.Quote(), title.Quote());
			}
			else
				return ToString();

		}

		/// <summary>
		/// For 40 visits at 12 percent on a page split by SplitOnPages, this gives "/home* (12%)".
		/// With zero visits, it returns the bare Path with no asterisk and no title.
		/// </summary>
		public string ToPercentUI(SplitMethod m, bool useTitle)
		{
			string asterisk = "";
			if (m == SplitMethod.SplitOnPages && this.PathType != Type.ROP)
				asterisk = "*";

			if (this.Visits != 0)
			{
				string path = this.Path;
				if (useTitle && this.Title.IsNull() == false)
					path = this.Title;

				return "{0}{1} ({2}%)".Fmt(path, asterisk, this.Percent);
			}
			else
				return this.Path;
		}

		#endregion
	}
}
