/*
 * Extension methods on TableRowGroup that walk its cells row by row, filter them by merge state or
 * selection, and reshape rows for a selection. RemoveMergedCells drops every selected cell but the
 * first, and AddUnmergedCells inserts blank cells back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
  public static class ExtensionMethods_TableRowGroup
  {
    public static void RemoveMergedCells(this TableRowGroup self, TableSelection sel)
    {
      var ls = self.EnumerateCellsInSelection(sel).ToList();
      // Starts at 1, so the first selected cell in row-then-column order remains.
      for (int i = 1; i < ls.Count; i++)
      {
        var lo = ls[i];
        lo.GetRow().Cells.Remove(lo);
      }
    }
    public static IEnumerable<TableCell> EnumerateCells(this TableRowGroup self)
    {
      foreach (TableRow row in self.Rows)
        foreach (TableCell cell in row.Cells)
          yield return cell;
    }
    public static IEnumerable<TableCell> EnumerateMergedCells(this TableRowGroup self)
    {
      return from cell in self.EnumerateCells() where cell.IsMerged() select cell;
    }
    public static IEnumerable<TableCell> EnumerateCellsInSelection (this TableRowGroup self, TableSelection sel)
    {
      return from cell in self.EnumerateCells() where sel.Contains(cell) select cell;
    }
    public static void AddUnmergedCells(this TableRowGroup self, TableSelection sel)
    {
      // Inserts an empty-paragraph cell at every selected position except the top-left; rows 0–1
      // by columns 0–1 gives three new cells, at (0,1), (1,0) and (1,1).
      for (int loRow = sel.StartRow; loRow <= sel.EndRow; loRow++)
      {
        var loRGRow = self.Rows[loRow];
        for (int loCol = sel.StartColumn; loCol <= sel.EndColumn; loCol++)
          if (loRow != sel.StartRow || loCol != sel.StartColumn)
          {
            var lo = new TableCell();
            lo.Blocks.Add(new Paragraph());
            loRGRow.Cells.Insert(loCol,lo);
          }
      }
    }
    public static TableCell FindCellCovering(this TableRowGroup self, int row, int col)
    {
      // Returns the first merged cell whose Covers accepts the position, or null.
      foreach (var cell in self.EnumerateMergedCells())
        if (cell.Covers(row, col))
          return cell;
      return null;
    }
  }
}
