/*
 * Extension methods that read, fill and combine a DataColumn's values across the rows of its
 * table. The two-column operations pair rows by index, and first append empty rows to the target's
 * table until it has at least as many rows as the source's table.
 */
namespace BELRIDOR.FoundationLibrary
    {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public static class ExtensionMethods_DataColumn
        {
        /// <summary>
        /// Deferred iterator that skips DBNull cells and passes every other cell through
        /// Value.SafeGetValue, so it can yield fewer items than there are rows.
        /// </summary>
        public static IEnumerable<T> GetProperValues<T>(this DataColumn self)
            {
            foreach (DataRow row in self.Table.Rows)
                {
                object x = row[self];
                if (!(x is DBNull))
                    yield return Value.SafeGetValue<T> (x);
                }
            }

        /// <summary>
        /// Writes the same value into every existing row, including rows that held DBNull; no rows
        /// are added.
        /// </summary>
        public static void SetAll<T>(this DataColumn self, T value)
            {
            foreach (DataRow row in self.Table.Rows)
                row[self] = value;
            }

        public static void SetDifference<T>(this DataColumn self, string a, string b)
            {
            SetDifference<T> (self, self.Table.Columns[a], self.Table.Columns[b]);
            }

        public static void SetDifference<T> (this DataColumn self, DataColumn a, DataColumn b)
            {
            // Ensure we have enough rows for all values.
            for (int i = self.Table.Rows.Count; i < a.Table.Rows.Count; ++i)
                self.Table.Rows.Add(new object[]{});

            // This operation only applies to meaningful, non-null values.
            for (int i = 0; i < a.Table.Rows.Count && i < b.Table.Rows.Count; ++i)
                {
                object aRaw = a.Table.Rows[i][a];
                object bRaw = b.Table.Rows[i][b];
                // A null on either side leaves row i of the target unchanged, so a row appended
                // above keeps its empty cell.
                if (aRaw is DBNull || bRaw is DBNull)
                    continue;
                T aValue = Value.SafeGetValue<T> (aRaw);
                T bValue = Value.SafeGetValue<T> (bRaw);

                // Handles each supported numeric type separately; any other
                // type is rejected.
                object result = null;
                // The type check is on the runtime type of the converted left value, and the right
                // value is cast to that same type; for example, int 10 and 3 store 7.
                if (aValue is int)
                    result = (int)(object)aValue - (int)(object)bValue;
                else if (aValue is long)
                    result = (long)(object)aValue - (long)(object)bValue;
                else if (aValue is double)
                    result = (double)(object)aValue - (double)(object)bValue;
                else if (aValue is decimal)
                    result = (decimal)(object)aValue - (decimal)(object)bValue;
                else
                    throw new NotImplementedException();

                self.Table.Rows[i][self] = result;
                }
            }

        public static void CopyFrom (this DataColumn self, DataColumn src)
            {
            // Ensure we have enough rows for all values.
            for (int i = self.Table.Rows.Count; i < src.Table.Rows.Count; ++i)
                self.Table.Rows.Add (new object[] { });

            for (int i = 0; i < src.Table.Rows.Count; ++i)
                {
                // Copies the raw cell, DBNull included; rows of self past src's row count keep
                // their values.
                self.Table.Rows[i][self] = src.Table.Rows[i][src];
                }
            }
        }



    }
