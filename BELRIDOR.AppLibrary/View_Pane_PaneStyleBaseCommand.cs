using System.ComponentModel;

namespace BELRIDOR.AppLibrary
{
	//********************PaneStyleBaseCommand********************
	/// <summary>Base class for commands that set the style of the panes.</summary>
	[ToolboxItem(false)]
	public abstract class PaneStyleBaseCommand:Command
	{
		//********* Constructor **********
		/// <summary>Set the default PaneContainerStyle</summary>
		public PaneStyleBaseCommand(PaneContainerStyle style):
			base(style){}

	}
}
