/*
 * A menu command captioned Tools; its constructor sets only the text.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class MenuToolsCommand : MenuCommand
		{
		public MenuToolsCommand()
			{
			Text = "Tools";
			}
		}
	}
