/*
 * Shows traffic sources as a tickable grid with percent, name and visit columns, and reads or
 * restores the ticked sources by Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class UIMediumExtendedDataGridView : ExtendedDataGridView<UIMedium>
    {
        public UIMediumExtendedDataGridView()
        {
            Table.AddIsSelectedColumn();
            Table.AddNumberColumn("Percent", "%").Width = 40;
            var scol = Table.AddColumn("UIName", "Source", 150);
            scol.HeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
            scol.HeaderContainerStyle.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            Table.AddNumberColumn("Visits", "Visits").Width = 40;
        }

        public IEnumerable<String> GetSelected()
        {
            // Lazily yields the Name of each ticked item, read at enumeration time rather than at
            // the call.
            foreach (var p in Items)
                if (p.IsSelected)
                    yield return p.Name;
        }

        public void SetSelected(IEnumerable<String> selected)
        {
            // Every item is unticked first, so a null or empty argument leaves nothing ticked.
            Items.ToList().ForEach(p => p.IsSelected = false);
            if (selected == null)
                return;
            foreach (var path in selected)
            {
                // Only the first item with a matching Name is ticked, and names with no match are
                // skipped; items A, B, A with selection {A} tick only the first A.
                var page = Items.Where(p => p.Name == path).FirstOrDefault();
                if (page != null)
                    page.IsSelected = true;
            }
        }
    }
}
