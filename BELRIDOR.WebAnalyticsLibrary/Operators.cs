/*
 * Maps each comparison operator to its bare filter symbol, the short form of the labels in
 * MetricUIOperatorUIValueCollection.
 */
using System;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class MetricOperatorUIValueCollection : UIValueCollection
    {
        public MetricOperatorUIValueCollection()
            : this(false, false)
        {
        }

        public MetricOperatorUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // Covers the same ten Op values, in the same order, as the spelled-out list in
            // Lookups.cs, so both lists offer identical keys.
            Add(Op.Equals, "==");
            Add(Op.NotEquals, "!=");
            Add(Op.GreaterThan, ">");
            Add(Op.GreaterThanOrEqual, ">=");
            Add(Op.LesserThan, "<");
            Add(Op.LesserThanOrEqual, "<=");
            Add(Op.DoesContainSubstring, "=@");
            Add(Op.DoesNotContainSubstring, "!@");
            Add(Op.DoesMatchRegex, "=~");
            Add(Op.DoesNotMatchRegex, "!~");
        }
    }
}
