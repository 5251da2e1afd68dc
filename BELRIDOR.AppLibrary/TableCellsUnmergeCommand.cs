/*
 * A command for unmerging a table cell. The constructor only sets its display text.
 */
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TableCellsUnmergeCommand : Command
    {
        public TableCellsUnmergeCommand()
        {
            Text = "Unmerge Cell";
        }
  }
}
