/*
 * Fills a UIValueCollection with display labels for the three WPF SelectionMode values and passes
 * both flags straight to the base constructor.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Resources;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class SelectionModeUIValueCollection : UIValueCollection
	{
		public SelectionModeUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			Add(SelectionMode.Single, "Single Item");
			// In WPF, Multiple toggles items on plain clicks, while Extended needs Shift or Ctrl
			// to select more than one item, which these labels describe.
			Add(SelectionMode.Multiple, "Multiple Items (without shift key)");
			Add(SelectionMode.Extended, "Multiple Items (with shift key)");
		}
	}
}
