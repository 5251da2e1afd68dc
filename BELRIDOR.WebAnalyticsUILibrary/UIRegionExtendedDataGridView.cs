/*
 * Shows regions in a grid with selection, percent, name and visits columns. It maps the checkbox
 * state to and from lists of region names. The GetSelected overload that takes a region type
 * narrows the result to selected items of that type.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System.Collections.Generic;
using System.Linq;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class UIRegionExtendedDataGridView : ExtendedDataGridView<UIRegion>
    {
        public UIRegionExtendedDataGridView(string label)
        {
            Table.AddIsSelectedColumn ();
            Table.AddNumberColumn ("Percent", "%").With (p => p.Width = 40);
            var column = Table.AddColumn ("Name", label, width: 150);
            column.HeaderContainerStyle = new System.Windows.Style (typeof (System.Windows.Controls.GridViewColumnHeader));
            column.HeaderContainerStyle.SetProperty (System.Windows.Controls.Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Left);
            Table.AddNumberColumn ("Visits", "Visits").With (p => p.Width = 40);
        }

        /// <summary>
        /// Lazy, like the typed overload: items are read only while the result is being enumerated.
        /// </summary>
        public IEnumerable<string> GetSelected()
        {
            foreach (var item in Items)
            {
                if (item.IsSelected)
                {
                    yield return item.Name;
                }
            }
        }

        public IEnumerable<string> GetSelected(UIRegion.RegionType t)
        {
            foreach (var item in Items)
            {
                if (item.IsSelected && item.Type == t)
                {
                    yield return item.Name;
                }
            }
        }

        /// <summary>
        /// Clears every selection before applying the names, so passing null leaves nothing
        /// selected. Names must match exactly. An unknown name is skipped, and a name shared by two
        /// regions selects only the first matching region.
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
                var item1 = Items.Where (p => p.Name == item).FirstOrDefault ();
                if (item1 != null)
                {
                    item1.IsSelected = true;
                }
            }
        }
    }
}
