/*
 * Reports whether a FontFamily is a symbol font, using the first of its typefaces that yields a
 * glyph typeface; if none does, the answer is false.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls; 
using System.Windows.Media.Animation;
using BELRIDOR.FoundationLibrary; 
namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_FontFamily 
    {
        public static bool IsSymbolFont(this FontFamily self)
        {
            foreach (var ti in self.GetTypefaces())
            {
                GlyphTypeface g; 
                if (ti.TryGetGlyphTypeface(out g))
                    return g.Symbol;
            }
            return false;
        }
    }
}
