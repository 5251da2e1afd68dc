/*
 * Defines the debug menu command labeled "Walk Visual Tree".
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary {
	public class DebugWalkVisualTreeCommand: Command {
		public DebugWalkVisualTreeCommand ()
		{
			Text = "Walk Visual Tree";
		}
	}

	
}
