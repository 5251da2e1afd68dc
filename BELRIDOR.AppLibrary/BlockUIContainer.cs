/*
 * Extension helpers for WPF content: an Image's BaseUri is read through GetPropertyValue, its
 * Source becomes a Uri only for file, http or https text, and a BlockCollection can drop its
 * trailing empty-text blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;


namespace BELRIDOR.AppLibrary
{
	public static class ExtensionMethods_Paragraph
	{
		public static Uri GetBaseUri (this System.Windows.Controls.Image self)
		{
			return self.GetPropertyValue ("BaseUri") as Uri;
		}
		public static Uri GetSourceUri (this System.Windows.Controls.Image self)
		{
			if (self.Source == null)
				return null;

			String s = self.Source.ToString ();

			// The prefix test is case-sensitive, so relative paths and any other scheme give null.
			if (s.StartsWith ("file:") || s.StartsWith ("http:") || s.StartsWith ("https:"))
				return new Uri (s) ;

			return null;

		}
	}

    public static class ExtensionMethods_BlockCollection
    {
        public static void TrimRight(this BlockCollection self)
        {
            // Blocks are removed from the end until the last one has text, so an all-empty
            // collection ends up empty.
            while (self.LastOrDefault() != null && self.Last().GetText() == "")
                self.Remove(self.Last());
        }
    }
}
