using System.Linq;
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_TableRow
    {
        /// <summary>
        /// The cell of the row that starts at the column and spans that column alone, or null
        /// (a cell spanning several columns is narrowed, not removed, when one of them is deleted)
        /// </summary>
        public static TableCell FindCellAtColumn(this TableRow self, int column)
        {
            // The first such cell wins; a cell that starts here but spans more columns is skipped.
            return self.Cells.FirstOrDefault(p => p.GetColumnIndex() == column && p.ColumnSpan == 1);
        }

        public static void RemoveCell(this TableRow self, TableCell cell)
        {
            // Only detaches the cell; other cells' column spans are not adjusted.
            self.Cells.Remove(cell);
        }

        public static System.Collections.Generic.IEnumerable<TableCell> EnumerateMergedCells(this TableRow self)
        {
            return self.Cells.Where(p => p.IsMerged());
        }
    }
}
