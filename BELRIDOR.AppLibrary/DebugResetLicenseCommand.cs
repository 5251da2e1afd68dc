/*
 * A command captioned Reset License...; its constructor sets only the caption.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class DebugResetLicenseCommand : Command
		{
		public DebugResetLicenseCommand()
			{
			Text = "Reset License...";
			}
		}
	}
