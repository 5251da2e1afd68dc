/*
 * Sentinel singleton that stands for an "(as is)" value, used when several values for one property
 * are shown as one. GetValue turns the placeholder spellings "(not set)", "(default)", "_notset_"
 * and "_default_" into null and turns any as-is marker into Default. All other values pass through
 * unchanged. The constructor is private, so Default is the only instance.
 */
namespace BELRIDOR.FoundationLibrary
{
    public sealed class MultiplePropertyValue
    {
        public static MultiplePropertyValue Default = new MultiplePropertyValue();

        private MultiplePropertyValue()
        {
        }

        public static object GetValue(object o)
        {
            // The placeholder checks run before the as-is check, so these strings always become
            // null.
            if (Value.EqualNoCaseStringValue(o, "(not set)")) return null;
            if (Value.EqualNoCaseStringValue(o, "(default)")) return null;

            if (Value.EqualNoCaseStringValue(o, "_notset_")) return null;
            if (Value.EqualNoCaseStringValue(o, "_default_")) return null;

            if (MultiplePropertyValue.IsAsIsValue(o))
            {
                return MultiplePropertyValue.Default;
            }

            return o;
        }

        public static bool IsAsIsValue(object o)
        {
            if (o is MultiplePropertyValue) return true;
            // A value that is not an instance still counts as as-is when Value.EqualStringValue
            // matches it against Default, whose string form is "(as is)".
            return Value.EqualStringValue(o, MultiplePropertyValue.Default);
        }

        public override string ToString()
        {
            return "(as is)";
        }
    }
}
