/*
 * Walks a WPF tree depth-first and yields each TreeViewItem before its descendants, producing
 * results lazily as the caller iterates. The TreeView overloads start from the root items and
 * recurse through the TreeViewItem overload, and the generic one keeps only items of type T.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
  public static class ExtensionMethods_TreeView
  {
    /// <summary>
    /// Get all items in the Tree.
    /// </summary>
    public static IEnumerable<TreeViewItem> GetAllItems(this TreeViewItem self)
    {
      yield return self;

      // Each entry in Items must be a TreeViewItem, because foreach casts every one.
      foreach (TreeViewItem item in self.Items)
      {
        foreach (TreeViewItem child in GetAllItems(item))
          yield return child;
      }
    }
    public static IEnumerable<TreeViewItem> GetAllItems(this TreeView self)
    {
      foreach (TreeViewItem item in self.Items)
      {
        foreach (TreeViewItem child in GetAllItems(item))
          yield return child;
      }
    }

    /// <summary>
    /// Get All Items of Certain Type in the Tree.
    /// </summary>
    public static IEnumerable<T> GetAllItems<T>(this TreeView self) where T : TreeViewItem
    {
      foreach (TreeViewItem item in self.Items)
      {
        foreach (TreeViewItem child in GetAllItems(item))
        {
          if (child is T)
            yield return child as T;
        }
      }
    }


  } // TreeView Class

}
