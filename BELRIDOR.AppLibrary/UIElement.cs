/*
 * Extension methods for WPF UIElements: XAML serialization and cloning, looking up a property
 * value up the visual tree, finding a focusable descendant, wiring command handlers, and expanding
 * or collapsing Expanders and TreeViewItems. Clone round-trips the element through XamlWriter and
 * XamlReader, then restores image sources and merged resource dictionaries that the round trip
 * does not carry over. The command helpers attach the shared Command.OnExecute and
 * Command.OnCanExecute handlers, and UnregisterCommands removes both kinds of attachment.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;
using Binding = System.Windows.Data.Binding;
using BELRIDOR.FoundationLibrary;

#endregion

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_UIElement
    {
        #region XAML

        public static string ToXaml(this UIElement self)
        {
            return XamlWriter.Save(self);
        }

        //Work around MS cloning bug
        public static T Clone<T>(this UIElement self)
        {
            //save images because xaml will reuse same instance for multiple references
            //and I don't want DBNull image sources

            Image[] saveImages = self.EnumerateLogicalDecendents<Image>().ToArray();
            // Images are collected before saving; their sources are matched back to the reloaded
            // images by position in logical-descendant order.
            string saveString = XamlWriter.Save(self);
            if (saveImages.Any())
            {
                var doc = XDocument.Parse(saveString);
                var ndx = 0;
                // Removes the serialized Image.Source child from each Image element, so reloading
                // does not build sources from the XAML text.
                foreach (XElement e in doc.Root.XDescendants("Image"))
                {
                    if (ndx < saveImages.Length)
                    {
                        var e2 = e.XElement("Image.Source");
                        if (e2 != null)
                        {
                            e2.Remove();
                        }
                    }
                    ndx++;
                }
                saveString = doc.ToString();
            }

            using (var strReader = new StringReader(saveString))
            {
                using (var xmlReader = XmlReader.Create(strReader))
                {
                    var ret = (T) XamlReader.Load(xmlReader);
                    //use saved images
                    if (ret is FrameworkElement)
                    {
                        var fe = ret as FrameworkElement;
                        if (saveImages.Any())
                        {
                            var ndx = 0;
                            foreach (Image i in fe.EnumerateLogicalDecendents<Image>().ToArray())
                            {
                                if (ndx < saveImages.Length)
                                {
                                    i.Source = saveImages[ndx].Source;
                                }
                                ndx++;
                            }
                        }
                        // Merged dictionaries from the source element are added to the clone's
                        // Resources after loading.
                        if ((self as FrameworkElement).Resources.MergedDictionaries.Count > 0)
                        {
                            foreach (
                                ResourceDictionary rd in (self as FrameworkElement).Resources.MergedDictionaries)
                            {
                                fe.Resources.MergedDictionaries.Add(rd);
                            }
                        }
                    }

                    return ret;
                }
            }
        }

        #endregion

        /// <summary>
        /// Walks from self up through visual ancestors and reads a CLR property with the same name
        /// as the dependency property by reflection. The first non-null value wins; the result is
        /// null if no element has a non-null value.
        /// </summary>
        public static object GetInheritedPropertyValue(this UIElement self, DependencyProperty d)
        {
            for (UIElement parent = self; parent != null; parent = parent.FindVisualAncestor<UIElement>())
            {
                PropertyInfo propInfo = parent.GetType().GetProperty(d.Name);
                if (propInfo != null)
                {
                    object ret = propInfo.GetValue(parent, null);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search through visual children that returns the first focusable element
        /// found deepest in the tree. Labels, disabled elements and read-only text boxes (together
        /// with their subtrees) are skipped. If no child qualifies, root itself is returned when it
        /// is focusable, otherwise null.
        /// </summary>
        public static UIElement LookupFocusable(this UIElement root)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                UIElement el = child as UIElement;
                var tb = el as TextBoxBase;

                if (tb == null || tb.IsReadOnly == false)
                {
                    if (el != null && !(el is Label) && el.IsEnabled)
                    {
                        UIElement result = el.LookupFocusable();
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            if (root.Focusable)
            {
                return root;
            }
            return null;
        }

        public static void RegisterCommand(this UIElement el, ICommand command)
        {
            // A Command that already has an Owner is not bound again here.
            if (command is Command && (command as Command).Owner != null)
            {
                return;
            }

            var cb = new CommandBinding(command, Command.OnExecute, Command.OnCanExecute);
            el.CommandBindings.Add(cb);
        }

        /// <summary>
        /// Adds the shared execute and can-execute handlers at the element level through
        /// CommandManager, instead of through a per-command binding.
        /// </summary>
        public static void RegisterCommands(this UIElement el)
        {
            CommandManager.AddExecutedHandler(el, Command.OnExecute);
            CommandManager.AddCanExecuteHandler(el, Command.OnCanExecute);
        }

        /// <summary>
        /// Detaches the shared handlers from each binding and from the element, then clears all of
        /// the element's command bindings.
        /// </summary>
        public static void UnregisterCommands(this UIElement el)
        {
            foreach (CommandBinding cb in el.CommandBindings)
            {
                if (cb.Command != null)
                {
                    cb.CanExecute -= Command.OnCanExecute;
                    cb.Executed -= Command.OnExecute;
                }
            }
            CommandManager.RemoveExecutedHandler(el, Command.OnExecute);
            CommandManager.RemoveCanExecuteHandler(el, Command.OnCanExecute);
            el.CommandBindings.Clear();
        }

        /// <summary>
        /// Sets IsExpanded on an Expander or TreeViewItem. With Depth.Shallow it stops there;
        /// otherwise it recurses into Panel children, or into an ItemsControl's items, using
        /// generated containers for data items.
        /// </summary>
        public static void ToggleExpand(this UIElement self, bool expand, Depth deep)
        {
            var x_0 = self as Expander;
            if (x_0 != null)
            {
                x_0.IsExpanded = expand;
                if (deep == Depth.Shallow)
                {
                    return;
                }
            }
            var v_0 = self as TreeViewItem;
            if (v_0 != null)
            {
                v_0.IsExpanded = expand;
                if (deep == Depth.Shallow)
                {
                    return;
                }
            }
            var panel = self as Panel;
            if (panel != null)
            {
                foreach (UIElement childElement in panel.Children)
                {
                    ToggleExpand(childElement, expand, deep);
                    if (deep == Depth.Deep)
                    {
                        ToggleExpand(childElement, expand, deep);
                    }
                }
            }
            else
            {
                var items = self as ItemsControl;
                if (items != null)
                {
                    foreach (object entry in items.Items)
                    {
                        var item = entry as UIElement ?? items.ItemContainerGenerator.ContainerFromItem(entry) as UIElement;
                        ToggleExpand(item, expand, deep);
                        if (deep == Depth.Deep)
                        {
                            ToggleExpand(item, expand, deep);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Falls back to ContainsFocus when WPF keyboard focus is not inside the element.
        /// </summary>
        public static bool HasSomeFocusWithin(this UIElement self)
        {
            if (self.IsKeyboardFocusWithin)
            {
                return true;
            }
            return self.ContainsFocus();
        }
    }
}
