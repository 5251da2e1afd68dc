/*
 * Defines the debug menu command labeled "Open a missing file".
 */
using System.Windows;

namespace BELRIDOR.AppLibrary {
	public class DebugOpenBadUrlCommand: Command {
		public DebugOpenBadUrlCommand ()
		{
			Text = "Open a missing file";
		}
	}
}
