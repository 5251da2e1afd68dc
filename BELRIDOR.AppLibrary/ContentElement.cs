/*
 * Copies a content element by writing it to XAML text and loading that text back, then adds the
 * source's merged resource dictionaries to the copy.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Linq;
using System.IO;
using System.Xml;

namespace BELRIDOR.AppLibrary
{
	public static class ExtensionMethods_ContentElement
	{
		public static T Clone<T>(this ContentElement self)
		{
			FrameworkContentElement z = self as FrameworkContentElement;
			if (z != null)
			{
				// The serialize pass runs before saving so the XAML text reflects custom
				// properties, and the copy runs the matching unserialize pass after loading.
				z.SerializeCustomProperties(SerializationLoop.Serialize);
			}
			var s = XamlWriter.Save(self);
			var sr = new StringReader(s);
			var xr = XmlReader.Create(sr);
			
			T clone = (T) XamlReader.Load(xr);

			FrameworkContentElement zz = clone as FrameworkContentElement;
			if (zz != null)
			{
				if (z.Resources.MergedDictionaries.Count() > 0)
				{
					foreach (ResourceDictionary r in z.Resources.MergedDictionaries)
					{
						zz.Resources.MergedDictionaries.Add(r);
					}
				}
				zz.SerializeCustomProperties(SerializationLoop.Unserialize);
			}
			return clone;
		}
	}
}
