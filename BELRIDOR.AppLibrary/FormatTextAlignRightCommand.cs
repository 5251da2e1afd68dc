using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Checkable command wired to the WPF EditingCommands.AlignRight routed command.
    /// </summary>
    public class FormatTextAlignRightCommand : Command
    {
        public FormatTextAlignRightCommand()
            : base(EditingCommands.AlignRight)
        {
            IsCheckable = true;
            Text = "Right";
            IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }
}
