/*
 * Shows page categories as a grid with a selection checkbox, a visit count and a path. It converts
 * between the checkbox state and a list of paths in both directions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class UIPageCategoryExtendedDataGridView : ExtendedDataGridView<UIPageCategory>
    {
        public UIPageCategoryExtendedDataGridView(string label)
        {
            Table.AddIsSelectedColumn ();
            Table.AddNumberColumn ("Visits", "#", 40);
            var column = Table.AddColumn ("Path", label, width: 350);
            column.HeaderContainerStyle = new Style (typeof (GridViewColumnHeader));
            column.HeaderContainerStyle.SetProperty (Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Lazy: the selection is read when the result is enumerated, not when the method is
        /// called.
        /// </summary>
        public IEnumerable<string> GetSelected()
        {
            foreach (var item in Items)
            {
                if (item.IsSelected)
                {
                    yield return item.Path;
                }
            }
        }

        /// <summary>
        /// All checkboxes are cleared first, so passing null clears the selection. Paths with no
        /// matching item are ignored, and if two items share a path only the first one is selected.
        /// </summary>
        public void SetSelected(IEnumerable<string> selected)
        {
            Items.ToList ().ForEach (p => p.IsSelected = false);
            if (selected == null)
            {
                return;
            }
            foreach (var item in selected)
            {
                var item1 = Items.Where (p => p.Path == item).FirstOrDefault ();
                if (item1 != null)
                {
                    item1.IsSelected = true;
                }
            }
        }
    }
}
