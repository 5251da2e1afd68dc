/*
 * Wraps the static Double checks as extension methods. IsProper is true only for finite numbers:
 * 1.0 passes, while NaN and infinities fail.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods_double
    {
        public static bool IsNaN(this double self)
        {
            return Double.IsNaN(self);
        }

        public static bool IsInfinity(this double self)
        {
            return Double.IsInfinity(self);
        }

        public static bool IsProper(this double self)
        {
            return !Double.IsInfinity(self) && !Double.IsNaN(self);
        }
    }
}
