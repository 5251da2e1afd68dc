using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace BELRIDOR.FoundationLibrary {
	/// <summary>
	/// Contains utility methods and routines for using reflection to inspect objects at runtime.
	/// </summary>
	public abstract class ReflectionHelpers {
		/// <summary>
		/// Return the attributes of type T within each property of the type.
		/// </summary>
		/// <param name="baseClassType"></param>
		/// <returns></returns>
		public static IEnumerable<T> GetPropertyAttributes<T>(Type baseClassType) where T:Attribute {
			// GetProperties with no binding flags returns only public properties, so attributes on
			// non-public ones are never yielded. Results are produced lazily.
			foreach(PropertyInfo p in baseClassType.GetProperties()) {
				foreach(Attribute a in Attribute.GetCustomAttributes(p)) {
					// The is-test also matches subclasses of T, so derived attribute types are
					// returned too.
					if(a is T) {
						yield return (T)a;
					}
				}
			}
		}
	}
}
