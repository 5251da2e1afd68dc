/*
 * Formatting commands that can be checked: a subscript toggle built on
 * EditingCommands.ToggleSubscript, and an abstract base whose subclasses build a command from an
 * OperateOn value.
 */
using System.Windows;
using System.Windows.Documents;


namespace BELRIDOR.AppLibrary
{
    public class FormatToggleSubscriptCommand : Command
    {
        public FormatToggleSubscriptCommand()
            : base(EditingCommands.ToggleSubscript)
        {
            this.IsCheckable = true;
            this.Text = "Subscript";
            this.IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }

    public abstract class FormatOperateOnCommand : Command
    {
        public FormatOperateOnCommand(OperateOn what)
            : base(what)
        {
            this.IsCheckable = true;
        }
    }
}
