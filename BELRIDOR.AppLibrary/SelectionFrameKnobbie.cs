using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// A handle at a corner, a side or an end of a selection frame: dragging it sizes the framed
	/// element (or moves the end of a line).
	/// </summary>
	public class SelectionFrameKnobbie : UserControl
		{
		/// <summary>
		/// This is the nearest SelectionFrame ancestor. It is null while the handle is not inside a
		/// frame's visual tree.
		/// </summary>
		public SelectionFrame Frame
			{
			get
				{
				return this.FindVisualAncestor<SelectionFrame>();
				}
			}
		public SelectionFrameKnobbie()
			{
			// Handles are EdgeSize square, the same as the edge thickness, so corner handles line
			// up with the edges.
			Width = SelectionFrame.EdgeSize;
			Height = SelectionFrame.EdgeSize;
			Background = Brushes.White;
			BorderBrush = Brushes.Black;
			BorderThickness = new Thickness(1);
			}
		}
	}
