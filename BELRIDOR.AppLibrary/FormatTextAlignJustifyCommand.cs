/*
 * Checkable command bound to WPF's EditingCommands.AlignJustify, labelled "Justify" and set to
 * display as an icon.
 */
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    public class FormatTextAlignJustifyCommand : Command
    {
        public FormatTextAlignJustifyCommand()
            : base(EditingCommands.AlignJustify)
        {
            IsCheckable = true;
            Text = "Justify";
            IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }
}
