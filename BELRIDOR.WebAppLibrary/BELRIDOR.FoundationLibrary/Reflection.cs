/*
 * Reflection helpers that read or call non-public instance members by name, looking them up on the
 * object's runtime type. Private members that are declared only in a base class are not found by
 * these lookups.
 */
using System.Reflection;

namespace BELRIDOR.FoundationLibrary
{
    //.................................................................
    #region Reflection ExtensionMethods
    public static class ExtensionMethods_Object
    {
        public static object CallNonPublicMethod(this object self, string method, params object[] args)
        {
            BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Throws AmbiguousMatchException if the name is overloaded. If no method matches, x is
            // null and the Invoke call fails.
            MethodInfo x = self.GetType().GetMethod(method, flags);
            return x.Invoke(self, args);
        }

        public static object GetNonPublicField(this object self, string field)
        {
            BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            FieldInfo x = self.GetType().GetField(field, flags);
            // If no such field exists, x is null and GetValue throws NullReferenceException.
            var val = x.GetValue(self);
            return val;
        }

        public static object GetNonPublicProperty(this object self, string field)
        {
            BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            PropertyInfo x = self.GetType().GetProperty(field, flags);
            // The null index arguments mean only a non-indexed property can be read.
            var val = x.GetValue(self, null);
            return val;
        }

        public static void SetNonPublicProperty(this object self, string field, object val)
        {
            BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            PropertyInfo x = self.GetType().GetProperty(field, flags);
            // As with the getter, an unknown property name leaves x null, so SetValue throws
            // NullReferenceException.
            x.SetValue(self, val, null);
        }
    }
    #endregion //ExtensionMethods
    //.................................................................
}
