/*
 * Read hue, saturation or lightness from a color by building an HLSColor; each call converts
 * again, so reading all three converts three times.
 */
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
	{
	public static class ExtensionMethods_Color
		{
		public static HLSColor ToHLS(this Color self)
			{
			return new HLSColor(self);
			}

		public static int GetHue(this Color self)
			{
			return new HLSColor(self).Hue;
			}
		public static int GetSaturation(this Color self)
			{
			return new HLSColor(self).Saturation;
			}
		public static int GetLightness(this Color self)
			{
			return new HLSColor(self).Lightness;
			}
		}
	}
