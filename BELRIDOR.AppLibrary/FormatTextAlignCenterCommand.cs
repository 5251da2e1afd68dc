using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Checkable command wired to the WPF EditingCommands.AlignCenter routed command.
    /// </summary>
    public class FormatTextAlignCenterCommand : Command
    {
        public FormatTextAlignCenterCommand()
            : base(EditingCommands.AlignCenter)
        {
            IsCheckable = true;
            Text = "Center";
            IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }
}
