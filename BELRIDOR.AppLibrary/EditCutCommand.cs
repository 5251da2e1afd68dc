/*
 * A menu command that wraps the standard WPF Cut command under the label "Cut".
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
	public class EditCutCommand : Command
	{
		public EditCutCommand() :
			base((object)ApplicationCommands.Cut)
		{
			Text = "Cut";
		}
	}
}
