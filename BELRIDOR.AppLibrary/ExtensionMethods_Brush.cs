using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Helpers for setting and reading brush values by name and colour.
    /// </summary>
    public static class ExtensionMethods_Brush
    {
        /// <summary>
        /// Sets the brush's property of that name (Color, Opacity, ...); false when it has none to set
        /// </summary>
        public static bool ApplyPropertyValue(this Brush self, string name, object val)
        {
            var pi = self.GetType().GetProperty(name);
            // A frozen brush cannot be changed, and setting a property on it would throw, so it is
            // reported as false instead.
            if (pi == null || !pi.CanWrite || self.IsFrozen)
                return false;
            pi.SetValue(self, Value.SafeGetValue(pi.PropertyType, val), null);
            return true;
        }

        /// <summary>
        /// The colour of a solid brush as an HTML colour (#RRGGBB); null for a brush of no one colour
        /// </summary>
        public static string ToHtmlRgbString(this Brush self)
        {
            var solid = self as SolidColorBrush;
            if (solid == null)
                return null;
            // Alpha is dropped, so R=255, G=128, B=0 gives "#FF8000" whatever the opacity.
            return "#{0:X2}{1:X2}{2:X2}".Fmt(solid.Color.R, solid.Color.G, solid.Color.B);
        }
    }
}
