/*
 * Looks up a dependency property's value on a text element. If the element has no non-null value,
 * it checks each ancestor returned by FindVisualAncestor, using reflection on a CLR property with
 * the same name.
 */
using System.Windows;

using System.Reflection;

using System.Windows.Documents;

using BELRIDOR.FoundationLibrary;



namespace BELRIDOR.AppLibrary
{
		public static class ExtensionMethods_TextElement
		{
		public static object GetInheritedPropertyValue(this TextElement self, DependencyProperty d) {
			for (TextElement p = self; p != null; p = p.FindVisualAncestor<TextElement>()) {
				// A table's pattern comes from GetTablePattern instead of reflection. The walk
				// stops at the first table for that property.
				if (p is Table && d == Custom.TablePatternProperty) {
					return (p as Table).GetTablePattern();
				}
				var pinfo = p.GetType().GetProperty(d.Name);
				if (pinfo != null) {
					var value = pinfo.GetValue(p, null);
					// A null value does not end the walk, so an unset property falls through to
					// the next ancestor.
					if (value != null)
						return value;
				}
			}

			return null;
		}
		}
}
