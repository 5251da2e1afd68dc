/*
 * Converts a WPF Color into integer hue, lightness and saturation on a 0–255 scale and back again,
 * using integer arithmetic that rounds by adding half the divisor before dividing. ReadColor fills
 * the three properties. ToColor rebuilds a color through ColorFromHLS, which calls HueToRGB once
 * per channel. Lighter and Darker shift Lightness in place, and ToLighter applies Lighter to a
 * fresh copy. Alpha is not carried: Color.FromRgb returns an opaque color.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// HLS (Hue - Saturation - Lightness/Luminosity) color model if often prefered 
    /// when working with colors.
    /// </summary>
    public class HLSColor
    {
        public int Hue { get; set; }
        public int Lightness { get; set; }
        public int Saturation { get; set; }
        /// <summary>
        /// Both scales are 255, so converting between them changes nothing but rounding.
        /// </summary>
        public int HLSMAX { get { return 255; } }
        public int RGBMAX { get { return 255; } }
        /// <summary>
        /// Undefined hue
        /// </summary>
        public int UNDEFINED { get { return (HLSMAX * 2 / 3); } }

        public HLSColor(Color color) { ReadColor(color); }

        private Color ColorFromHLS(int hue, int lum, int sat)
        {
            /* calculate RGB from HLS */
            int red, green, blue;
            int Magic1, Magic2;

            // A grey only converts back while Hue is still 170. Any other hue returns the default
            // Color, which is transparent black.
            if (sat == 0)
            {		/* achromatic case */
                int rgb = (lum * RGBMAX) / HLSMAX;
                blue = green = red = (rgb);
                if (hue != UNDEFINED)
                {
                    /* ERROR */
                    return new Color();
                }
            }
            else
            {
                /* chromatic case */

                /* set up magic numbers */
                if (lum <= (HLSMAX / 2))
                { Magic2 = (lum * (HLSMAX + sat) + (HLSMAX / 2)) / HLSMAX; }
                else
                { Magic2 = lum + sat - ((lum * sat) + (HLSMAX / 2)) / HLSMAX; }
                Magic1 = 2 * lum - Magic2;

                /* get RGB, change units from HLSMAX to RGBMAX */
                red = (HueToRGB(Magic1, Magic2, hue + (HLSMAX / 3)) * RGBMAX + (HLSMAX / 2)) /
                        HLSMAX;
                green = (HueToRGB(Magic1, Magic2, hue) * RGBMAX + (HLSMAX / 2)) /
                        HLSMAX;
                blue = (HueToRGB(Magic1, Magic2, hue - (HLSMAX / 3)) * RGBMAX + (HLSMAX / 2)) /
                            HLSMAX;
            }
            // Caps each channel at 255 before the byte cast, so rounding overshoot cannot wrap.
            red = Math.Min(255, red);
            green = Math.Min(255, green);
            blue = Math.Min(255, blue);
            return Color.FromRgb((byte)red, (byte)green, (byte)blue);
        }

        public void ReadColor(Color lRGBColor)
        {
            int red = lRGBColor.R;
            int green = lRGBColor.G;
            int blue = lRGBColor.B;
            int cMax = Math.Max(Math.Max(red, green), blue);
            int cMin = Math.Min(Math.Min(red, green), blue);

            // The midpoint of the largest and smallest channel, rounded. For (255,0,0) this is
            // (65025+255)/510 = 128.
            Lightness = ((cMax + cMin) * HLSMAX + RGBMAX) / (2 * RGBMAX);
            // Equal channels mean grey: no saturation, and hue takes the marker value.
            if (cMax == cMin)
            {
                Saturation = 0;
                Hue = UNDEFINED;
            }
            else
            {
                /* chromatic case */
                /* saturation */
                if (Lightness <= (HLSMAX / 2))
                { Saturation = (((cMax - cMin) * HLSMAX) + ((cMax + cMin) / 2)) / (cMax + cMin); }
                else
                { Saturation = (((cMax - cMin) * HLSMAX) + ((2 * RGBMAX - cMax - cMin) / 2))
                    / (2 * RGBMAX - cMax - cMin); }
                /* hue */
                int Rdelta = (((cMax - red) * (HLSMAX / 6)) + ((cMax - cMin) / 2)) / (cMax - cMin);
                int Gdelta = (((cMax - green) * (HLSMAX / 6)) + ((cMax - cMin) / 2)) / (cMax - cMin);
                int Bdelta = (((cMax - blue) * (HLSMAX / 6)) + ((cMax - cMin) / 2)) / (cMax - cMin);

                // The maximum channel picks the sector base: red 0, green 85, blue 170. Red wins
                // ties because it is tested first. For (255,0,0): Hue = 42 - 42 = 0.
                if (red == cMax)
                { Hue = Bdelta - Gdelta; }
                else if (green == cMax)
                { Hue = (HLSMAX / 3) + Rdelta - Bdelta; }
                else
                { Hue = ((2 * HLSMAX) / 3) + Gdelta - Rdelta; }

                // Wraps the result back into 0–255.
                if (Hue < 0)
                {
                    Hue += HLSMAX;
                }
                if (Hue > HLSMAX)
                {
                    Hue -= HLSMAX;
                }
            }
        }

        public void Darker(double percent)
        {
            // Zero means the default of 15%, and 255 * 0.15 truncates to 38. Lightness is then
            // floored at 0.
            if (percent == 0)
            {
                percent = 0.15;
            }
            Lightness -= (int)((255 * percent));
            Lightness = Math.Max(0, Lightness);
        }

        /// <summary>
        /// Wraps hue once, then works piecewise. It ramps from n1 toward n2 over the first sixth
        /// (0–41), holds n2 until 127, ramps back down until 170, and gives n1 after that.
        /// </summary>
        public int HueToRGB(int n1, int n2, int hue)
        {
            if (hue < 0)
                hue += HLSMAX;
            if (hue > HLSMAX)
                hue -= HLSMAX;
            /* return r,g, or b value from this tridrant */
            if (hue < (HLSMAX / 6))
                return (n1 + (((n2 - n1) * hue + (HLSMAX / 12)) / (HLSMAX / 6)));
            if (hue < (HLSMAX / 2))
                return (n2);
            if (hue < ((HLSMAX * 2) / 3))
                return (n1 + (((n2 - n1) * (((HLSMAX * 2) / 3) - hue) + (HLSMAX / 12)) / (HLSMAX / 6)));
            return (n1);
        }
        public void Lighter(double percent)
        {
            if (percent == 0)
            {
                // Zero means a default of about 15%. 255 times this is about 38.25, which
                // truncates to 38, the same step Darker uses.
                percent = 0.15000000596046448;
            }
            this.Lightness += (int)((255 * percent));
            // Caps lightness at 255.
            this.Lightness = Math.Min(255, this.Lightness);
        }

        public HLSColor ToLighter(double percent)
        {
            // Building the copy from ToColor() passes the values through rounding, and a grey
            // whose hue is no longer 170 becomes transparent black. This instance is not changed.
            var hls = new HLSColor(ToColor());
            hls.Lighter(percent);
            return hls;
        }

        public Color ToColor()
        {
            // ColorFromHLS takes its arguments in the order hue, lightness, saturation.
            return ColorFromHLS(Hue, Lightness, Saturation);
        }
    }
}
