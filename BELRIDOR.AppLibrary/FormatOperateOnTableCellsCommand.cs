namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Format command choosing OperateOn.TableCell, labelled for the menu.
    /// </summary>
    public class FormatOperateOnTableCellsCommand : FormatOperateOnCommand
    {
        public FormatOperateOnTableCellsCommand()
            : base(OperateOn.TableCell)
        {
            Text = "Operate on Table Cells";
        }
    }
}
