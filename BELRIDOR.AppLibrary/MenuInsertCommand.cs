/*
 * A menu command labelled "Insert"; unlike the sibling menus, it adds no items here.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class MenuInsertCommand : MenuCommand
	{
		public MenuInsertCommand()
		{
			Text = "Insert";
		}	
	}
	
}
