/*
 * Offers two lists for building filters: the logical operator that joins conditions, and the
 * comparison operators, each shown as its filter symbol followed by its meaning. Both constructors
 * pass their flags to UIValueCollection before adding the entries.
 */
using System;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class LogOpUIValueCollection : UIValueCollection
    {
        public LogOpUIValueCollection()
            : this(false, false)
        {
        }

        public LogOpUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // Only AND and OR are offered.
            Add(LogOp.And, "AND");
            Add(LogOp.Or, "OR");
        }
    }

    public class MetricUIOperatorUIValueCollection : UIValueCollection
    {
        public MetricUIOperatorUIValueCollection()
            : this(false, false)
        {
        }

        public MetricUIOperatorUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // Each label is the filter symbol, two spaces, then the meaning in parentheses.
            // MetricOperatorUIValueCollection in Operators.cs maps the same ten Op values to the
            // bare symbol.
            Add(Op.Equals, "==  (Equals)");
            Add(Op.NotEquals, "!=  (Not Equals)");
            Add(Op.GreaterThan, ">  (Greater Than)");
            Add(Op.GreaterThanOrEqual, ">=  (Greater Than or Equal)");
            Add(Op.LesserThan, "<  (Lesser Than)");
            Add(Op.LesserThanOrEqual, "<=  (Lesser Than or Equal)");
            Add(Op.DoesContainSubstring, "=@  (Contains substring)");
            Add(Op.DoesNotContainSubstring, "!@  (Does not contain substring)");
            Add(Op.DoesMatchRegex, "=~  (Does match regular expression)");
            Add(Op.DoesNotMatchRegex, "!~  (Does not match regular expression)");
        }
    }
}
