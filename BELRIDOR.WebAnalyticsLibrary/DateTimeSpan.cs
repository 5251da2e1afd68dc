/*
 * A span between two dates whose bounds are handled as whole days, with an attached DateRange
 * kind. TrueSplit, which Split calls, cuts other out of this span and returns the pieces left
 * before and after it. MergeSplit instead joins a span lying wholly outside this one into one
 * covering span, or cuts out an overlap. Both build new spans for the pieces, placing each piece
 * one day away from other. ToString prefers a year, half-year or quarter label from ToSmartString
 * and falls back to the two short dates.
 */
using System;
using System.Linq;
using System.Text;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class DateTimeSpan
	{
		public DateTime Start { get; set; }
		public DateTime End { get; set; }
		public DateRange DateRange { get; set; }

		/// <summary>
		/// Equal start and end count as valid: a one-day span.
		/// </summary>
		public bool IsInvalid
		{
			get
			{
				var e = End;
				var s = Start;

				return s > e;
			}
		}

		public DateTimeSpan()
		{
		}

		public DateTimeSpan(DateTime start, DateTime end)
			: this()
		{
			Start = start;
			End = end;
		}

		public bool Split(DateTimeSpan other, out DateTimeSpan left, out DateTimeSpan right)
		{
			return TrueSplit(other, out left, out right);
		}

		/// <summary>
		/// When other lies wholly before or after this span, left becomes one span covering both
		/// and the gap between them, and true is returned. When this span lies inside other, both
		/// pieces are null and false is returned.
		/// </summary>
		public bool MergeSplit(DateTimeSpan other, out DateTimeSpan left, out DateTimeSpan right)
		{
			left = this;
			right = null;

			if (other.End < Start)
			{
				left = new DateTimeSpan(other.Start, End);
				right = null;
				return true;
			}
				
			if (End < other.Start)
			{
				left = new DateTimeSpan(Start, other.End);
				right = null;
				return true;
			}
			
			if (other.Start <= Start && End <= other.End)
			{
				left = null;
				right = null;
				return false;
			}

			// For this span 1–31 and other 10–20, left is 1–9 and right is 21–31. If other runs to
			// End or beyond, right stays null.
			left = new DateTimeSpan(Start, other.Start.Subtract(new TimeSpan(1, 0, 0, 0)));
			var t2 = other.End.Add(new TimeSpan(1, 0, 0, 0));
			var t3 = End;
			if (t2 > t3)
				return true;
			
			right = new DateTimeSpan(t2, t3);
			
			return true;
		}

		/// <summary>
		/// When other does not touch this span, left is this same instance, unchanged. When this
		/// span lies inside other, or ends inside it, nothing is left and false is returned.
		/// </summary>
		public bool TrueSplit(DateTimeSpan other, out DateTimeSpan left, out DateTimeSpan right)
		{
			left = this;
			right = null;

			if (other.End < Start)
			{
				left = this;
				right = null;
				return true;
			}

			if (End < other.Start)
			{
				left = this;
				right = null;
				return true;
			}

			if (other.Start <= Start && End <= other.End)
			{
				left = null;
				right = null;
				return false;
			}
			
			if (other.Start <= Start && other.End < other.End)
			{
				left = null;
				right = null;
				return false;
			}
			
			if (other.Start < End && End < other.End)
			{
				left = null;
				right = null;
				return false;
			}
			
			// A shared start leaves only the part after other: this span 1–31 minus other 1–10
			// gives right 11–31 and a null left.
			if (Start == other.Start)
			{
				var t1 = other.End.Add(new TimeSpan(1, 0, 0, 0));
				var t2 = End;
				
				right = new DateTimeSpan(t1, t2);
				left = null;

				return true;
			}

			// Let's try to divide in such a way that the middle range
			// does not include the first day after each half range

			var t = Start;
			var t0 = other.Start.Subtract(new TimeSpan(1, 0, 0, 0));
			
			// When other starts on or before Start, no piece lies before it. False is returned
			// while left still holds this span from the top of the method.
			if (t > t0)
				return false;
			
			left = new DateTimeSpan(t, t0);

			// For this span 1–31 and other 10–31, left is 1–9 and t3 falls after End, so right
			// stays null.
			var t3 = other.End.Add(new TimeSpan(1, 0, 0, 0));
			var t4 = End;
			
			if (t3 > t4)
				return true;
			
			right = new DateTimeSpan(t3, t4);
			return true;
		}

		/// <summary>
		/// Only Start and End are compared; the DateRange kind is ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is DateTimeSpan)
			{
				var o = obj as DateTimeSpan;
				return o.Start == Start && o.End == End;
			}

			return base.Equals(obj);
		}

		public override string ToString()
		{
			var t = ToSmartString();
			if (t != null)
				return t;

			var f = Start.ToShortDateString();
			var t2 = End.ToShortDateString();

			return f + " - " + t2;
		}

		/// <summary>
		/// Checked in order: a single calendar year gives the year number. January 1 to December 31
		/// across years lists every year, for example three years joined by commas. Then quarter
		/// groups, halves and single quarters within one year are tried, and any other span gives
		/// null.
		/// </summary>
		public string ToSmartString()
		{
			var f = Start.ToShortDateString();
			var t = End.ToShortDateString();

			if (Start.Month == 1 && Start.Day == 1 && End.Month == 12 && End.Day == 31 && End.Year == Start.Year)
			{
				return Start.Year.ToString();
			}

			if (Start.Month == 1 && Start.Day == 1 && End.Month == 12 && End.Day == 31)
			{
				var s = new StringBuilder();

				for (int i = Start.Year; i <= End.Year; ++i)
				{
					if (s.Length > 0)
						s.Append(", ");

					s.Append(i);
				}
				
				return s.ToString();
			}

			if (Start.Month == 4 && Start.Day == 1 && End.Month == 12 && End.Day == 31 && End.Year == Start.Year)
			{
				return "Q2-Q4 " + Start.Year;
			}

			if (Start.Month == 1 && Start.Day == 1 && End.Month == 9 && End.Day == 30 && End.Year == Start.Year)
			{
				return "Q1-Q3 " + Start.Year;
			}

			if (Start.Month == 4 && Start.Day == 1 && End.Month == 9 && End.Day == 30 && End.Year == Start.Year)
			{
				return "Q2, Q3 " + Start.Year;
			}

			if (Start.Month == 1 && Start.Day == 1 && End.Month == 6 && End.Day == 30 && End.Year == Start.Year)
			{
				return "1st half " + Start.Year;
			}

			if (Start.Month == 7 && Start.Day == 1 && End.Month == 12 && End.Day == 31 && End.Year == Start.Year)
			{
				return "2nd half " + Start.Year;
			}

			if (Start.Month == 1 && Start.Day == 1 && End.Month == 3 && End.Day == 31 && End.Year == Start.Year)
			{
				return "Q1 " + Start.Year;
			}

			if (Start.Month == 4 && Start.Day == 1 && End.Month == 6 && End.Day == 30 && End.Year == Start.Year)
			{
				return "Q2 " + Start.Year;
			}

			if (Start.Month == 7 && Start.Day == 1 && End.Month == 9 && End.Day == 30 && End.Year == Start.Year)
			{
				return "Q3 " + Start.Year;
			}

			if (Start.Month == 10 && Start.Day == 1 && End.Month == 12 && End.Day == 31 && End.Year == Start.Year)
			{
				return "Q4 " + Start.Year;
			}

			return null;
		}

		/// <summary>
		/// Always the two dates in the current culture's short format, with no label.
		/// </summary>
		public string ToSimpleString()
		{
			var f = Start.ToShortDateString();
			var t = End.ToShortDateString();

			return f + " - " + t;
		}
	}
}
