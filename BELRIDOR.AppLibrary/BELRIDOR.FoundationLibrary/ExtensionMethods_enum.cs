using System;

namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods_enum
    {
        /// <summary>
        /// Contains
        /// </summary>
        /// <param name="self">Flag to be checked.</param>
        /// <param name="e">Flag to check against.</param>
        /// <returns>True if the flag is in the value.</returns>
        public static bool Contains<T>(this T self, T e) where T : struct, IConvertible
        {
            // Any non-enum T returns false, even though IConvertible structs such as int satisfy
            // the constraint.
            if ( !typeof(T).IsEnum )
            {
                return false;
            }

            // This is true when the two values share any bit, not only when all bits match. For
            // example 6 and 3 share bit 2, so the result is true. A zero-valued flag never
            // matches.
            return ((((IConvertible)self).ToInt32(null) & ((IConvertible)e).ToInt32(null)) != 0);
        }
    }
}
