/*
 * An inclusive rectangle of table cells from a start row and column to an end row and column, with
 * spans, cell count and containment tests.
 */
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
	{
	public struct TableSelection
		{
		public int StartRow;
		public int StartColumn;
		public int EndRow;
		public int EndColumn;

		/// <summary>
		/// Both ends count: rows 2 to 4 give a span of 3, and with columns 1 to 2, Size is 3 × 2 =
		/// 6.
		/// </summary>
		public int RowSpan { get { return EndRow - StartRow + 1; } }
		public int ColumnSpan { get { return EndColumn - StartColumn + 1; } }
		public int Size { get { return RowSpan * ColumnSpan; } }
		public TableSelection(int startrow, int startcol, int endrow, int endcol)
			{
			StartRow = startrow;
			StartColumn = startcol;
			EndRow = endrow;
			EndColumn = endcol;
			}
		public bool Contains(int row, int col)
			{
			// If a start exceeds its end, no cell is contained and the span is zero or negative.
			return StartRow <= row && row <= EndRow
				&& StartColumn <= col && col <= EndColumn;
			}
		public bool Contains(TableCell cell)
			{
			var row = cell.GetRowIndex();
			var col = cell.GetColumnIndex();
			return Contains(row, col);
			}
		}
	}
