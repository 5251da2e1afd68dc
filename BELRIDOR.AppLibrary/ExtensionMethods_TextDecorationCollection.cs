/*
 * Extension methods that test and toggle whether a WPF TextDecorationCollection holds a decoration
 * at a given location. SetLocation first asks HasLocation whether the collection is already in the
 * requested state and returns early if so. Clearing removes matching decorations, and setting adds
 * one taken from the stock TextDecorations collections.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_TextDecorationCollection
    {
        /// <summary>
        /// Linear scan over the decorations, so an empty collection gives false.
        /// </summary>
        public static bool HasLocation(this TextDecorationCollection self, TextDecorationLocation loc)
        {
            foreach (var item in self)
            {
                if (item.Location == loc)
                    return true;
            }
            return false;
        }

        public static void SetLocation(this TextDecorationCollection self, TextDecorationLocation loc, bool flag)
        {
            if (!flag)
            {
                if (!self.HasLocation(loc))
                    return;

                // Iterates a snapshot because removing from the live collection while enumerating
                // it would break the enumerator; every decoration at that location is removed, not
                // just the first.
                foreach (var item in self.ToArray())
                {
                    if (item.Location == loc)
                        self.Remove(item);
                }

            }
            else
            {
                if (self.HasLocation(loc))
                    return;

                switch (loc)
                {
                    // A location not matched by the cases below leaves the collection unchanged.
                    default:
                        // Error
                        break;

                    case TextDecorationLocation.Baseline:
                        // The stock TextDecorations members are themselves collections, so First()
                        // takes a decoration out of them to add here instead of adding the
                        // collection.
                        self.Add(TextDecorations.Baseline.First());
                        break;

                    case TextDecorationLocation.Underline:
                        self.Add(TextDecorations.Underline.First());
                        break;

                    case TextDecorationLocation.Strikethrough:
                        self.Add(TextDecorations.Strikethrough.First());
                        break;

                    case TextDecorationLocation.OverLine:
                        self.Add(TextDecorations.OverLine.First());
                        break;
                }
            }
        }
    }
}
