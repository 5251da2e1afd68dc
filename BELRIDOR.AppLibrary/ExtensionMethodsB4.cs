/*
 * Flattens a WPF TreeView into a lazy, depth-first sequence of its TreeViewItems, with each parent
 * before its children. It can return all of the items or only those of a given subclass. The
 * TreeView overloads pass each top-level item to the TreeViewItem overload, which yields the item
 * itself and then recurses into its Items.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Collections;
    using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Automation;
	using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using Ionic.Zip;

    public static class ExtensionMethods_TreeView {
        /// <summary>
        /// Each Items collection must hold TreeViewItem containers, because the foreach cast throws
        /// InvalidCastException on anything else, such as plain bound data objects.
        /// </summary>
        public static IEnumerable<TreeViewItem> GetAllItems(this TreeViewItem self)
        {
            // Selbst
            yield return self;

            // Rekursiv die Kinder
            foreach (TreeViewItem item in self.Items)
            {
                foreach (var item2 in item.GetAllItems())
                {
                    yield return item2;
                }
            }
        }

        /// <summary>
        /// Unlike the TreeViewItem overload, the tree itself is not yielded, only the items at
        /// every depth below it.
        /// </summary>
        public static IEnumerable<TreeViewItem> GetAllItems(this TreeView self)
        {
            // Rekursiv die Kinder
            foreach (TreeViewItem item in self.Items)
            {
                foreach (var item2 in item.GetAllItems())
                {
                    yield return item2;
                }
            }
        }

        public static IEnumerable<T> GetAllItems<T>(this TreeView self) where T : TreeViewItem
        {
            // Rekursiv die Kinder
            foreach (TreeViewItem item in self.Items)
            {
                foreach (var item2 in item.GetAllItems())
                {
                    // An item that is not a T is skipped, but its children are still visited,
                    // because the whole tree is flattened before the type test.
                    if (item2 is T)
                    {
                        yield return item2 as T;
                    }
                }
            }
        }
    }
}
