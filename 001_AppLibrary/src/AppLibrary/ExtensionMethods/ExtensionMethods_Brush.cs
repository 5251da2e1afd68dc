using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_Brush
    {
        /// <summary>
        /// Sets the brush's property of that name (Color, Opacity, ...); false when it has none to set
        /// </summary>
        public static bool ApplyPropertyValue(this Brush self, string name, object val)
        {
            var pi = self.GetType().GetProperty(name);
            if (pi == null || !pi.CanWrite || self.IsFrozen)
                return false;
            pi.SetValue(self, Value.SafeGetValue(pi.PropertyType, val), null);
            return true;
        }
    }
}
