/*
 * Provides reflection helpers on Type. They walk subclasses within one assembly and base types
 * upward, test identity or inheritance, read public static field values, and reach non-public
 * instance members by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BELRIDOR.FoundationLibrary
{
	public static class ExtensionMethods_Type
	{
		/// <summary>
		/// Only the base type's own assembly is scanned, and the base type itself is never yielded.
		/// </summary>
		public static IEnumerable<Type> EnumerateSameAssemblySubclasses(this Type baseClassType)
		{
			foreach (var t in baseClassType.Assembly.GetTypes())
				if (t.IsSubclassOf(baseClassType))
					yield return t;
		}

		/// <summary>
		/// True for the same type or a derived class; implemented interfaces do not count, since
		/// IsSubclassOf ignores them.
		/// </summary>
		public static bool Is(this Type child, Type parent)
		{
			return Object.ReferenceEquals(child, parent) || child.IsSubclassOf(parent);
		}

		public static bool HasStaticFieldValue(this Type self, object d)
		{
			var flags = BindingFlags.Public | BindingFlags.Static;
			foreach (var f in self.GetFields(flags))
			{
				var v = f.GetValue(self);
				// The comparison is by reference, and GetValue boxes value-type fields, so an
				// equal but separately boxed value never matches.
				if (Object.ReferenceEquals(d, v))
					return true;
			}
			return false;
		}

		public static IEnumerable<T> EnumerateStaticFieldValues<T>(this Type self)
		{
			var flags = BindingFlags.Public | BindingFlags.Static;
			foreach (var f in self.GetFields(flags))
			{
				var v = f.GetValue(self);
				if (v is T)
					yield return (T)v;
			}
		}

		/// <summary>
		/// Starts at the direct base and excludes the type itself; for a class deriving straight
		/// from object it yields only object.
		/// </summary>
		public static IEnumerable<Type> EnumerateAncestors(this Type self)
		{
			var t = self.BaseType;
			while (t != null)
			{
				yield return t;
				t = t.BaseType;
			}
		}

		public static object GetNonPublicField(this Type self, object obj, string field)
		{
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			var _field = self.GetField(field, flags);
			var v = _field.GetValue(obj);
			return v;
		}

		public static object CallNonPublicMethod(this Type self, object obj, string method, params object[] args)
		{
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			var _method = self.GetMethod(method, flags);
			return _method.Invoke(obj, args);
		}
	}
}
