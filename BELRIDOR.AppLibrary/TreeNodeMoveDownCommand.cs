using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Command that moves a tree node down
	/// </summary>
	public class TreeNodeMoveDownCommand : Command
	{
		/// <summary>
		/// Uses the parameterless base constructor and sets only its text and icon relationship.
		/// </summary>
		public TreeNodeMoveDownCommand()
		{
			this.Text = "Move Down";
			
			this.IconLabelRelationship = IconLabelRelationship.Icon;
		}
	}
}
