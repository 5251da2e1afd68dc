/*
 * Resolves types by name through reflection, then creates an instance or calls a public static
 * method on them. CallStatic and both CreateObject overloads build an assembly path from the first
 * two dot-separated segments of the name, or use the executable when the name starts with "App".
 * They load that file and look the type up by its full name. TryCreateObject uses TryGetGlobalType
 * instead, which searches the assemblies referenced by the application assembly and gives null
 * rather than failing when nothing matches.
 */
using System;
using System.Reflection;
using System.Linq;

namespace BELRIDOR.FoundationLibrary
{
    public abstract class AssemblyHelpers
    {
        //-----------------------------------------------
        // CreateObject
        //-----------------------------------------------

        public static T CallStatic<T>(string longname, string method, params object[] args)
        {
            var split = longname.Split('.');

            // For "Foo.Bar.Baz" this gives "app:Foo.Bar.dll"; split[2] is read below, so a name
            // with fewer than three segments throws IndexOutOfRangeException.
            var uri = "app:" + split[0] + "." + split[1] + ".dll";

            var name = split[2];
            // Names starting with "App" are looked up in the running executable, replacing the
            // "app:" path built above.
            if (longname.StartsWith("App"))
            {
                uri = Url.ExecutablePath.ToFileSystemPath();
            }
            IUrl p2 = new Url(uri);
            Assembly asm = Assembly.LoadFrom(p2.ToFileSystemPath());
            // Assembly.GetType needs the full namespace-qualified name and returns null when the
            // type is absent.
            var type = asm.GetType(longname);
            // Only public static methods are found; args must match the chosen method's
            // parameters.
            var func = type.GetMethod(method, BindingFlags.Static | BindingFlags.Public);
            // The target argument is ignored for static methods; the result must be convertible to
            // T or the cast throws.
            return (T)func.Invoke(type, args);
        }

        public static T CreateObject<T>(string longname)
        {
            var split = longname.Split('.');

            var uri = "app:" + split[0] + "." + split[1] + ".dll";
            var name = split[2];
            if (longname.StartsWith("App"))
            {
                uri = Url.ExecutablePath.ToFileSystemPath();
            }
            IUrl p2 = new Url(uri);
            Assembly asm = Assembly.LoadFrom(p2.ToFileSystemPath());
            var type = asm.GetType(longname);
            // Requires a public parameterless constructor.
            var ctor = type.GetConstructor(new Type[0]);
            return (T)ctor.Invoke(new object[0]);
        }

        public static T TryCreateObject<T>(string name) where T : class
        {
            /* use when we may not have the assembly loaded */
            var type = TryGetGlobalType(name);
            // An unresolved name yields null instead of an exception, which is why T is
            // constrained to class.
            if (type == null)
            {
                return null;
            }
            var ctor = type.GetConstructor(new Type[0]);
            // The cast goes through object because T is only known to be a class.
            return (T)(object)ctor.Invoke(new object[0]);
        }

        public static Type TryGetGlobalType(string typeName)
        {
            Type result = null;
            // The registered application assembly takes precedence; the entry assembly is used
            // only when none is set.
            Assembly asm = GlobalVariables.ApplicationAssembly;
            if (asm == null)
            {
                asm = Assembly.GetEntryAssembly();
            }

            // Only direct references are searched, not the application assembly itself.
            AssemblyName[] anames = asm.GetReferencedAssemblies();
            // The query is deferred, so each of the loops below enumerates it again and calls
            // Assembly.Load for each reference.
            var files = from p in anames select Assembly.Load(p);

            // Dotted names try GetType first, which can also match non-public types; later passes
            // match exported types by full name, then by simple name, and the first hit in
            // reference order wins.
            if (typeName.Contains("."))
            {
                foreach (Assembly one in files)
                {
                    var type = one.GetType(typeName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }

            // by full name
            foreach (Assembly one in files)
            {
                foreach (Type type in one.GetExportedTypes())
                {
                    if (type.FullName == typeName)
                    {
                        return type;
                    }
                }
            }

            // not by full name
            foreach (Assembly one in files)
            {
                foreach (Type type in one.GetExportedTypes())
                {
                    if (type.Name == typeName)
                    {
                        return type;
                    }
                }
            }

            return result;
        }

        public static T CreateObject<T>(string longname, object arg)
        {
            var split = longname.Split('.');

            var uri = "app:" + split[0] + "." + split[1] + ".dll";
            var name = split[2];
            if (longname.StartsWith("App"))
            {
                uri = Url.ExecutablePath.ToFileSystemPath();
            }
            IUrl p2 = new Url(uri);
            Assembly asm = Assembly.LoadFrom(p2.ToFileSystemPath());
            var type = asm.GetType(longname);
            // The constructor is chosen by the exact runtime type of arg, so a null arg throws
            // here.
            var ctor = type.GetConstructor(new Type[] { arg.GetType() });
            return (T)ctor.Invoke(new object[] { arg });
        }
    }
}
