/*
 * Extension methods that clean up Thickness and CornerRadius values containing NaN. Patch turns
 * each NaN side or corner into 0, but returns a value whose four parts are all NaN unchanged.
 * IsNaN is true only when every part is NaN. For example, Thickness(NaN, 5, NaN, NaN) patches to
 * (0, 5, 0, 0).
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace BELRIDOR.AppLibrary
{
	public static class ExtensionMethods_Thickness
	{
		public static Thickness Patch(this Thickness self)
		{
			var rv = self;

			// An all-NaN value is kept as is, so IsNaN still recognises it after patching.
			if (self.IsNaN())
				return rv;

			if (rv.Left.IsNaN())
				rv.Left = 0;
			if (rv.Right.IsNaN())
				rv.Right = 0;
			if (rv.Top.IsNaN())
				rv.Top = 0;
			if (rv.Bottom.IsNaN())
				rv.Bottom = 0;

			return rv;
		}

		public static bool IsNaN(this Thickness self)
		{
			if
			(
				self.Left.IsNaN() &&
				self.Right.IsNaN() &&
				self.Top.IsNaN() &&
				self.Bottom.IsNaN()
			)
				return true;

			return false;
		}

		public static CornerRadius Patch(this CornerRadius self)
		{
			var rv = self;

			if (self.IsNaN())
				return rv;

			if (rv.TopLeft.IsNaN())
				rv.TopLeft = 0;
			if (rv.TopRight.IsNaN())
				rv.TopRight = 0;
			if (rv.BottomRight.IsNaN())
				rv.BottomRight = 0;
			if (rv.BottomLeft.IsNaN())
				rv.BottomLeft = 0;

			return rv;
		}

		public static bool IsNaN(this CornerRadius self)
		{
			return self.TopLeft.IsNaN() && self.TopRight.IsNaN() && self.BottomRight.IsNaN() && self.BottomLeft.IsNaN();
		}
	}
}
