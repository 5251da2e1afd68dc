/*
 * Extends TreeViewItem with lazy loading, sibling and ancestor navigation, and search by tag. The
 * first time an item is expanded, it raises the bubbling LoadItem routed event so that a handler
 * higher in the tree can fill in its children on demand. ItemIndex, NextItem and PreviousItem all
 * go through ParentItems. ParentItems uses the parent item's Items or, for a root item, the owning
 * TreeView's Items. AllItems walks the subtree depth-first and backs both tag searches, while four
 * clipboard and drag flags live in dependency properties declared on Custom.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class CustomTreeViewItem : TreeViewItem
    {
        #region Events

        /// <summary>
        /// Handlers added here run for LoadItem raised on this item and for LoadItem bubbling up
        /// from any nested item.
        /// </summary>
        public event RoutedEventHandler LoadItem
        {
            add { AddHandler(LoadItemEvent, value); }
            remove { RemoveHandler(LoadItemEvent, value); }
        }

        /// <summary>
        /// Returns the args after every handler has run, so the caller can inspect Handled or other
        /// state the handlers set.
        /// </summary>
        public RoutedEventArgs RaiseLoadItemEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(LoadItemEvent, this);
            RaiseEvent(args);
            return args;
        }

        /// <summary>
        /// Bubble routing sends an event raised on a nested item through each ancestor item and
        /// then the TreeView, so one handler at the root can serve the whole tree.
        /// </summary>
        public static readonly RoutedEvent LoadItemEvent = EventManager.RegisterRoutedEvent("LoadItemEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomTreeViewItem));

        #endregion

        public bool IsCopied
        {
            get { return (bool)GetValue(Custom.IsCopiedProperty); }
            set { SetValue(Custom.IsCopiedProperty, value); }
        }
        public bool IsCut
        {
            get { return (bool)GetValue(Custom.IsCutProperty); }
            set { SetValue(Custom.IsCutProperty, value); }
        }
        public bool IsDragSource
        {
            get { return (bool)GetValue(Custom.IsDragSourceProperty); }
            set { SetValue(Custom.IsDragSourceProperty, value); }
        }
        public bool IsDragTarget
        {
            get { return (bool)GetValue(Custom.IsDragTargetProperty); }
            set { SetValue(Custom.IsDragTargetProperty, value); }
        }

        /// <summary>
        /// Plain CLR flag rather than a dependency property. Once OnExpanded sets it, later
        /// expansions raise nothing unless code resets it to false.
        /// </summary>
        public bool IsItemLoaded { get; set; }

        /// <summary>
        /// Pre-order, depth-first: yields this item, then each child's whole subtree before the
        /// next child. For root A with children B (holding C) and D, it yields A, B, C, D.
        /// </summary>
        public IEnumerable<CustomTreeViewItem> AllItems
        {
            get
            {
                yield return this;

                foreach (CustomTreeViewItem item in this.CustomItems)
                    foreach (CustomTreeViewItem sub in item.AllItems)
                        yield return sub;
            }
        }
        public IEnumerable<CustomTreeViewItem> CustomItems
        {
            get
            {
                // Every entry in Items must be a CustomTreeViewItem; any other element or data
                // object makes this cast throw InvalidCastException during enumeration.
                foreach (CustomTreeViewItem item in this.Items)
                    yield return item;
            }
        }
        
        public int ItemIndex
        {
            get
            {
                // An item with neither a parent item nor a TreeView ancestor has no sibling list,
                // so it reports -1.
                if (ParentItems == null)
                    return -1;

                return ParentItems.IndexOf(this);
            }
        }
        public CustomTreeViewItem NextItem
        {
            get
            {
                int index = ItemIndex;

                if (index == -1)
                    return null;

                ItemCollection items = ParentItems;
                // With three siblings, index 2 equals Count - 1, so the item is last and has no
                // next sibling.
                if (index == (items.Count - 1))
                    return null;

                return (CustomTreeViewItem)items[index + 1];
            }
        }
        public CustomTreeViewItem ParentItem
        {
            get
            {
                // Uses the logical Parent, so only a direct CustomTreeViewItem parent counts; root
                // items, whose parent is the TreeView, get null.
                if (this.Parent is CustomTreeViewItem)
                    return (CustomTreeViewItem)this.Parent;

                return null;
            }
        }
        public ItemCollection ParentItems
        {
            get
            {
                // Nested items take their siblings from the parent item; root items fall back to
                // the TreeView's top-level Items.
                if (ParentItem != null)
                    return ParentItem.Items;

                if (View != null)
                    return View.Items;

                return null;
            }
        }
        public CustomTreeViewItem PreviousItem
        {
            get
            {
                int index = ItemIndex;

                if (index == -1)
                    return null;

                // The first sibling has no previous item. Index 0 is checked before indexing so
                // that items[-1] is never read.
                if (index == 0)
                    return null;

                ItemCollection items = ParentItems;
                return (CustomTreeViewItem)items[index - 1];
            }
        }
        public TreeView View
        {
            get
            {
                // Searched afresh on each read, and used only by ParentItems for root items.
                return this.FindVisualAncestor<TreeView>();
            }
        }

        public CustomTreeViewItem()
        {
            // Lets items take part in drag-and-drop as targets, which the IsDragTarget flag relies
            // on.
            this.AllowDrop = true;
        }

        protected override void OnExpanded(RoutedEventArgs e)
        {
            if (!IsItemLoaded)
            {
                // The flag is set before the event is raised, so a handler that expands this item
                // again does not raise LoadItem a second time.
                IsItemLoaded = true;
                // Raised before base.OnExpanded, so children added by a synchronous handler are
                // already in Items when the base expansion runs.
                RaiseLoadItemEvent();
            }

            base.OnExpanded(e);
        }

        protected override void OnMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Selecting on right-click lets a context menu act on the clicked item. Marking the
            // event handled stops it bubbling to ancestor items, and base is not called.
            this.IsSelected = true;
            e.Handled = true;
        }
        
        protected override void OnVisualParentChanged(System.Windows.DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
        }


        /// <summary>
        /// Searches for an item that has the specified tag, recursively iterating through it's nested children for the specified item.
        /// If the specified tag does not match any tag within the hierarchy, the function returns null.
        /// </summary>
        /// <param name="tag">The tag that should be matched.</param>
        /// <returns></returns>
        public CustomTreeViewItem FindItemWithTag(object tag)
        {
            foreach (CustomTreeViewItem item in this.AllItems)
            {
                // With object operands, == compares references. A string or boxed value equal in
                // content but held in a different instance does not match.
                if (tag == item.Tag)
                    return item;
            }

            return null;
        }

        public T FindItemWithTag<T>(object tag) where T : CustomTreeViewItem
        {
            foreach (CustomTreeViewItem item in this.AllItems)
            {
                // Same pre-order search. If the first match is not a T, the cast throws
                // InvalidCastException instead of returning null.
                if (tag == item.Tag)
                    return (T)item;
            }

            return null;
        }

        public bool IsWithinItem(CustomTreeViewItem item)
        {
            // Walks upward through ParentItem starting with this item itself, so the result is
            // true when item is this item or any ancestor.
            for (CustomTreeViewItem i = this; i != null; i = i.ParentItem)
                if (i == item)
                    return true;

            return false;
        }
    }
}
