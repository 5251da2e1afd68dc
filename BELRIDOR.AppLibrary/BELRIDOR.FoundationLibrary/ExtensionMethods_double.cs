/*
 * Extension shorthands over double's static checks; IsProper is true only for finite numbers, so
 * both 1.0/0.0 and 0.0/0.0 give false.
 */
namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods_double
    {
        public static bool IsNaN(this double self)
        {
            return double.IsNaN(self);
        }

        public static bool IsInfinity(this double self)
        {
            return double.IsInfinity(self);
        }

        public static bool IsProper(this double self)
        {
            return !double.IsInfinity(self) && !double.IsNaN(self);
        }
    }
}
