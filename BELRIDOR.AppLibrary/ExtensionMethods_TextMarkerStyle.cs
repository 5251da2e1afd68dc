/*
 * Classify list marker styles: the decimal, Latin and Roman styles count as numbered, and every
 * other style except None counts as a bullet.
 */
using System;

using System.Windows;

namespace BELRIDOR.AppLibrary
	{
	public static class ExtensionMethods_TextMarkerStyle
		{
		public static bool IsNumber(this TextMarkerStyle self)
			{
			return self == TextMarkerStyle.Decimal ||
				 self == TextMarkerStyle.LowerLatin ||
				 self == TextMarkerStyle.LowerRoman ||
				 self == TextMarkerStyle.UpperLatin ||
				 self == TextMarkerStyle.UpperRoman;
			}
		public static bool IsBullet(this TextMarkerStyle self)
			{
			// Disc, Circle, Square and Box are therefore bullets, while None is neither a bullet
			// nor a number.
			return self != TextMarkerStyle.None && !IsNumber(self);
			}

		}
	}
