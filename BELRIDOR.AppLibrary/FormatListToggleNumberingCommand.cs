using System.Windows.Documents;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Checkable command that toggles list numbering
	/// </summary>
	public class FormatListToggleNumberingCommand : Command
	{
		public FormatListToggleNumberingCommand() : base(EditingCommands.ToggleNumbering)
		{
			// Checkable, so a menu or toolbar item for it can show whether numbering is on.
			this.IsCheckable = true;
			
			this.Text = "Numbers";
		}
	}
}
