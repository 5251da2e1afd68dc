/*
 * Extension methods that read typed values from a DataRow by column name, index or DataColumn, all
 * handing conversion to Value.SafeGetValue.
 */
using System.Data;

namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods_DataRow
    {
        public static T Get<T>(this DataRow self, string colName)
        {
            return Value.SafeGetValue<T>(self[colName]);
        }

        /// <summary>
        /// The defvalue overloads pass the caller's fallback through to SafeGetValue.
        /// </summary>
        public static T Get<T>(this DataRow self, string colName, T defvalue)
        {
            return Value.SafeGetValue<T>(self[colName], defvalue);
        }

        public static T Get<T>(this DataRow self, int colName)
        {
            return Value.SafeGetValue<T>(self[colName]);
        }

        public static T Get<T>(this DataRow self, int colName, T defvalue)
        {
            return Value.SafeGetValue<T>(self[colName], defvalue);
        }

        public static T Get<T>(this DataRow self, DataColumn colName)
        {
            return Value.SafeGetValue<T>(self[colName]);
        }

        public static T Get<T>(this DataRow self, DataColumn colName, T defvalue)
        {
            return Value.SafeGetValue<T>(self[colName], defvalue);
        }

        /// <summary>
        /// Divides srccol by othercol, reading each with 0 as the GetDoubleValue default. A zero
        /// divisor returns 0 instead of infinity or NaN, so 10 over 0 yields 0 while 10 over 4
        /// yields 2.5.
        /// </summary>
        public static double SafeDivide(this DataRow row, string srccol, string othercol)
        {
            double srcval = Value.GetDoubleValue(row[srccol], 0);
            double othcol = Value.GetDoubleValue(row[othercol], 0);

            if (othcol == 0)
            {
                return 0;
            }

            // Return
            return srcval / othcol;
        }
    }   
}
