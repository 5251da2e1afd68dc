namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Format command choosing OperateOn.Document, labelled for the menu.
    /// </summary>
    public class FormatOperateOnDocumentCommand : FormatOperateOnCommand
    {
        public FormatOperateOnDocumentCommand()
            : base(OperateOn.Document)
        {
            Text = "Operate on Document";
        }
    }
}
