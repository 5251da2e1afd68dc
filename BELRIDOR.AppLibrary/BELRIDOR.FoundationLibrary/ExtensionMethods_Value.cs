/*
 * Offers the Value conversions as extension methods on object, so any value can be read as a
 * string, int, double, bool, three-state bool or DateTime. Each method passes its arguments
 * straight to the Value method of the same name; only GetRawString has its own logic.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// The extension forms of the Value conversions ("12".GetIntValue(0), x.GetStringValue(), ...).
    /// </summary>
    public static class ExtensionMethods_Value
    {
        public static string GetStringValue(this object self)
        {
            return Value.GetStringValue(self);
        }

        public static string GetStringValue(this object self, string defV)
        {
            return Value.GetStringValue(self, defV);
        }

        /// <summary>The value's own ToString(), without the conversions of GetStringValue; "" for null and DBNull.</summary>
        public static string GetRawString(this object self)
        {
            // DBNull is treated like null, so a database null cell gives "" rather than DBNull's
            // own text; any other value uses its ToString unchanged.
            return self == null || self is DBNull ? "" : self.ToString();
        }

        public static int GetIntValue(this object self, int defV)
        {
            return Value.GetIntValue(self, defV);
        }

        public static double GetDoubleValue(this object self, double defV)
        {
            return Value.GetDoubleValue(self, defV);
        }

        public static bool GetBoolValue(this object self)
        {
            return Value.GetBoolValue(self);
        }

        public static bool GetBoolValue(this object self, bool defV)
        {
            return Value.GetBoolValue(self, defV);
        }

        public static DateTime GetDateTimeValue(this object self, DateTime defV)
        {
            return Value.GetDateTimeValue(self, defV);
        }

        public static DateTime? GetDateTimeValue(this object self)
        {
            return Value.GetDateTimeValue(self);
        }

        public static bool EqualStringValue(this object self, object val)
        {
            return Value.EqualStringValue(self, val);
        }

        public static T SafeGetValue<T>(this object self)
        {
            return Value.SafeGetValue<T>(self);
        }

        public static bool EqualNoCaseStringValue(this object self, object val)
        {
            return Value.EqualNoCaseStringValue(self, val);
        }

        public static bool? Get3StateValue(this object self)
        {
            return Value.Get3StateValue(self);
        }
    }
}
