/*
 * Wraps the WPF CorrectSpellingError editing command, passing the suggestion as its argument and
 * using it as its label.
 */
using E = System.Windows.Documents.EditingCommands;

namespace BELRIDOR.AppLibrary
{
	public class TextCorrectSpellingErrorCommand : Command
	{
		public TextCorrectSpellingErrorCommand(string suggestion) :
			base(E.CorrectSpellingError)
		{
			Argument = suggestion;
			Text = suggestion;
		}
	}
}
