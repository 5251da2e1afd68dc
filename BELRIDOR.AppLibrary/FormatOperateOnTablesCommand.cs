namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Format command choosing OperateOn.Table, labelled for the menu.
    /// </summary>
    public class FormatOperateOnTablesCommand : FormatOperateOnCommand
    {
        public FormatOperateOnTablesCommand()
            : base(OperateOn.Table)
        {
            Text = "Operate on Tables";
        }
    }
}
