/*
 * Adds typed cell reads to DataRow by column name, index or DataColumn, each going through
 * Value.SafeGetValue. It also adds a division of two named columns.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Data;
    using BELRIDOR.FoundationLibrary;

    public static class ExtensionMethods_DataRow
    {
        public static T Get<T>(this DataRow self, string colName)
        {
            return Value.SafeGetValue<T>(self[colName]);
        }

        public static T Get<T>(this DataRow self, int colName)
        {
            return Value.SafeGetValue<T>(self[colName]);
        }

        public static T Get<T>(this DataRow self, DataColumn colName)
        {
            return Value.SafeGetValue<T>(self[colName]);
        }

        /// <summary>
        /// Both cells are converted with GetDoubleValue, passing 0 as the second argument. A zero
        /// divisor returns 0 instead of infinity or NaN: 6 and 0 give 0, while 6 and 3 give 2.
        /// </summary>
        public static double SafeDivide(this DataRow row, string srccol, string othercol)
        {
            double dx = Value.GetDoubleValue(row[srccol], 0);
            double dy = Value.GetDoubleValue(row[othercol], 0);
            if (dy == 0) return 0;

            return dx / dy;
        }
    }
}
