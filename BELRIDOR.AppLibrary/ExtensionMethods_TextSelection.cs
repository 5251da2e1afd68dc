/*
 * Adds a Select overload that selects a whole TextElement, boundaries included.
 */
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_TextSelection
    {
        public static void Select(this TextSelection self, TextElement el)
        {
            self.Select(el.ElementStart, el.ElementEnd);
        }
    }
}
