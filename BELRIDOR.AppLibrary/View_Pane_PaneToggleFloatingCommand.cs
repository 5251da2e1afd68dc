using BELRIDOR.FoundationLibrary;
using System.ComponentModel;

namespace BELRIDOR.AppLibrary
{
    //*******************************PaneToggleFloatingCommand*******************************
    /// <summary>Command that toggles a pane between floating (or popup) and non-floating modes</summary>
	[ToolboxItem(false)]
	public class PaneToggleFloatingCommand : Command
	{
		//********** Constructors **************
		/// <summary>Default constructor - set the text of the command</summary>
		public PaneToggleFloatingCommand()
		{
			// The text stays the same whether the pane is floating or docked. Nothing in this
			// class changes it when the command toggles.
			Text = "Float Window";
		}
	}
}
