using System.Windows;
using System.Windows.Controls;
using R = BELRIDOR.AppLibrary.Properties.Resources;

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
