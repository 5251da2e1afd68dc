/*
 * A half-transparent silver edge with an arrow cursor. Frame walks up the visual tree on each read
 * to find the enclosing SelectionFrame.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BELRIDOR.AppLibrary
	{
	public class SelectionFrameEdge : UserControl
		{
		public SelectionFrame Frame
			{
			get
				{
				return this.FindVisualAncestor<SelectionFrame>();
				}
			}
		public SelectionFrameEdge()
			{
			var c = Colors.Silver;
			c.ScA = 0.5f;
			Cursor = Cursors.Arrow;
			Background = new SolidColorBrush(c);
			}
		}
	}
