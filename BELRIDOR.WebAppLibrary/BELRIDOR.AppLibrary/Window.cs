/*
 * Defines Window as a UserControl with nothing added to its base.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace BELRIDOR.AppLibrary
{
	public class Window : UserControl
	{
		public Window ()
		{}
	}
}
