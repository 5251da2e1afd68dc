/*
 * Reflection helpers that call methods, read fields and read or write properties of an object by
 * name. Each helper searches the object's runtime type for an instance member, trying non-public
 * binding first and public binding second. Because of the Instance flag, static members are not
 * found. Private members that are declared only on a base class are not returned by GetType()
 * lookups either.
 */
using System.Reflection;
using System.Windows.Threading;

namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods_Object
    {
        public static object CallNonPublicMethod(this object self, string method, params object[] args)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            MethodInfo mi = self.GetType().GetMethod(method, flags);
            // If neither lookup finds the name, mi stays null and the Invoke below throws
            // NullReferenceException. A name with several overloads makes GetMethod throw
            // AmbiguousMatchException.
            if (mi == null)
            {
                mi = self.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
            }

            // args must match the parameter count and types, or Invoke throws.
            return mi.Invoke(self, args);
        }

        public static object GetNonPublicField(this object self, string field)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            FieldInfo fi = self.GetType().GetField(field, flags);
            if (fi == null)
            {
                // Same fallback as for methods; a field missing from both lookups leaves fi null
                // and GetValue throws NullReferenceException.
                fi = self.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
            }
            object ret =  fi.GetValue(self);
            return ret;
        }

        public static object TryGetNonPublicProperty(this object self, string field)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            PropertyInfo fi = self.GetType().GetProperty(field, flags);
            if (fi == null)
            {
                fi = self.GetType().GetProperty(field, BindingFlags.Instance | BindingFlags.Public);
            }
            // Only this getter tolerates a missing property and returns null. Note that null is
            // also what a found property holding null returns.
            if (fi == null) return null;
            object ret = fi.GetValue(self, null);
            return ret;
        }

        public static object GetNonPublicProperty(this object self, string field)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            PropertyInfo fi = self.GetType().GetProperty(field, flags);
            if (fi == null)
            {
                fi = self.GetType().GetProperty(field, BindingFlags.Instance | BindingFlags.Public);
            }
            // Unlike TryGetNonPublicProperty, a missing property reaches here as null and throws.
            object ret = fi.GetValue(self, null);
            return ret;
        }

        public static void SetNonPublicProperty(this object self, string field, object val)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            PropertyInfo fi = self.GetType().GetProperty(field, flags);
            if (fi == null)
            {
                fi = self.GetType().GetProperty(field, BindingFlags.Instance | BindingFlags.Public);
            }
            // A missing property, or one without a setter, makes this call throw.
            fi.SetValue(self, val, null);
        }
    }
}
