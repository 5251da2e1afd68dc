using System;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Represents a filter, on one single column or metric
	/// For example
	/// event (left operand)
	/// match regex (operator)
	/// \xa8
	/// would become
	/// ga:event=~\xa8
	/// </summary>
	public class MetricFilter : FrameworkPropertyHolder
	{
		private string _mLeft;
		private string _mOperator;
		private string _mRight;

		/// <summary>
		/// Represents the logical operator in this filter. 
		/// Possible values:
		/// A semi-colon (;) is treated as a AND
		/// A comma (,) is treated as a OR
		/// </summary>
		public string LogicOperator { get; set; }
		/// <summary>
		/// Any LogicOperator other than ";" or "," reads as And. The setter accepts only And and Or
		/// and throws for anything else.
		/// </summary>
		public LogOp LogOp { get { if (LogicOperator == ";") return LogOp.And; else if (LogicOperator == ",") return LogOp.Or; else return LogOp.And; } set { if (value == LogOp.And) { LogicOperator = ";"; RaisePropertyChangedEvent("LogOp"); RaisePropertyChangedEvent("UILogicOperator"); return; } if (value == LogOp.Or) { LogicOperator = ","; RaisePropertyChangedEvent("LogOp"); RaisePropertyChangedEvent("UILogicOperator"); return; } throw new NotSupportedException(); } }

		/// <summary>
		/// This part represents the Column on the left side of the operator
		/// For example
		/// ga:eventCategory~=BFC_.aboutBuild()
		/// where the Left property is "ga:eventCategory" and right is "BFC_.aboutBuild()"
		/// and the operator property is "~="
		/// </summary>
		public string Left
		{
			get { return _mLeft; }
			set
			{
				_mLeft = value;
				RaisePropertyChangedEvent("Left");
				RaisePropertyChangedEvent("UILeft");
			}
		}

		/// <summary>
		/// This part represents the operator in the filter
		/// For example
		/// ga:eventCategory~=BFC_.aboutBuild()
		/// where the Left property is "ga:eventCategory" and right is "BFC_.aboutBuild()"
		/// and the operator property is "~="
		/// </summary>
		public string Operator
		{
			get { return _mOperator; }
			set
			{
				_mOperator = value;
				RaisePropertyChangedEvent("Operator");
				RaisePropertyChangedEvent("UIOperator");
			}
		}

		///<summary>
		///This part represents the right part of the filter
		/// For example
		/// ga:eventCategory~=BFC_.aboutBuild()
		/// where the Left property is "ga:eventCategory" and right is "BFC_.aboutBuild()"
		/// and the operator property is "~="
		/// </summary>

		public string Right
		{
			get { return _mRight; }
			set
			{
				_mRight = value;
				RaisePropertyChangedEvent("Right");
				RaisePropertyChangedEvent("UnescapedRight");
			}
		}

		/// <summary>
		/// Returns a filter right operand in unescaped form.
		/// </summary>
		public string UnescapedRight
		{
			get
			{
				var right = Right;
				if (right.IsNull())
					return right;
				// Right is stored URL-escaped, and this getter decodes it. A null Right is
				// returned as null.
				return Uri.UnescapeDataString(right);
			}
			set
			{
				// Escapes before storing, so Right always holds the escaped form of whatever is
				// set here.
				var right = value.UrlEscapeDataString();
				Right = right;
				RaisePropertyChangedEvent("Right");
				RaisePropertyChangedEvent("UnescapedRight");
			}

		}

		/// <summary>
		/// Goes through Op, so this throws when Operator is not a known code.
		/// </summary>
		public string UIOperator { get { return Op.ToUI(); } }

		public Op Op
		{
			get
			{
				if (Operator == FilterBuilder.EqualsCode)
					return Op.Equals;
				if (Operator == FilterBuilder.NotEqualsCode)
					return Op.NotEquals;
				if (Operator == FilterBuilder.GreaterThanCode)
					return Op.GreaterThan;
				if (Operator == FilterBuilder.GreaterThanOrEqualCode)
					return Op.GreaterThanOrEqual;
				if (Operator == FilterBuilder.LesserThanCode)
					return Op.LesserThan;
				if (Operator == FilterBuilder.LesserThanOrEqualCode)
					return Op.LesserThanOrEqual;
				if (Operator == FilterBuilder.DoesContainSubstringCode)
					return Op.DoesContainSubstring;
				if (Operator == FilterBuilder.DoesNotContainSubstringCode)
					return Op.DoesNotContainSubstring;
				if (Operator == FilterBuilder.DoesMatchRegexCode)
					return Op.DoesMatchRegex;
				if (Operator == FilterBuilder.DoesNotMatchRegexCode)
					return Op.DoesNotMatchRegex;
				// Null or unknown operator codes throw here, not return a default.
				throw new NotImplementedException();
			}
			set
			{
				Operator = value.ToGoogle();
				RaisePropertyChangedEvent("Op");
				RaisePropertyChangedEvent("UIOperator");
				RaisePropertyChangedEvent("OperatorType");
			}
		}

		public string UILogicOperator
		{
			get
			{
				if (LogicOperator == ";")
					return "AND";
				if (LogicOperator == ",")
					return "OR";
				// Empty when no logic prefix was parsed or set.
				return "";
			}
		}

		/// <summary>
		/// Falls back to the raw column name when it has no display name.
		/// </summary>
		public string UILeft { get { return ColumnUIValueCollection.Default.ToUI(Left, Left); } }

		public MetricFilter(string filter)
		{
			// A null or bare ";" filter leaves every property null.
			if (filter.IsNull()) return;
			if (filter == ";") return;
			// The first code found anywhere in the string wins. A code that contains another code
			// must therefore be tested before it, which is why the "or equal" forms come first.
			if (filter.Contains(FilterBuilder.GreaterThanOrEqualCode))
				Parse(filter, FilterBuilder.GreaterThanOrEqualCode);
			else if (filter.Contains(FilterBuilder.LesserThanOrEqualCode))
				Parse(filter, FilterBuilder.LesserThanOrEqualCode);
			else
			if (filter.Contains(FilterBuilder.EqualsCode))
				Parse(filter, FilterBuilder.EqualsCode);
			else if (filter.Contains(FilterBuilder.NotEqualsCode))
				Parse(filter, FilterBuilder.NotEqualsCode);
			else if (filter.Contains(FilterBuilder.GreaterThanCode))
				Parse(filter, FilterBuilder.GreaterThanCode);
			else
			if (filter.Contains(FilterBuilder.LesserThanCode))
				Parse(filter, FilterBuilder.LesserThanCode);
			else if (filter.Contains(FilterBuilder.DoesMatchRegexCode))
				Parse(filter, FilterBuilder.DoesMatchRegexCode);
			else if (filter.Contains(FilterBuilder.DoesNotMatchRegexCode))
				Parse(filter, FilterBuilder.DoesNotMatchRegexCode);
			else if (filter.Contains(FilterBuilder.DoesContainSubstringCode))
				Parse(filter, FilterBuilder.DoesContainSubstringCode);
			else if (filter.Contains(FilterBuilder.DoesNotContainSubstringCode))
				Parse(filter, FilterBuilder.DoesNotContainSubstringCode);
			else
				throw new Exception("Unsupported filter operator");
		}

		public MetricFilter(LogOp lop, string left, string op, string right)
		{
			// Any LogOp other than And becomes ",".
			if (lop == LogOp.And) LogicOperator = ";"; else LogicOperator = ",";
			Left = left;
			Operator = op;
			Right = right;
		}

		public MetricFilter(LogOp lop, string left, Op op, string right)
			: this(lop, left, op.ToGoogle(), right)
		{ ;}

		/// <summary>
		/// Stores the int as its decimal string.
		/// </summary>
		public MetricFilter(LogOp lop, string left, Op op, int right)
			: this(lop, left, op, right.ToString())
		{ ;}

		private void Parse(string filter, string op)
		{
			// A leading ";" or "," is taken as the logic operator and removed before splitting.
			// Without one, LogicOperator keeps its current value.
			if (filter.StartsWith(";"))
			{
				LogicOperator = filter[0].ToString();
				filter = filter.Substring(1);
			}
			else
				if (filter.StartsWith(","))
				{
					LogicOperator = filter[0].ToString();
					filter = filter.Substring(1);
				}

			// Every occurrence of the operator becomes a tab, so the text splits into fields. Only
			// the first two fields are kept, and missing ones become "".
			var t = new StringList(filter.Replace(op, "\t"), StringParseMethod.UnescapedCSharp | StringParseMethod.NoQuotes);
			Left = t.TryGetAt(0, "");
			Operator = op;
			Right = t.TryGetAt(1, "");
		}

		public override string ToString()
		{
			// Joins the parts with no separators, giving the same layout Parse reads, so the logic
			// prefix survives a round trip.
			return string.Format("{0}{1}{2}{3}", LogicOperator, Left, Operator, Right);
		}

		public string ToUIString()
		{
			// Uses raw Left rather than UILeft, with a space after the AND or OR word.
			return string.Format("{0} {1}{2}{3}", UILogicOperator, Left, UIOperator, Right);
		}
	}
}
