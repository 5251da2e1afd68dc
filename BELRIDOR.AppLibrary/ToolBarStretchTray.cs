/*
 * User control set to stretch horizontally, done in a virtual InitializeComponent that the
 * constructor calls and subclasses may override.
 */
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class ToolBarStretchTray : UserControl
	{
		public ToolBarStretchTray()
      : base()
		{
			InitializeComponent();
		}

		#region Designer generated code

		protected virtual void InitializeComponent()
		{
			HorizontalAlignment = HorizontalAlignment.Stretch;
		}
		#endregion
	}


}
