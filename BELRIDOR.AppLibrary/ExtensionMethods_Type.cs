/*
 * Finds WPF dependency properties on a type through reflection, relying on each being held in a
 * public static field named after the property plus "Property".
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_Type
    {
        /// <summary>
        /// For "Width" this reads the field WidthProperty. FlattenHierarchy lets inherited static
        /// fields match, and a missing field returns null.
        /// </summary>
        public static DependencyProperty TryGetDependencyProperty(this Type self, string prop)
        {
            string sname = prop + "Property";
            FieldInfo fi = self.GetField(sname, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (fi == null)
                return null;
            DependencyProperty dp = (DependencyProperty)fi.GetValue(null);
            return dp;
        }

        public static IEnumerable<DependencyProperty> EnumerateLocalDependencyProperties(this Type self) 
        {
            foreach (DependencyProperty dp in self.EnumerateStaticFieldValues<DependencyProperty>())
                yield return dp;
        }

        /// <summary>
        /// Yields the type's own properties first and then each ancestor's, in the order
        /// EnumerateAncestors gives; duplicates are not filtered out.
        /// </summary>
        public static IEnumerable<DependencyProperty> EnumerateAllDependencyProperties(this Type self)
        {
            foreach (DependencyProperty dp in self.EnumerateStaticFieldValues<DependencyProperty>())
                yield return dp;

            foreach (Type t in self.EnumerateAncestors())
                foreach (DependencyProperty dp in t.EnumerateStaticFieldValues<DependencyProperty>())
                    yield return dp;
        }
    }
}
