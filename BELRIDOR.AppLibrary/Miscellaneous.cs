/*
 * A command whose constructor only sets its label to "Generate".
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public class MiscGenerateCommand : Command
	{
		public MiscGenerateCommand()
		{
			Text = "Generate";
		}
	}
}
