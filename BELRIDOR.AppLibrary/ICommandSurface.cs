/*
 * A contract for a surface that can be asked to update its controls.
 */
using System.Windows;

namespace BELRIDOR.AppLibrary
	{
	public interface ICommandSurface
		{
		void UpdateControls();
		}
	}
