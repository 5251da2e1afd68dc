using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Represents the Expand-able body for the accordion control.
	/// </summary>
	public class AccordionBody : DockPanel
	{
		static AccordionBody()
		{
		}

		public AccordionBody()
		{
		}

		#region Overridden methods
		/// <summary>
		/// Called when the on-screen size of this body has changed.
		/// </summary>
		/// <param name="sizeInfo"></param>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			// Passes the new size to DockPanel unchanged; this body adds no sizing behaviour of
			// its own.
			base.OnRenderSizeChanged(sizeInfo);
		}


		#endregion
	}
}
