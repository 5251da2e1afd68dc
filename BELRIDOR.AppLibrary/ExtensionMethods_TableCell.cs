/*
 * Extension methods on WPF TableCell that read a cell's row and column position by reflection and
 * derive the last row and column a spanning cell reaches. Those inclusive ranges drive the span
 * helpers. When a row is inserted, or a row or column deleted, the caller runs them on a cell so
 * its RowSpan or ColumnSpan grows or shrinks to match. Covers tests whether a grid position falls
 * inside a cell's area. Table, row and row-group lookups go through FindVisualAncestor.
 */
using System.Reflection;
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_TableCell
    {
        public static int GetRowIndex(this TableCell self)
        {
            // The binding flags include non-public members, so a property named RowIndex is found
            // even if the type does not expose it publicly.
            var segreg = self.GetType().GetProperty("RowIndex", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            return (int)segreg.GetValue(self, null);
        }

        public static int GetColumnIndex(this TableCell self)
        {
            // The same reflective lookup as GetRowIndex, here for a property named ColumnIndex.
            var segreg = self.GetType().GetProperty("ColumnIndex", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            return (int)segreg.GetValue(self, null);
        }

        public static int GetEndRowIndex(this TableCell self)
        {
            // The result is the last row the cell occupies, inclusive. For example, RowIndex 2
            // with RowSpan 3 ends at row 4.
            return self.GetRowIndex() + (self.RowSpan - 1);
        }

        public static int GetEndColumnIndex(this TableCell self)
        {
            // The result is the last column the cell occupies, inclusive. For example, ColumnIndex
            // 1 with ColumnSpan 2 ends at column 2.
            return self.GetColumnIndex() + (self.ColumnSpan - 1);
        }

        public static bool IsMerged(this TableCell self)
        {
            return self.RowSpan > 1 || self.ColumnSpan > 1;
        }

        public static TableColumn GetTableColumn(this TableCell self)
        {
            Table table = self.GetTable();
            if (table == null)
            {
                return null;
            }
            // A column index of -1 is treated as no position, so no column is returned.
            int index = self.GetColumnIndex();
            if (index == -1)
            {
                return null;
            }
            // Columns can hold fewer entries than the grid has cell positions, so an index past
            // the end yields null rather than throwing.
            if (index < table.Columns.Count)
            {
                return table.Columns[index];
            }
            else
            {
                return null;
            }
        }

        public static Table GetTable(this TableCell self)
        {
            return self.FindVisualAncestor<Table>();
        }

        public static TableRow GetRow(this TableCell self)
        {
            return self.FindVisualAncestor<TableRow>();
        }

        public static TableRowGroup GetRowGroup(this TableCell self)
        {
            return self.FindVisualAncestor<TableRowGroup>();
        }

        public static void PatchNewRow(this TableCell self, TableRow newRow, int targetIndex)
        {
            // The inserted row lands inside this cell's span, so the cell stretches down over it.
            // For example, a cell on rows 1–2 with an insert at 2 gets RowSpan 3.
            if (self.GetRowIndex() <= targetIndex && targetIndex <= self.GetEndRowIndex())
            {
                self.RowSpan += 1;
                // Each RemoveAt shifts the later cells left, so repeating it at the same index
                // removes ColumnSpan consecutive cells. With ColumnIndex 1 and ColumnSpan 2, the
                // new row's cells 1 and 2 go, leaving room for the stretched cell.
                for (int j = 0; j < self.ColumnSpan; j++)
                {
                    newRow.Cells.RemoveAt(self.GetColumnIndex());
                }
            }
        }

        public static void RowWasDeleted(this TableCell self, int rowIndex)
        {
            // Only a deleted row inside the inclusive span shrinks the cell. Rows outside the span
            // leave it unchanged.
            if (self.GetRowIndex() <= rowIndex && rowIndex <= self.GetEndRowIndex())
            {
                self.RowSpan -= 1;
            }
        }

        public static void ColumnWasDeleted(this TableCell self, int columnIndex)
        {
            // This mirrors RowWasDeleted for columns. A deleted column between ColumnIndex and the
            // end column lowers ColumnSpan by one.
            if (self.GetColumnIndex() <= columnIndex && columnIndex <= self.GetEndColumnIndex())
            {
                self.ColumnSpan -= 1;
            }
        }

        public static bool Covers(this TableCell self, int rowIndex, int colIndex)
        {
            // Both ranges are inclusive at each end, so a 2×2 cell at (0,0) covers (0,0) through
            // (1,1).
            if (self.GetRowIndex() <= rowIndex && rowIndex <= self.GetEndRowIndex() &&
                 self.GetColumnIndex() <= colIndex && colIndex <= self.GetEndColumnIndex())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
