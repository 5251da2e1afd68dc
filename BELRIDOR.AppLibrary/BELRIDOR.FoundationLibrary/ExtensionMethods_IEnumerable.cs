using System.Collections.Generic;
using System.Linq;

namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods_IEnumerable
    {
        /// <summary>
        /// Whether the sequence has at least two items (reads no further than the second).
        /// </summary>
        public static bool ContainsMoreThanOne<T>(this IEnumerable<T> self)
        {
            // Cheaper than Count() > 1, which would walk the whole lazy sequence.
            return self.Skip(1).Any();
        }
    }
}
