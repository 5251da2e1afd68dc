/*
 * Shows pages as a tickable grid of visit count, path and title, with the path column headed by
 * the caller's label, and reads or restores the ticked pages by Path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class UIPageExtendedDataGridView : ExtendedDataGridView<UIPage>
    {
        public UIPageExtendedDataGridView(string label)
        {
            Table.AddIsSelectedColumn();
            Table.AddNumberColumn("Visits", "#", 40);
            var pcol = Table.AddColumn("Path", label, 250);
            pcol.HeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
            pcol.HeaderContainerStyle.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            var tcol = Table.AddColumn("Title", "Title", 100);
            tcol.HeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
            tcol.HeaderContainerStyle.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
        }

        public IEnumerable<String> GetSelected()
        {
            // Lazily yields the Path of each ticked item, evaluated when enumerated rather than
            // when called.
            foreach (var p in Items)
                if (p.IsSelected)
                    yield return p.Path;
        }

        public void SetSelected(IEnumerable<String> selected)
        {
            // All ticks are cleared first, so a null selection leaves none ticked.
            Items.ToList().ForEach(p => p.IsSelected = false);
            if (selected == null)
                return;
            foreach (var path in selected)
            {
                // Each requested path ticks at most one item, the first whose Path is equal to it;
                // paths with no matching item are skipped.
                var page = Items.Where(p => p.Path == path).FirstOrDefault();
                if (page != null)
                    page.IsSelected = true;
            }
        }
    }
}
