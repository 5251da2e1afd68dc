/*
 * Two FormatOperateOnCommand subclasses, each passing a different OperateOn value to the base
 * constructor and setting a matching Text.
 */
namespace BELRIDOR.AppLibrary
{
    public class FormatOperateOnTableColumnsCommand : FormatOperateOnCommand
    {
        public FormatOperateOnTableColumnsCommand()
            : base(OperateOn.TableColumn)
        {
            this.Text = "Operate on Table Columns";
        }
    }

    public class FormatOperateOnParagrapsCommand : FormatOperateOnCommand
    {
        public FormatOperateOnParagrapsCommand()
            : base(OperateOn.Paragraph)
        {
            this.Text = "Operate on Paragraphs";
        }
    }
}
