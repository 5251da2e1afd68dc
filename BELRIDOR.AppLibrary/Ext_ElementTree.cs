using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Walks of the element trees: parents (visual, or logical where there is no visual parent),
    /// logical parents and decendents, and the editor an element belongs to.
    /// </summary>
    public static class ExtensionMethods_ElementTree
    {
        #region Parents

        /// <summary>
        /// The parent of an element: its visual parent, or its logical parent where it has no visual one
        /// (content elements, the root of a popup, an element not shown yet)
        /// </summary>
        static DependencyObject GetParentObject(DependencyObject self)
        {
            // VisualTreeHelper.GetParent throws for anything that is not a Visual or Visual3D, so
            // content elements skip it.
            DependencyObject parent = null;
            if (self is Visual || self is Visual3D)
                parent = VisualTreeHelper.GetParent(self);
            // An element with no visual parent (content element, popup root, element not yet
            // shown) falls back to its logical parent.
            if (parent == null)
                parent = LogicalTreeHelper.GetParent(self);
            return parent;
        }

        /// <summary>
        /// The node itself, then each of its parents up to the root
        /// </summary>
        public static IEnumerable<DependencyObject> EnumerateParentsAndSelf(this DependencyObject self)
        {
            // Stops at the first node that has neither parent; a null self yields nothing.
            for (DependencyObject p = self; p != null; p = GetParentObject(p))
                yield return p;
        }

        /// <summary>
        /// The node itself and those of its parents that are of the given type (a class or an interface)
        /// </summary>
        public static IEnumerable<T> EnumerateParentsAndSelf<T>(this DependencyObject self)
        {
            // Filters with OfType rather than a class constraint, so T may be an interface.
            return self.EnumerateParentsAndSelf().OfType<T>();
        }

        /// <summary>
        /// The node itself if it is of the given type, else its nearest parent that is
        /// </summary>
        public static T FindParentOrSelf<T>(this DependencyObject self) where T : class
        {
            // Null when no node on the walk is a T.
            return self.EnumerateParentsAndSelf<T>().FirstOrDefault();
        }

        /// <summary>
        /// Each logical parent of the node (not the node itself) up to the logical root
        /// </summary>
        public static IEnumerable<DependencyObject> EnumerateLogicalParents(this DependencyObject self)
        {
            // Starts at the logical parent, so self is never returned and visual-only parents are
            // never visited.
            for (DependencyObject p = LogicalTreeHelper.GetParent(self); p != null; p = LogicalTreeHelper.GetParent(p))
                yield return p;
        }

        /// <summary>
        /// The nearest logical parent of the given type, or null
        /// </summary>
        public static T FindLogicalAncestor<T>(this DependencyObject self) where T : class
        {
            return self.EnumerateLogicalParents().OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Takes the node out of the collection or the property of its logical parent that holds it
        /// </summary>
        public static void RemoveFromLogicalParent(this DependencyObject self)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(self);
            // A node with no logical parent is left alone.
            if (parent == null)
                return;

            // Blocks, inlines and list items leave through their sibling collection, whatever
            // their parent is; table parts need the parent's typed collection.
            if (self is Block && (self as Block).SiblingBlocks != null)
                (self as Block).SiblingBlocks.Remove(self as Block);
            else if (self is Inline && (self as Inline).SiblingInlines != null)
                (self as Inline).SiblingInlines.Remove(self as Inline);
            else if (self is ListItem && (self as ListItem).SiblingListItems != null)
                (self as ListItem).SiblingListItems.Remove(self as ListItem);
            else if (self is TableRowGroup && parent is Table)
                (parent as Table).RowGroups.Remove(self as TableRowGroup);
            else if (self is TableColumn && parent is Table)
                (parent as Table).Columns.Remove(self as TableColumn);
            else if (self is TableRow && parent is TableRowGroup)
                (parent as TableRowGroup).Rows.Remove(self as TableRow);
            else if (self is TableCell && parent is TableRow)
                (parent as TableRow).Cells.Remove(self as TableCell);
            else if (parent is Panel)
                (parent as Panel).Children.Remove(self as UIElement);
            else if (parent is ItemsControl)
                (parent as ItemsControl).Items.Remove(self);
            else if (parent is ContentControl && (parent as ContentControl).Content == self)
                (parent as ContentControl).Content = null;
            else if (parent is Decorator && (parent as Decorator).Child == self)
                (parent as Decorator).Child = null;
            else if (parent is InlineUIContainer && (parent as InlineUIContainer).Child == self)
                (parent as InlineUIContainer).Child = null;
            else if (parent is BlockUIContainer && (parent as BlockUIContainer).Child == self)
                (parent as BlockUIContainer).Child = null;
            else if (parent is Popup && (parent as Popup).Child == self)
                (parent as Popup).Child = null;
        }

        #endregion

        #region Decendents

        /// <summary>
        /// The node itself if it is of the given type, else its first logical decendent that is (depth first), or null
        /// </summary>
        public static T LookupLogicalDecendentOrSelf<T>(this DependencyObject self) where T : class
        {
            // A null node gives null, so chained lookups need no check at each step.
            if (self == null)
                return null;
            if (self is T)
                return self as T;
            // Logical children can include strings and other plain objects; only dependency
            // objects are searched, depth first in child order.
            foreach (DependencyObject child in LogicalTreeHelper.GetChildren(self).OfType<DependencyObject>())
            {
                T found = child.LookupLogicalDecendentOrSelf<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The first visual decendent with the given name (templates included), or null
        /// </summary>
        public static FrameworkElement LookupVisualDecendentByName(this FrameworkElement self, string name)
        {
            // Names are compared case-sensitively; the first match in walk order wins.
            return self.EnumerateVisualDecendents<FrameworkElement>().FirstOrDefault(p => p.Name == name);
        }

        #endregion

        #region Editors and focus

        /// <summary>
        /// The editor the element is part of: the element itself or its nearest parent editor, or the
        /// editor that owns the pane it is in
        /// </summary>
        public static Editor FindEditor(this FrameworkElement self)
        {
            // At each level an Editor is tested before a Pane, so the nearest wins; a Pane without
            // a RootEditor does not end the walk.
            foreach (DependencyObject p in self.EnumerateParentsAndSelf())
            {
                if (p is Editor)
                    return p as Editor;
                Pane pane = p as Pane;
                if (pane != null && pane.RootEditor != null)
                    return pane.RootEditor;
            }
            return null;
        }

        /// <summary>
        /// The MDI editor the element is part of: the element itself or its nearest parent MDI editor,
        /// or the MDI editor of the pane it is in
        /// </summary>
        public static MdiEditor FindMdiEditor(this FrameworkElement self)
        {
            foreach (DependencyObject p in self.EnumerateParentsAndSelf())
            {
                if (p is MdiEditor)
                    return p as MdiEditor;
                Pane pane = p as Pane;
                if (pane != null && pane.MdiEditor != null)
                    return pane.MdiEditor;
            }
            return null;
        }

        /// <summary>
        /// True if the focused element of the element's focus scope is the element or within it
        /// </summary>
        public static bool ContainsFocus(this UIElement self)
        {
            // Checks logical focus in the scope, not keyboard focus, so it can be true while
            // another window has the keyboard.
            DependencyObject scope = FocusManager.GetFocusScope(self);
            if (scope == null)
                return false;
            DependencyObject focused = FocusManager.GetFocusedElement(scope) as DependencyObject;
            if (focused == null)
                return false;
            // Walks up from the focused element, so focus on self or anything inside it counts.
            return focused.EnumerateParentsAndSelf().Contains(self);
        }

        #endregion

        /// <summary>
        /// The first visual descendant of the given type (the type known only at run time), or null
        /// </summary>
        public static DependencyObject LookupVisualDecendent(this DependencyObject root, System.Type type)
        {
            // root must be a Visual or Visual3D, or VisualTreeHelper throws. Each child is tested,
            // then its subtree is searched before the next child; subclasses of type match.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (type.IsInstanceOfType(child))
                    return child;
                var found = child.LookupVisualDecendent(type);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Puts other where self stands: the child of its UI container, border, content control or panel
        /// </summary>
        public static void ReplaceWith(this UIElement self, UIElement other)
        {
            // The logical parent comes first; the visual parent covers elements made by a
            // template, which have no logical one.
            var parent = LogicalTreeHelper.GetParent(self) ?? VisualTreeHelper.GetParent(self);
            // other must not already have a parent, or WPF refuses to attach it.
            if (parent is InlineUIContainer)
                (parent as InlineUIContainer).Child = other;
            else if (parent is BlockUIContainer)
                (parent as BlockUIContainer).Child = other;
            else if (parent is Decorator)
                (parent as Decorator).Child = other;
            else if (parent is ContentControl)
                (parent as ContentControl).Content = other;
            else if (parent is Panel)
            {
                var children = (parent as Panel).Children;
                int index = children.IndexOf(self);
                // Removing before inserting puts other at self's old index; for example, the third
                // of four children stays third.
                children.RemoveAt(index);
                children.Insert(index, other);
            }
            else
                throw new System.NotSupportedException("Cannot replace an element within " + (parent == null ? "nothing" : parent.GetType().Name));
        }
    }
}
