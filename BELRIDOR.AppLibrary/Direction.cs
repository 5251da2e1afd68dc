/*
 * Four directions across the horizontal and vertical axes, each naming its start and end.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
	{
	public enum Direction
		{
		LeftToRight,
		RightToLeft,
		TopToBottom,
		BottomToTop
		}
	}
