/*
 * Shows pages or categories as a checkable grid with columns for selection, percent, path (headed
 * by the caller's label) and visits. GetSelected yields the paths of checked rows, optionally only
 * those of one path type. SetSelected unchecks every row, then checks the rows whose path matches
 * a given string.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
  {
  public class UIPageOrCategoryExtendedDataGridView   
  : ExtendedDataGridView<UIPageOrCategory>
    {
    public UIPageOrCategoryExtendedDataGridView(string label)
      {
      Table.AddIsSelectedColumn();
      Table.AddNumberColumn("Percent",          "%",          40);
      var h=Table.AddColumn("PathSource",       label,      350  );  
      h.HeaderContainerStyle      = new Style(typeof(GridViewColumnHeader));
      h.HeaderContainerStyle.SetProperty(    GridViewColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
      Table.AddNumberColumn("Visits",           "Visits",     40  );
      }

    public 
    IEnumerable<string> 
    GetSelected(QueryPath.Type t)
      {
      // This is a lazy iterator: rows are checked only when the result is enumerated, so it
      // reflects the selection at that moment, not at the call.
      foreach (UIPageOrCategory x in Items)
        {
        if (x.IsSelected && x.Path.PathType == t)
          {
          yield return x.Path.Path;
          }
        }
      }

    public 
    IEnumerable<string> 
    GetSelected()
      {
      foreach (UIPageOrCategory x in Items)
        {
        if (x.IsSelected)
          {
          yield return x.Path.Path;
          }
        }
      }

    public void SetSelected(IEnumerable<string> selected)
      {
      // Every row is unchecked first, so passing null or an empty list leaves nothing selected.
      Items.ToList().ForEach(p=>p.IsSelected = false);

      if(  selected   != null
        )
        {
        foreach (string s in selected)
          {
          // Only the first row with a matching path is checked; strings that match no row are
          // ignored. For example, selected {"/a", "/x"} with rows "/a" and "/b" checks only "/a".
          var m = Items.Where(p=>p.Path.Path==s).FirstOrDefault();
          if (m != null)
            {
            m.IsSelected = true;
            }
          }
        }
      }
    }
  }
