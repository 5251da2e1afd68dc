using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
    /// Specialty class to extend an editor and work with it in a simpler way. Pass a resource editor, and this object allows you
    /// to reference resources simply through the names of their records.
    /// </summary>
	public class ResourceEditorPropertyBag : PropertyBag
	{
		private ResourceEditor Editor { get; set; }

		/// <summary>
        /// Extends the ResourceEditor <paramref name="ed">ed</paramref> with the filename and name selectors.
		/// </summary>
		public ResourceEditorPropertyBag (ResourceEditor ed) : base ((IEnumerable) ed.SelectedItems.Cast<object> ().ToArray ())
		{
			// The bag was built from an array copied from the selected items at construction, so
			// later selection changes do not alter its item list. ed must not be null, because
			// SelectedItems is read before this line.
			Editor = ed;
		}

        /// <summary>
        /// For the new bag, it sets the value
        /// </summary>
		protected override void OnBagWasSet ()
		{
			base.OnBagWasSet ();
		}
	}
}
