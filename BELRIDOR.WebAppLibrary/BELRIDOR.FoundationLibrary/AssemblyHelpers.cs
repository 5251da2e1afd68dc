/*
 * Creates an object from its full dotted type name. The assembly is loaded from an app: URL built
 * from the name's first two segments, and then a parameterless or one-argument constructor is
 * invoked.
 */
using System;
using System.Reflection;

namespace BELRIDOR.FoundationLibrary
{
	public abstract class AssemblyHelpers
	{
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1305:SpecifyIFormatProvider")]
		public static T CreateObject<T> (string longname)
		{
			string[] segments = longname.Split('.');
			// For "A.B.C" this gives "app:A.B.dll", and the type is then looked up by the whole
			// name. A name with fewer than three segments throws IndexOutOfRangeException on the
			// indexing.
			string assemblyName = "app:" + segments[0] + "." + segments[1] + ".dll";
			string type = segments[2];

			IUrl url = new Url(assemblyName);

			Assembly assembly = Assembly.LoadFrom(url.ToFileSystemPath());

			Type t = assembly.GetType(longname);
			object instance = t.GetConstructor(new Type[] {}).Invoke (new object[] { });
			return (T)instance;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1305:SpecifyIFormatProvider")]
		public static T CreateObject<T> (string longname, object arg)
		{
			string[] segments = longname.Split('.');
			string assemblyName = "app:" + segments[0] + "." + segments[1] + ".dll";
			string type = segments[2];

			IUrl url = new Url(assemblyName);

			Assembly assembly = Assembly.LoadFrom(url.ToFileSystemPath());

			Type t = assembly.GetType(longname);

			// The constructor is chosen from arg's runtime type, so a null arg throws at GetType.
			ConstructorInfo cons = t.GetConstructor (new Type[] { arg.GetType() });
			object instance = cons.Invoke(new object[] { arg });

			return (T)instance;
		}
	}
}
