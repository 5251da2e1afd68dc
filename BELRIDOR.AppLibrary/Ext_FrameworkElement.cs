/*
 * Reads and writes the values of WPF controls in one uniform way, saves and restores them through
 * settings or a property bag, manages radio groups, renders elements to bitmaps and resolves
 * styles from resources. GetControlValue and SetControlValue1 are the hub: the typed getters,
 * TrimInput, AssureInitialControlValue and the bag sync all go through them, while the settings
 * loader and saver have their own per-type switches. Persistence follows naming rules.
 * Load/SaveSettingsTree handle elements whose name or Tag starts with "registry" or that carry a
 * PersistentValueName, and the bag walkers handle elements named "sync_...". SetControlValue
 * guards each element with the counter read by Custom.GetInLoad, so a write that reaches the same
 * element again during a set is dropped. Every method touches WPF objects, so each must run on the
 * thread of the element's dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BELRIDOR.FoundationLibrary;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Threading;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// The class holds no fields of its own. Per-element state lives behind
    /// Custom.GetInLoad/SetInLoad, and SetControlValueWithoutTrigger shares the Command.InUpdate
    /// counter.
    /// </summary>
    public static class ExtensionMethods_FrameworkElement
    {
        /// <summary>
        /// Hiding uses Collapsed rather than Hidden, so a hidden element also gives up its layout
        /// space.
        /// </summary>
        public static void SetVisible(this FrameworkElement self, bool visible)
        {
            if (visible)
                self.Visibility = Visibility.Visible;
            else
                self.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Yields logical descendants of type T whose "Question" extended property is set, in the
        /// order EnumerateLogicalDecendents produces them. Controls without a question are skipped.
        /// </summary>
        public static IEnumerable<T> EnumerateQuestionControls<T>(this FrameworkElement el) where T : Control
        {
            foreach (T c in el.EnumerateLogicalDecendents<T>())
            {
                string q = c.GetExtendedProperty("Question");
                if (!q.IsNull())
                    yield return c;
            }
        }

        /// <summary>
        /// Keeps only controls whose question equals qtest by ordinal string comparison. Distinct
        /// compares controls by reference, so a control reached twice is yielded once.
        /// </summary>
        public static IEnumerable<T> EnumerateQuestionControls<T>(this FrameworkElement el, string qtest) where T : Control
        {
            foreach (T c in el.EnumerateQuestionControls<T>().Distinct())
            {
                string q = c.GetExtendedProperty("Question");
                if (q == qtest)
                    yield return c;
            }
        }

        /// <summary>
        /// Walks every logical descendant control and writes each answer to file, keyed by
        /// QuestionIndex, Question and the Name extended property. What is written depends on the
        /// control type. A RadioButton writes only when checked, so an unchecked group writes
        /// nothing for its question.
        /// </summary>
        public static void SaveInput(this FrameworkElement el, UserInputFile file)
        {
            foreach (Control c in el.EnumerateLogicalDecendents<Control>())
            {
                string q = c.GetExtendedProperty("Question");
                int qi = c.GetExtendedPropertyInt("QuestionIndex");
                string name = c.GetExtendedProperty("Name");
                // val starts as the control's own Value extended property. The RadioButton branch
                // writes it unchanged; every other branch replaces it.
                string val = c.GetExtendedProperty("Value");
                if (q.IsNull())
                    continue;

                if (c is RadioButton)
                {
                    RadioButton rb = c as RadioButton;
                    if (rb.IsChecked.IsTrue())
                        file.Set(qi, q, name, val);
                }
                else if (c is CheckBox)
                {
                    CheckBox cb = c as CheckBox;
                    // Checkboxes that share a question form a multi-answer group. The group is
                    // collected again for each checkbox, but only its first member writes, so the
                    // answer is stored once per group and not once per box.
                    List<CheckBox> cbs = el.EnumerateQuestionControls<CheckBox>(q).ToList();
                    if (cbs.Count > 1)
                    {
                        if (cbs.First() == c)
                        {
                            // Example: three boxes with values A, B and C, where B and C are
                            // checked, build the list [B, C]. A box without a Value uses its
                            // content converted by GetStringValue, with "novalue" as the fallback
                            // argument. AddUnique keeps a repeated value once, and the final
                            // file.Set call in the loop carries the complete list.
                            StringList sl = new StringList();
                            foreach (CheckBox cb2 in cbs)
                            {
                                string v2 = cb2.GetExtendedProperty("Value");
                                if (v2.IsNull())
                                    v2 = cb2.Content.GetStringValue("novalue");
                                if (cb2.IsChecked.IsTrue())
                                    sl.AddUnique(v2);
                                file.Set(qi, q, name, sl);
                            }
                        }
                    }
                    else
                    {
                        // A lone checkbox maps its three states to "true", "false" and "" for
                        // indeterminate.
                        if (cb.IsChecked.IsTrue())
                            val = "true";
                        else if (cb.IsChecked.IsFalse())
                            val = "false";
                        else
                            val = "";
                        file.Set(qi, q, name, val);
                    }
                }
                else if (c is TextBox)
                {
                    TextBox tb = c as TextBox;
                    val = tb.Text;
                    file.Set(qi, q, name, val);
                }
                else if (c is Slider)
                {
                    Slider s = c as Slider;
                    val = s.Value.GetStringValue();
                    file.Set(qi, q, name, val);
                }
                else if (c is ComboBox)
                {
                    ComboBox cb = c as ComboBox;
                    // An editable combo box stores whatever text is typed, even text that matches
                    // no item.
                    if (cb.IsEditable)
                    {
                        val = cb.Text;
                        file.Set(qi, q, name, val);
                    }
                    else
                    {
                        // For a fixed-list combo box, the selected ComboBoxItem's Value extended
                        // property wins, then its content as a string. With nothing selected, or
                        // with a selected item that is not a ComboBoxItem, "" is stored.
                        val = "";
                        ComboBoxItem cbi = cb.SelectedItem as ComboBoxItem;
                        if (cbi != null)
                        {
                            val = cbi.GetExtendedProperty("Value");
                            if (val.IsNull())
                                val = cbi.Content.GetStringValue();
                        }
                        file.Set(qi, q, name, val);
                    }
                }
                else if (c is ListBox)
                {
                    ListBox lb = c as ListBox;
                    // Single selection stores one string, as the combo box does. Multiple or
                    // Extended mode stores a StringList with the value of every selected
                    // ListBoxItem, and skips selected items that are not ListBoxItems.
                    if (lb.SelectionMode == SelectionMode.Single)
                    {
                        val = "";
                        ListBoxItem lbi = lb.SelectedItem as ListBoxItem;
                        if (lbi != null)
                        {
                            val = lbi.GetExtendedProperty("Value");
                            if (val.IsNull())
                                val = lbi.Content.GetStringValue();
                        }
                        file.Set(qi, q, name, val);
                    }
                    else
                    {
                        StringList l = new StringList();
                        foreach (object o in lb.SelectedItems)
                        {
                            ListBoxItem lbi = o as ListBoxItem;
                            if (lbi != null)
                            {
                                val = lbi.GetExtendedProperty("Value");
                                if (val.IsNull())
                                    val = lbi.Content.GetStringValue();
                                l.Add(val);
                            }
                        }
                        file.Set(qi, q, name, l);
                    }
                }
                else if (c is ScrollViewer || c is ListBoxItem)
                {
                    // Ignoring these controls generally...
                }
            }
        }

        /// <summary>
        /// Binds prop on c one way from sourcepath on source, so changes on source flow into c and
        /// never back. The returned expression lets the caller update or clear the binding.
        /// </summary>
        public static BindingExpressionBase SetOneWayFromSourceBinding(this FrameworkElement c, DependencyProperty prop, DependencyObject source, string sourcepath)
        {
            Binding bind = new Binding(sourcepath);
            bind.Source = source;
            bind.Mode = BindingMode.OneWay;
            return c.SetBinding(prop, bind);
        }


        /// <summary>
        /// Uses the target property's own name as the source path, so binding WidthProperty reads
        /// source.Width.
        /// </summary>
        public static BindingExpressionBase SetOneWayFromSourceBinding(this FrameworkElement c, DependencyProperty prop, DependencyObject source)
        {
            return c.SetOneWayFromSourceBinding(prop, source, prop.Name);
        }

        /// <summary>
        /// Thickness is a struct, so the margin is copied, changed and assigned back; assigning to
        /// root.Margin.Bottom directly would not compile. The edge is set to x, not increased by
        /// it: a margin of (5,5,5,5) with x = 10 becomes (5,5,5,10).
        /// </summary>
        public static void AddBottomMargin(this FrameworkElement root, double x)
        {
            Thickness thk = root.Margin;
            thk.Bottom = x;
            root.Margin = thk;
        }

        /// <summary>
        /// Same copy, change and assign pattern as AddBottomMargin, applied to the left edge.
        /// </summary>
        public static void AddLeftMargin(this FrameworkElement root, double x)
        {
            Thickness thk = root.Margin;
            thk.Left = x;
            root.Margin = thk;
        }

        /// <summary>
        /// Same pattern, applied to the right edge.
        /// </summary>
        public static void AddRightMargin(this FrameworkElement root, double x)
        {
            Thickness thk = root.Margin;
            thk.Right = x;
            root.Margin = thk;
        }

        /// <summary>
        /// Same pattern, applied to the top edge.
        /// </summary>
        public static void AddTopMargin(this FrameworkElement root, double x)
        {
            Thickness thk = root.Margin;
            thk.Top = x;
            root.Margin = thk;
        }

        /// <summary>
        /// use the PersistentValueName custom property if set, else
        /// use the tag name if name property does not start with registry, else just use the name
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        static string GetRegistryName(this FrameworkElement root)
        {
            string name = root.Name;
            // An explicit PersistentValueName is returned as it stands. Callers split this whole
            // string at its first underscore, just as they split registry names.
            if (Custom.GetPersistentValueName(root) != null)
                return Custom.GetPersistentValueName(root);
            // The Tag is used only when the Name lacks the prefix and the Tag is a string that has
            // it. For example, Name "txtUser" with Tag "registry_User" yields "registry_User".
            // Otherwise the Name is returned, even without a prefix.
            if (!name.StartsWith("registry") &&
                root.Tag is string &&
                (root.Tag as string).StartsWith("registry"))
                name = root.Tag as string;
            return name;
        }

        /// <summary>
        /// The control maybe set to a registry variable
        /// full syntax is: registry_entryname or registry_all_entryname or registry_items_entryname
        /// The value passed can be any primitive type, the system
        /// will convert it to a string in the most applicable way.
        /// entryname is the name to be used to save the value in the
        /// registry entry under ItemValues (slash can be used in entryname to indicate nesting)
        /// The registry_all variant is different from registry because:
        /// 1. If the UI control is an editable ComboBox without an items source, its items are replaced
        ///     by the ItemLists/entryname registry entry when the control is loaded.
        ///     All other types of controls are ignored for registry_all.
        /// 2. When saving, the string items of the control are stored in the ItemLists/entryname registry item.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="settings"></param>
        static void LoadSettings1(this FrameworkElement root, PersistentSettings settings)
        {
            // The name decides both whether the element persists and where: the prefix flags below
            // choose the behaviour, and the text after the first underscore is the storage path.
            string name = root.GetRegistryName();

            object defvalue = null;
            Control ctl = root as Control;
            if (ctl != null)
                defvalue = Custom.GetDefaultValue(ctl);


            // registry_items is handled exactly like registry_all for the item list.
            bool registryall = name.StartsWith("registry_all") || name.StartsWith("registry_items");
            bool registrytrue = name.StartsWith("registry_true");
            bool registryfalse = name.StartsWith("registry_false");
            bool registryfirst = name.StartsWith("registry_first");
            // Every prefix tested here starts with "registry_", so registry is true for any name
            // with that prefix or for an explicit PersistentValueName. A name of just "registry",
            // without the underscore, loads no value.
            bool registry = Custom.GetPersistentValueName(root) != null ||
                name.StartsWith("registry_") || name.StartsWith("registry_all") ||
                name.StartsWith("registry_value") ||
                registrytrue || registryfalse || registryfirst;
            // The path is everything after the first underscore: "registry_Theme" gives "Theme"
            // and "ItemValues/Theme". Prefix words stay in the path, so "registry_all_Recent"
            // gives "all_Recent". A name with no underscore gives IndexOf -1, which keeps the
            // whole name.
            int i = name.IndexOf('_');
            string pathname = name.Substring(i + 1); // name should be the path to the registry entry name
            string itemspath = "ItemValues/" + pathname;
            string listpath = "ItemLists/" + pathname;

            // The items are replaced before the value is applied, so the selection and text steps
            // below work against the stored list. Combo boxes with an ItemsSource are left alone,
            // because WPF rejects direct changes to Items while ItemsSource is set.
            if (registryall)
            {
                ComboBox cb = root as ComboBox; // if no items source is bound, fill the editable combobox from the registry list
                if (cb != null &&
                    cb.ItemsSource == null && cb.IsEditable)
                {
                    var il = settings.GetStringList(listpath);
                    cb.Items.Clear();
                    foreach (string x in il)
                        cb.Items.Add(x);
                }
            }

            if (registry)
            {
                // Precedence: the stored string first, then "true" or "false" for registry_true
                // and registry_false names, then the control's DefaultValue (Controls only), and
                // otherwise null.
                object x = settings.GetString(itemspath, null);
                if (x == null)
                {
                    if (registrytrue)
                        x = "true";
                }
                if (x == null)
                {
                    if (registryfalse)
                        x = "false";
                }
                if (x == null)
                    x = defvalue;

                // Each type check below is independent. A control that matches several, such as an
                // editable ComboBox that is also a Selector, gets every matching step in turn.
                TextBox tb = root as TextBox;
                if (tb != null)
                    tb.Text = x.GetStringValue(tb.Text);
                PasswordBox pb = root as PasswordBox;
                if (pb != null)
                    pb.Password = x.GetStringValue(pb.Password);

                ToggleButton b = root as ToggleButton;
                if (b != null)
                {
                    // With no stored or default value, a three-state button becomes indeterminate.
                    // A two-state button keeps its current checked state, which is fed back
                    // through GetBoolValue.
                    if (x == null && b.IsThreeState)
                        b.IsChecked = null;
                    else
                    {
                        if (x == null)
                            x = b.IsChecked.IsTrue();
                        b.IsChecked = x.GetBoolValue();
                    }
                }
                Expander ex = root as Expander;
                if (ex != null)
                {
                    if (x == null)
                        x = ex.IsExpanded;
                    ex.IsExpanded = x.GetBoolValue();
                }
                Selector s = root as Selector;
                if (s != null)
                {
                    // Without a value, registry_first selects the first item if any exist;
                    // otherwise the selection is cleared.
                    if (x == null)
                    {
                        if (registryfirst && s.Items.Count > 0)
                            s.SelectedIndex = 0;
                        else
                            s.SelectedItem = null;
                    }
                    else
                    {
                        // Items match by ListBoxItem Tag or by UIValue.EqualsValue. ComboBoxItem
                        // derives from ListBoxItem, so combo items match by Tag here too. The
                        // first match wins, and no match leaves the selection as it was.
                        foreach (object o in s.Items)
                        {
                            ListBoxItem i2 = o as ListBoxItem;
                            if (i2 != null && i2.Tag.EqualStringValue(x))
                            {
                                s.SelectedItem = o;
                                break;
                            }
                            UIValue uiv = o as UIValue;
                            if (uiv != null && uiv.EqualsValue(x))
                            {
                                s.SelectedItem = o;
                                break;
                            }
                        }
                    }
                }
                // This step runs after the Selector step, so an editable combo box ends with the
                // stored value as its text even when an item was selected above.
                ComboBox cb = root as ComboBox;
                if (cb != null && cb.IsEditable)
                    cb.Text = x.GetStringValue();
            }
        }

        /// <summary>
        /// load settings on the root and all descendent decendents that have registry names
        /// </summary>
        /// <param name="root"></param>
        /// <param name="settings"></param>
        public static void LoadSettingsTree(this FrameworkElement root, PersistentSettings settings)
        {
            // Loads this element only when it is marked, then recurses into every logical child
            // regardless. Marked elements nested under unmarked panels are therefore still
            // reached, and each parent loads before its children.
            string name = root.GetRegistryName();

            if (
                Custom.GetPersistentValueName(root) != null ||
                (name != null && name.StartsWith("registry")))
                root.LoadSettings1(settings);
            foreach (FrameworkElement fe in root.EnumerateLogicalChildren<FrameworkElement>())
            {
                if (fe != null)
                    fe.LoadSettingsTree(settings);
            }
        }


        static void SaveSettings1(this FrameworkElement root, PersistentSettings settings)
        {
            // Mirrors LoadSettings1: the same name parsing gives the same ItemValues/ and
            // ItemLists/ paths, so a value saved here is found by the loader.
            string name = root.GetRegistryName();

            bool registryfirst = name.StartsWith("registry_first");
            bool registryall = name.StartsWith("registry_all") || name.StartsWith("registry_items");
            bool registry = Custom.GetPersistentValueName(root) != null ||
                name.StartsWith("registry_") || name.StartsWith("registry_all") ||
                name.StartsWith("registry_value") || name.StartsWith("registry_true") || name.StartsWith("registry_false") || registryfirst;
            int i = name.IndexOf('_');
            string pathname = name.Substring(i + 1); // name should be the path to the registry entry name
            string itemspath = "ItemValues/" + pathname;
            string listpath = "ItemLists/" + pathname;

            if (registry)
            {
                // As in loading, each type check is independent. A ToggleButton's nullable
                // IsChecked is stored as it is, so an indeterminate state is saved as null.
                Expander expander = root as Expander;
                if (expander != null)
                    settings.Set(itemspath, expander.IsExpanded);
                ToggleButton b = root as ToggleButton;
                if (b != null)
                    settings.Set(itemspath, b.IsChecked);
                TextBox tb = root as TextBox;
                if (tb != null)
                {
                    // Text for which IsNull holds is stored as a null object instead of the
                    // string.
                    if (tb.Text.IsNull())
                        settings.Set(itemspath, (object)null);
                    else
                        settings.Set(itemspath, tb.Text);
                }
                PasswordBox pb = root as PasswordBox;
                if (pb != null)
                {
                    if (pb.Password.IsNull())
                        settings.Set(itemspath, (object)null);
                    else
                        settings.Set(itemspath, pb.Password);
                }
                // A Selector stores its raw SelectedValue, unwrapped when it is a UIValue and
                // otherwise converted with GetStringValue. The Tag unwrapping done by
                // GetControlValue is not applied here.
                Selector s = root as Selector;
                if (s != null)
                {
                    object o = s.SelectedValue;
                    if (o is UIValue)
                        settings.Set(itemspath, ((UIValue)o).Value);
                    else
                        settings.Set(itemspath, o.GetStringValue());
                }
            }
            // For the list variants, an editable combo box first runs SaveItem. Then every string
            // item of any ItemsControl is written as a StringList under ItemLists/, and non-string
            // items such as ComboBoxItems are left out.
            if (registryall)
            {
                ComboBox cb = root as ComboBox;
                ItemsControl itemsControl = root as ItemsControl;

                if (cb != null && cb.IsEditable)
                {
                    cb.SaveItem();
                    
                }
                if (itemsControl != null)
                {
                    StringList l = new StringList();
                    foreach (object o in itemsControl.Items)
                    {
                        if (o is string)
                            l.Add(o as string);
                    }
                    settings.Set(listpath, l);
                }
            }
        }

        /// <summary>
        /// Same walk as LoadSettingsTree: this element if marked, then each logical child
        /// recursively, so one call saves the whole subtree.
        /// </summary>
        public static void SaveSettingsTree(this FrameworkElement root, PersistentSettings settings)
        {
            string name = root.GetRegistryName();
            if (name.StartsWith("registry") || Custom.GetPersistentValueName(root) != null)
                root.SaveSettings1(settings);
            foreach (FrameworkElement fe in root.EnumerateLogicalChildren<FrameworkElement>())
            {
                if (fe != null)
                    fe.SaveSettingsTree(settings);
            }
        }

        /// <summary>
        /// queues an empty operation at render priority on the element's dispatcher
        /// </summary>
        /// <param name="el"></param>
        public static void WaitForRender(this FrameworkElement el)
        {
            Action dummy = delegate() { };
            // BeginInvoke returns without waiting. The empty operation runs once the dispatcher
            // has worked through queued operations of Render priority or higher.
            el.Dispatcher.BeginInvoke(dummy, DispatcherPriority.Render);
        }


        /// <summary>
        /// performs a delayed Action.  Good in some situations.  Use WaitForRender for
        /// UI Element loaded events
        /// </summary>
        /// <param name="el"></param>
        public static void DelayAction(this FrameworkElement el, Action a, int milliseconds)
        {
            // A delay of zero or less skips the timer and queues the action at ApplicationIdle, so
            // it runs after pending input and render work on the element's dispatcher.
            if (milliseconds <= 0)
            {
                el.Dispatcher.BeginInvoke(a, DispatcherPriority.ApplicationIdle);
                return;
            }
            // The timer is bound to the calling thread's dispatcher, and its handler stops it
            // before invoking the action, so the action runs once. For example, 250 gives a single
            // call about a quarter of a second later. If a throws, the timer is already stopped.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);
            timer.Tick += delegate(object o, EventArgs e)
            {
                timer.Stop();
                a();
            };
            timer.Start();
        }

        /// <summary>
        /// Saves the current override cursor, which may be null, and restores it in finally. An
        /// exception from a, or a nested call, therefore leaves the outer cursor in place.
        /// </summary>
        public static void WithWaitCursor(this FrameworkElement el, Action a)
        {
            Cursor c = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                a();
            }
            finally
            {
                Mouse.OverrideCursor = c;
            }
        }

        /// <summary>
        /// Equivalent to a delay of 0, so the action is queued at ApplicationIdle.
        /// </summary>
        public static void DelayAction(this FrameworkElement el, Action a)
        {
            el.DelayAction(a, 0);
        }


        #region Property Sync

        /// <summary>
        /// Only names starting with "sync_" are syncable, and underscores after the prefix become
        /// path separators: "sync_Page_Title" gives "Page/Title". A null name or any other prefix
        /// returns null, which the callers below treat as not syncable.
        /// </summary>
        public static SyncPath GetSyncPath(this FrameworkElement root)
        {
            if (root.Name == null)
                return null;
            if (!root.Name.StartsWith("sync_"))
                return null;
            string path = root.Name.Substring(5);
            path = path.Replace('_', '/');
            SyncPath path1 = new SyncPath(path);
            return path1;
        }

        /// <summary>
        /// Builds a new bag holding the values of every syncable element in self's subtree.
        /// </summary>
        public static PropertyBag SaveToBag(this FrameworkElement self)
        {
            PropertyBag pb = new PropertyBag();
            SaveToBag(self, pb);
            return pb;
        }
        /// <summary>
        /// Stores this element's value when it has a sync path, then recurses into each logical
        /// child, so the bag collects every sync_ element in the subtree.
        /// </summary>
        public static void SaveToBag(this FrameworkElement root, PropertyBag propHolder)
        {
            SyncPath path = root.GetSyncPath();
if (path != null)
                root.SaveToBag1(path, propHolder);
            foreach (FrameworkElement c in root.EnumerateLogicalChildren<FrameworkElement>())
            {
                if (c != null)
                    c.SaveToBag(propHolder);
            }
        }

        /// <summary>
        /// Filters logical descendants to those with a sync_ name. The filter is lazy and tests one
        /// element per iteration.
        /// </summary>
        public static IEnumerable<FrameworkElement> EnumerateSyncableElements(this FrameworkElement root)
        {
            foreach (FrameworkElement c in root.EnumerateLogicalDecendents<FrameworkElement>())
            {
                SyncPath path = c.GetSyncPath();
                if (path != null)
                    yield return c;
            }
        }

        /// <summary>
        /// Walks the tree in the same order as SaveToBag, restoring each value and registering the
        /// element for later updates.
        /// </summary>
        public static void LoadFromBag(this FrameworkElement root, PropertyBag propHolder)
        {
            SyncPath path = root.GetSyncPath();
            if (path != null)
                root.LoadFromBag1(path, propHolder);
            foreach (FrameworkElement c in root.EnumerateLogicalChildren<FrameworkElement>())
            {
                if (c != null)
                    c.LoadFromBag(propHolder);
            }
        }

        public static void SaveToBag1(this FrameworkElement root, SyncPath path, PropertyBag propHolder)
        {
            // The value comes from GetControlValue, so a control type it does not handle throws
            // NotSupportedException here.
            object val = root.GetControlValue();
            propHolder[path] = val;
        }

        public static void LoadFromBag1(this FrameworkElement root, SyncPath path, PropertyBag propHolder)
        {
            // The current bag value is pushed in first, then a delegate is passed to AddBinding
            // for the same path and element. The delegate writes each value it receives through
            // SetControlValue, so the InLoad guard drops a value that arrives while that element
            // is already being set.
            object val = propHolder.GetProperty(path);
            root.SetControlValue(val);
            
            // syncing actions
            propHolder.AddBinding(path, root, delegate(object v)
            {
                root.SetControlValue(v);
            });
        }

        /// <summary>
        /// if existing control value is undefined, use the passed value as a default
        /// </summary>
        /// <param name="el"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object AssureInitialControlValue(this FrameworkElement el, object value)
        {
            // The value counts as undefined when it is null or a string for which IsNull holds.
            // The value is read back after setting, so the result shows what the control holds: an
            // int written into a TextBox comes back as its text. If the InLoad guard skips the
            // set, the unchanged current value is returned.
            object cur = el.GetControlValue();
            if (cur == null || (cur is string && (cur as string).IsNull()))
                el.SetControlValueWithoutTrigger(value);
            return el.GetControlValue();
        }
        #endregion

        #region User Input Access

        /// <summary>
        /// An IUrl value is returned as it is. Any other value is converted to a string and wrapped
        /// in a new Url; null is returned when that string IsNull.
        /// </summary>
        public static IUrl GetControlUrl(this FrameworkElement self)
        {
            object o = self.GetControlValue();
            if (o is IUrl)
                return o as IUrl;

            string s = self.GetControlValue().GetStringValue(null as string);
            if (s.IsNull())
                return null;
            return new Url(s);

        }
        /// <summary>
        /// Converts the control value to a string and splits it with m. The overload below defaults
        /// to Newlines, the same form SetControlValue uses to write a StringList into a TextBox.
        /// </summary>
        public static StringList GetControlStringList(this FrameworkElement self, StringParseMethod m)
        {
            string s = self.GetControlValue().GetStringValue(null as string);
            return new StringList(s, m);
        }

        public static StringList GetControlStringList(this FrameworkElement self)
        {
            return self.GetControlStringList(StringParseMethod.Newlines);
        }

        /// <summary>
        /// The typed getters below all read GetControlValue and convert it with the matching
        /// FoundationLibrary helper; where there is a def argument, it is the fallback passed to
        /// that helper.
        /// </summary>
        public static string GetControlString(this FrameworkElement self)
        {
            return self.GetControlValue().GetStringValue(null as string);
        }

        public static bool GetControlBool(this FrameworkElement self)
        {
            return self.GetControlValue().GetBoolValue(false);
        }

        public static bool GetControlBool(this FrameworkElement self, bool def)
        {
            return self.GetControlValue().GetBoolValue(def);
        }

        public static int GetControlInt(this FrameworkElement self, int def)
        {
            return self.GetControlValue().GetIntValue(def);
        }


        public static double GetControlDouble(this FrameworkElement self, double def)
        {
            return self.GetControlValue().GetDoubleValue(def);
        }

        public static string GetControlString(this FrameworkElement self, string def)
        {
            return self.GetControlValue().GetStringValue(def);
        }

        /// <summary>
        /// Null, MultiplePropertyValue and UnsetValue all give defvalue. A value of another type is
        /// converted first by T's TypeConverter, then by the value type's converter; for T = int,
        /// the string "42" goes through Int32Converter and gives 42. If neither converter applies,
        /// the plain cast succeeds only for T that is a base type or interface of the value, and
        /// otherwise throws InvalidCastException.
        /// </summary>
        public static T GetControlValue<T>(this FrameworkElement c, T defvalue)
        {
            object o = c.GetControlValue();
            if (o == null || o is MultiplePropertyValue || o == DependencyProperty.UnsetValue)
                return defvalue;
            if (o.GetType() != typeof(T))
            {
                System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                if (tc.CanConvertFrom(o.GetType()))
                    return (T)tc.ConvertFrom(o);
                System.ComponentModel.TypeConverter tc2 = System.ComponentModel.TypeDescriptor.GetConverter(o.GetType());
                if (tc2.CanConvertTo(typeof(T)))
                    return (T)tc2.ConvertTo(o, typeof(T));
            }
            return (T)o;
        }

        /// <summary>
        /// A boxed T is returned directly. Other values are parsed by member name with case
        /// ignored, so "red" gives Red. Null, MultiplePropertyValue, UnsetValue and any parse
        /// failure give default(T), the zero value of the enum.
        /// </summary>
        public static T GetControlEnum<T>(this FrameworkElement self) where T : struct
        {
            object o = self.GetControlValue();
            if (o is T)
                return (T)o;
            if (o == null || o is MultiplePropertyValue || o == DependencyProperty.UnsetValue)
                return default(T);
            try
            {
                object ov = Enum.Parse(typeof(T), o.GetStringValue(), true);
                return (T)ov;
            }
            catch (Exception ex)
            {
                return default(T);
            }

        }
        /// <summary>
        /// Dispatches on the control type, and the order matters because the checks overlap.
        /// ComboBox must come before Selector, which it derives from, and ToggleButton covers both
        /// CheckBox and RadioButton. ISyncValueHolder is used only when the element also has a
        /// sync_ name. Any type not listed throws NotSupportedException.
        /// </summary>
        public static object GetControlValue(this FrameworkElement c)
        {
            if (c is ISyncValueHolder && c.GetSyncPath() != null)
                return  (c as ISyncValueHolder).SyncValue;
            else
            if (c is IValueHolder)
                return (c as IValueHolder).SyncValue;
            else
            if (c is ISelector)
            {

                return (c as ISelector).SelectedValue;
            }
            else
            if (c is ComboBox)
            {
                ComboBox cb = c as ComboBox;
                {
                    object o = cb.SelectedItem;
                    o = cb.SelectedValue;

                    // While an editable box is closed, typed text that equals an item's content or
                    // a UIValue is mapped back to that item's Tag or Value, so typing an item's
                    // label gives the same result as selecting it. ComboBoxItems without a Tag are
                    // skipped in this step.
                    if (cb.IsEditable && !cb.IsDropDownOpen) // editable and not in a selection mode
                    {
                        foreach (object ox in cb.Items)
                        {
                            ComboBoxItem cbi = ox as ComboBoxItem;
                            if (cbi != null && 
                                cbi.Tag != null &&
                                cbi.Content.Equals(cb.Text))
                                return cbi.Tag;
                            UIValue uiv = ox as UIValue;
                            if (uiv != null && uiv.Equals(cb.Text))
                                return uiv.Value;
                        }
                    }
                    // A selection is unwrapped in this order: UIValue.Value, a ListBoxItem or
                    // ComboBoxItem Tag when one is set, an ITagValueHolder Tag, and otherwise the
                    // selected value itself.
                    if (o != null)
                    {
                        if (o is UIValue)
                            return (o as UIValue).Value;
                        else if (o is ListBoxItem && (o as ListBoxItem).Tag != null)
                            return (o as ListBoxItem).Tag;
                        else if (o is ComboBoxItem && (o as ComboBoxItem).Tag != null)
                            return (o as ComboBoxItem).Tag;
                        else if (o is ITagValueHolder)
                            return (o as ITagValueHolder).Tag;
                        else
                            return o;
                    }
                    // With nothing selected, the typed text is the value: with items "Red" and
                    // "Blue" and "Green" typed, the result is "Green". Text for which IsNull holds
                    // gives null. When the first item is not a string, null is returned instead of
                    // the text.
                    if (cb.Text.IsNull())
                        return null;
                    if (cb.SelectedItem is UIValue && !cb.IsEditable)
                        return o; // this is a select only control, so there is no string value
                    if (cb.Items.Count > 0 && cb.Items[0].GetType() != typeof(string))
                        return null; // do not return a string value when the items are not strings
                    return cb.Text;
                }
            }
            else if (c is Selector)
            {
                // Uses the same unwrapping order as a combo box selection.
                Selector s = c as Selector;
                object o = s.SelectedValue;
                if (o is UIValue)
                    return (o as UIValue).Value;
                else if (o is ListBoxItem && (o as ListBoxItem).Tag != null)
                    return (o as ListBoxItem).Tag;
                else if (o is ComboBoxItem && (o as ComboBoxItem).Tag != null)
                    return (o as ComboBoxItem).Tag;
                else if (o is ITagValueHolder)
                    return (o as ITagValueHolder).Tag;
                else
                    return o;


            }
            else if (c is TextBox)
            {
                TextBox tb = c as TextBox;
                // Text for which IsNull holds reads as null.
                if (tb.Text.IsNull())
                    return null;
                return tb.Text;
            }
            else if (c is PasswordBox)
            {
                PasswordBox tb = c as PasswordBox;
                if (tb.Password.IsNull())
                    return null;
                return tb.Password;
            }
            else if (c is Label)
            {
                Label tb = c as Label;
                // A Label returns its raw Content, which may be any object, not only a string.
                return tb.Content;
            }
            else if (c is ToggleButton)
            {
                ToggleButton tb = c as ToggleButton;
                // A ToggleButton yields its nullable IsChecked, so an indeterminate checkbox reads
                // as null.
                return tb.IsChecked;
            }
            else if (c is Slider)
            {
                Slider tb = c as Slider;
                return tb.Value;
            }
            else if (c is RichTextBox)
            {
                RichTextBox tb = c as RichTextBox;
                // A RichTextBox yields its FlowDocument, not a string, and SetControlValue1
                // accepts a FlowDocument back.
                return tb.Document;
            }
            else if (c is TextBlock)
            {
                TextBlock tb = c as TextBlock;
                if (tb.Text.IsNull())
                    return null;
                return tb.Text;
            }
            throw new NotSupportedException();
        }


        /// <summary>
        /// Picks a display name in priority order. First the UIName custom property, then the Last
        /// of the sync path passed through CamelToUIString, then the Name with a "_m" prefix
        /// stripped, then the last underscore-separated segment, and finally the raw Name. For
        /// example, "_mAddress" gives "Address" and "txt_home_City" gives "City".
        /// </summary>
        public static string GetUIName(this FrameworkElement el)
        {
            string n = Custom.GetUIName(el);
            if (!n.IsNull())
                return n;
            SyncPath p = el.GetSyncPath();
            if (p != null)
            {
                n = p.Last;
                return n.CamelToUIString();
            }
            if (el.Name.StartsWith("_m"))
                return el.Name.Substring(2);
            if (el.Name.Contains("_"))
            {
                string[] pps = el.Name.Split('_');
                if (pps.Length > 1)
                    return pps[pps.Length - 1];
            }
            return el.Name;

        }
        #endregion

        #region Property Access

        /// <summary>
        /// assigns the value to the control, but ensures there is no ValueChangedCallback trigger to worry about
        /// </summary>
        /// <param name="c"></param>
        /// <param name="value"></param>
        public static void SetControlValueWithoutTrigger(this FrameworkElement c, object value)
        {
            // Command.InUpdate is a counter, so nested calls stack. The finally block restores it
            // even when SetControlValue throws.
            try
            {
                Command.InUpdate++;
                c.SetControlValue(value);
            }
            finally
            {
                Command.InUpdate--;
            }
        }

        /// <summary>
        /// sets values for a bunch of standard framework elements
        /// </summary>
        /// <param name="c"></param>
        /// <param name="value"></param>
        public static void SetControlValue(this FrameworkElement c, object value)
        {
            // A non-zero InLoad count makes the call do nothing. This method raises the count
            // around SetControlValue1, so a write that reaches this element again during the set
            // is ignored rather than recursing.
            if (Custom.GetInLoad(c) > 0)
                return;
            int ls = Custom.GetInLoad(c);
            try
            {
                Custom.SetInLoad(c, ls + 1);
                c.SetControlValue1(value);
            }
            finally
            {
                // Restores the saved count instead of decrementing it, so the guard resets even
                // when SetControlValue1 throws.
                Custom.SetInLoad(c, ls);
            }
        }

        /// <summary>
        /// Writes value into the control by type, checking types in the same order as
        /// GetControlValue so that the values read and written correspond. UnsetValue generally
        /// clears the control, and unsupported types throw NotSupportedException. Callers normally
        /// go through SetControlValue, which adds the reentrancy guard.
        /// </summary>
        public static void SetControlValue1(this FrameworkElement c, object value)
        {

            if (c is ISyncValueHolder && c.GetSyncPath() != null)
                (c as ISyncValueHolder).SyncValue = value;
            else
            if (c is IValueHolder)
                (c as IValueHolder).SyncValue = value;
            else
            if (c is ISelector)
            {
                
                (c as ISelector).SelectedValue = value;
            }
            else
            if (c is ComboBox)
            {
                ComboBox cb = c as ComboBox;
                // For list-style names, an editable box runs SaveItem before any selection change.
                bool registryall = cb.Name.StartsWith("registry_all") || cb.Name.StartsWith("registry_items");
                if (registryall && cb.IsEditable)
                    cb.SaveItem();
                // A NaN in an editable box is turned into null before matching.
                if (cb.IsEditable && value is double && ((double)value).IsNaN())
                    value = null;
                // The first pass uses exact object.Equals against ITagValueHolder tags,
                // ComboBoxItem tags and UIValues. UnsetValue also selects the first ComboBoxItem
                // that has no Tag. Types must match: a tag of int 2 is not equal to the string "2"
                // here.
                foreach (object o in cb.Items)
                {
                    ITagValueHolder i2 = o as ITagValueHolder;
                    if (i2 != null && object.Equals(i2.Tag, value))
                    {
                        cb.SelectedItem = i2;
                        return;
                    }
                    ComboBoxItem cbi = o as ComboBoxItem;
                    if (cbi != null)
                    {
                        if (object.Equals(cbi.Tag, value))
                        {
                            cb.SelectedItem = cbi;
                            return;
                        }
                        else if (value == DependencyProperty.UnsetValue && cbi.Tag == null)
                        {
                            cb.SelectedItem = cbi;
                            return;
                        }
                    }
                    UIValue u = o as UIValue;
                    if (u != null && u.Equals(value))
                    {
                        cb.SelectedItem = u;
                        return;
                    }
                }
                // The second pass compares tags through EqualNoCaseStringValue, so pairs that
                // failed the exact pass can still match. UIValues are compared only in the first
                // pass.
                foreach (object o in cb.Items)
                {
                    ITagValueHolder i2 = o as ITagValueHolder;
                    if (i2 != null && i2.Tag.EqualNoCaseStringValue(value))
                    {
                        cb.SelectedItem = i2;
                        return;
                    }
                    ComboBoxItem cbi = o as ComboBoxItem;
                    if (cbi != null && cbi.Tag.EqualNoCaseStringValue(value))
                    {
                        cb.SelectedItem = cbi;
                        return;
                    }

                }
                // possibly add the value if it does not exist
                if (Custom.GetEnableAutoAdd(cb))
                {
                    cb.SetAddValue(value);
                    return;
                }
                // Without auto-add, an unmatched value becomes the text: UnsetValue clears it, and
                // anything else goes through GetStringValue.
                if (value == DependencyProperty.UnsetValue)
                    cb.Text = "";
                else
                    cb.Text = value.GetStringValue();
            }
            else if (c is Selector)
            {
                // Plain selectors such as ListBox or TabControl use the same two passes, with
                // ListBoxItem tags added.
                Selector s = c as Selector;
                foreach (object o in s.Items)
                {
                    ITagValueHolder i2 = o as ITagValueHolder;
                    if (i2 != null && object.Equals(i2.Tag, value))
                    {
                        s.SelectedItem = i2;
                        return;
                    }
                    ComboBoxItem cbi = o as ComboBoxItem;
                    if (cbi != null && object.Equals(cbi.Tag, value))
                    {
                        s.SelectedItem = cbi;
                        return;
                    }
                    ListBoxItem li = o as ListBoxItem;
                    if (li != null && object.Equals(li.Tag, value))
                    {
                        s.SelectedItem = li;
                        return;
                    }
                    UIValue u = o as UIValue;
                    if (u != null && u.Equals(value))
                    {
                        s.SelectedItem = u;
                        return;
                    }
                }
                foreach (object o in s.Items)
                {
                    ITagValueHolder i2 = o as ITagValueHolder;
                    if (i2 != null && i2.Tag.EqualNoCaseStringValue(value))
                    {
                        s.SelectedItem = i2;
                        return;
                    }
                    ComboBoxItem cbi = o as ComboBoxItem;
                    if (cbi != null && cbi.Tag.EqualNoCaseStringValue(value))
                    {
                        s.SelectedItem = cbi;
                        return;
                    }
                    ListBoxItem li = o as ListBoxItem;
                    if (li != null && li.Tag.EqualNoCaseStringValue(value))
                    {
                        s.SelectedItem = li;
                        return;
                    }

                }
                // If no tag matched, SelectedValue is set directly, which honours
                // SelectedValuePath. If that leaves nothing selected, the items themselves are
                // compared with the value through EqualNoCaseStringValue.
                s.SelectedValue = value;
                if (value != null && s.SelectedValue == null)
                {
                    foreach (object o in s.Items)
                    {
                        if (o.EqualNoCaseStringValue(value))
                        {
                            s.SelectedItem = o;
                            return;
                        }
                    }
                }

                // Reached whenever no earlier step returned, including when the SelectedValue
                // assignment above succeeded.
                if (Custom.GetEnableAutoAdd(s))
                    s.SetAddValue(value);
            }
            else if (c is TextBox)
            {
                TextBox tb = c as TextBox;
                // For a TextBox, NaN becomes null. A MultiplePropertyValue shows
                // UIMultipleValueText when one is set, clears a read-only box, and otherwise falls
                // through to string conversion. A StringList is joined one item per line, matching
                // the default of GetControlStringList.
                if (value is double && ((double)value).IsNaN())
                    value = null;

                if (value is MultiplePropertyValue)
                {
                    string x1 = Custom.GetUIMultipleValueText(tb);
                    if (x1 != null)
                    {
                        tb.Text = x1;
                        return;
                    }
                    else if (tb.IsReadOnly)
                    {
                        tb.Text = "";
                        return;
                    }
                }
                if (value == DependencyProperty.UnsetValue)
                    tb.Text = "";
                else if (value is StringList)
                    tb.Text = (value as StringList).ToString(StringParseMethod.Newlines);
                else
                    tb.Text = value.GetStringValue("");
            }
            else if (c is PasswordBox)
            {
                // Same rules as for TextBox, without the read-only case.
                PasswordBox tb = c as PasswordBox;
                if (value is double && ((double)value).IsNaN())
                    value = null;
                if (value is MultiplePropertyValue)
                {
                    string x1 = Custom.GetUIMultipleValueText(tb);
                    if (x1 != null)
                    {
                        tb.Password = x1;
                        return;
                    }
                }
                if (value == DependencyProperty.UnsetValue)
                    tb.Password = "";
                else if (value is StringList)
                    tb.Password = (value as StringList).ToString(StringParseMethod.Newlines);
                else
                    tb.Password = value.GetStringValue("");
            }
            else if (c is Label)
            {
                Label tb = c as Label;
                // A MultiplePropertyValue always returns after setting Content to
                // UIMultipleValueText, which may be null.
                if (value is MultiplePropertyValue)
                {
                    string x1 = Custom.GetUIMultipleValueText(tb);
                    if (x1 != null)
                    {
                        tb.Content = x1;
                        return;
                    }
                    tb.Content = x1;
                    return;
                }
                if (value == DependencyProperty.UnsetValue)
                    tb.Content = "";
                else
                    tb.Content = value.GetStringValue();
            }
            else if (c is ToggleButton)
            {
                ToggleButton tb = c as ToggleButton;
                // UnsetValue gives the indeterminate state, and other values go through
                // Get3StateValue.
                if (value == DependencyProperty.UnsetValue)
                {
                    tb.IsChecked = null;
                    return;
                }
                tb.IsChecked = value.Get3StateValue();
            }
            else if (c is Slider)
            {
                Slider tb = c as Slider;
                // UnsetValue moves the slider to Minimum, and other values are converted with
                // Minimum as the fallback argument. WPF coerces Value into the range from Minimum
                // to Maximum.
                if (value == DependencyProperty.UnsetValue)
                {
                    tb.Value = tb.Minimum;
                    return;
                }
                tb.Value = value.GetDoubleValue(tb.Minimum);
            }
            else if (c is TextBlock)
            {
                TextBlock tb = c as TextBlock;
                if (value == DependencyProperty.UnsetValue)
                {
                    tb.Text = "";
                    return;
                }

                string x1 = value.GetStringValue("");

                // A string starting with "format:" is not shown literally. x1.ToEndFrom(':') is
                // handed to Inlines.SetFormat instead of being set as Text.
                if (x1.StartsWith("format:"))
                {
                    // the value is a format string
                    tb.Inlines.SetFormat(x1.ToEndFrom(':'));
                    return;
                }
                tb.Text = x1;


            }
            else if (c is RichTextBox)
            {
                RichTextBox tb = c as RichTextBox;
                // Each inline goes in through Clone, so the source TextBlock keeps its own
                // inlines; a WPF Inline can belong to only one parent collection.
                if (value is TextBlock)
                {
                    TextBlock tb2 = value as TextBlock;
                    FlowDocument doc = new FlowDocument();
                    Paragraph p = new Paragraph();
                    doc.Blocks.Add(p);
                    foreach (Inline i in tb2.Inlines)
                    {
                        p.Inlines.Add(i.Clone<Inline>());
                    }
                    tb.Document = doc;
                    return;
                }
                // A StackPanel becomes one paragraph per TextBlock child, in order, and children
                // of other types are ignored.
                if (value is StackPanel)
                {
                    StackPanel sp = value as StackPanel;
                    FlowDocument doc = new FlowDocument();

                    foreach(TextBlock tb2 in sp.Children.OfType<TextBlock>())
                    {
                        Paragraph p = new Paragraph();
                        doc.Blocks.Add(p);
                        foreach (Inline i in tb2.Inlines)
                        {
                            p.Inlines.Add(i.Clone<Inline>());
                        }
                    }
                    tb.Document = doc;
                    return;
                }
                if (value is FlowDocument)
                {
                    tb.Document = value as FlowDocument;
                    return;
                }
                if (value == null)
                {
                    tb.Document = new FlowDocument();
                    return;
                }
                // A string starting with an XML declaration is parsed as XAML and must describe a
                // FlowDocument, or the cast throws. Any other string becomes a single run in one
                // paragraph.
                if (value is string)
                {
                    string s = value as string;
                    if (s.StartsWith("<?xml"))
                    {
                        tb.Document = (FlowDocument)XamlReader.Parse((string)value);
                        return;
                    }
                    FlowDocument doc = new FlowDocument(new Paragraph(new Run(s)));
                    tb.Document = doc;
                    return;
                }
                throw new NotSupportedException();
            }
            else
            {

                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// given a textbox or a combobox, trim all whitespace and upadte the value
        /// in the ui element
        /// </summary>
        /// <param name="el"></param>
        public static void TrimInput(this FrameworkElement el)
        {
            // TextBoxBase includes RichTextBox. The value is written back only when trimming
            // changed it, so "  abc " becomes "abc", while an already trimmed value causes no set
            // at all.
            if (el is TextBoxBase || el is ComboBox)
            {
                string s = el.GetControlString();
                if (s.IsNull())
                    return;
                string s2 = s.Trim();
                if (s != s2)
                    el.SetControlValue(s.Trim());
            }
        }

        #endregion

        #region Radio Group Management

        /// <summary>
        /// given a framework element, enumerate each radiobutton group by name
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public static IEnumerable<string> EnumerateGroupNames(this FrameworkElement root)
        {

            // The dictionary works as a seen-set: each non-empty group name is yielded once, in
            // the order its first button appears.
            Dictionary<string, RadioButton> visited = new Dictionary<string, RadioButton>();
            foreach (RadioButton rb in root.EnumerateLogicalDecendents<RadioButton>())
            {
                if (!rb.GroupName.IsNull() && !visited.ContainsKey(rb.GroupName))
                {
                    visited[rb.GroupName] = rb;
                    yield return rb.GroupName;
                }
            }
        }

        /// <summary>
        /// enumerate the members of a given radio group
        /// </summary>
        public static IEnumerable<RadioButton> EnumerateGroupMembers(this FrameworkElement root, string grpName)
        {
            foreach (RadioButton rb in root.EnumerateLogicalDecendents<RadioButton>())
            {
                if (rb.GroupName == grpName)
                    yield return rb;
            }
        }

        /// <summary>
        /// given a checked group element, return the 'value' of that groupelement, using:
        /// 1. the Value extended property if available
        /// 2. else the name of the group element
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static object GetGroupItemValue(this FrameworkElement c)
        {
            // A Value property that is present is returned even when it is empty; only a null
            // Value falls back to the Name.
            string val = c.GetExtendedProperty("Value");
            if (val != null) return val;
            return c.Name;
        }

        /// <summary>
        /// return the value of the checked item
        /// </summary>
        /// <returns></returns>
        public static object GetGroupValue(this FrameworkElement root, string grpName)
        {
            // Returns the first checked member's item value, or null when no member is checked or
            // the group is empty.
            foreach (RadioButton rb in root.EnumerateGroupMembers(grpName))
            {
                if (rb.IsChecked.IsTrue())
                    return rb.GetGroupItemValue();
            }
            return null;
        }

        /// <summary>
        /// Converts the checked member's item value with Value.SafeGetValue&lt;T&gt;, giving
        /// default(T) when nothing is checked.
        /// </summary>
        public static T GetGroupValue<T>(this FrameworkElement root, string grpName)
        {
            foreach (RadioButton rb in root.EnumerateGroupMembers(grpName))
            {
                if (rb.IsChecked.IsTrue())
                    return rb.GetGroupItemValue<T>();
            }
            return default(T);
        }

        /// <summary>
        /// hilites the element with the corresponding value
        /// </summary>
        /// <param name="root"></param>
        public static void SetGroupValue(this FrameworkElement root, string grpName, object x)
        {
            // Checks each member whose item value matches x through EqualStringValue and unchecks
            // all others, so a value that matches nothing clears the group.
            foreach (RadioButton rb in root.EnumerateGroupMembers(grpName))
            {
                rb.IsChecked = rb.GetGroupItemValue().EqualStringValue(x);
            }
        }

        public static T GetGroupItemValue<T>(this FrameworkElement c)
        {
            // A null item value gives default(T) without calling SafeGetValue; that happens only
            // when Value is absent and Name is null.
            object o = c.GetGroupItemValue();
            if (o != null)
                return Value.SafeGetValue<T>(o);
            return default(T);
        }
        #endregion

        #region Bitmap Rendering

        public static BitmapSource RenderToBitmap(this FrameworkElement self)
        {
            return self.RenderToBitmap(null);
        }


        /// <summary>
        /// The size comes from ActualWidth/ActualHeight, then an Image's source size, then the
        /// declared Width/Height. The element is drawn into a rectangle of its unscaled size while
        /// the bitmap takes the requested dpi, so at 192 dpi a 100 x 50 element yields a 200 x 100
        /// pixel bitmap.
        /// </summary>
        public static BitmapSource RenderToBitmap(this FrameworkElement self, int? dpi)
        {
            int targetWidth = (int)(self.ActualWidth);
            int targetHeight = (int)(self.ActualHeight);

            if (targetWidth == 0 && self is Image)
                targetWidth = (int)(self as Image).Source.Width;
            if (targetHeight == 0 && self is Image)
                targetHeight = (int)(self as Image).Source.Height;

            if (targetWidth == 0)
                targetWidth = (int)(self.Width);
            if (targetHeight == 0)
                targetHeight = (int)(self.Height);




            int targetWidth0 = targetWidth;
            int targetHeight0 = targetHeight;

            // At 96 dpi one device-independent unit is one pixel; a null dpi keeps the scale at 1.
            int d = 96;
            double scale = 1.0;
            if (dpi.HasValue)
            {
                d = dpi.Value;
                scale =d / 96.0;
                targetHeight = (int)(targetHeight * scale);
                targetWidth = (int)(targetWidth * scale);

            }

            RenderTargetBitmap renderTargetBitmap =
                new RenderTargetBitmap(targetWidth, targetHeight, d, d, PixelFormats.Pbgra32);
            DrawingVisual drawingVisual = new DrawingVisual();

            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                // Painting through a VisualBrush into a separate DrawingVisual places the element
                // at the origin, whatever its offset or margin within its parent.
                VisualBrush brush = new VisualBrush(self);
                drawingContext.DrawRectangle(brush, null, new Rect(new Point(0, 0),
                                                                   new Size(targetWidth0, targetHeight0)));
            }
            renderTargetBitmap.Render(drawingVisual);
            return renderTargetBitmap;
        }

        public static BitmapSource RenderToBitmapUsingWindow(this FrameworkElement self)
        {
            return self.RenderToBitmapUsingWindow(null);
        }

        /// <summary>
        /// a kludge which must render the control using the style via an external window.
        /// always use this instead of direct rendering when you dont explicitly need
        /// immediate visuals (like when rendering with an animation)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="dpi"></param>
        /// <returns></returns>
        public static BitmapSource RenderToBitmapUsingWindow(this FrameworkElement self, int? dpi)
        {
            int targetWidth = (int)(self.ActualWidth);
            int targetHeight = (int)(self.ActualHeight);

            if (targetWidth == 0 && self is Image)
                targetWidth = (int)(self as Image).Source.Width;
            if (targetHeight == 0 && self is Image)
                targetHeight = (int)(self as Image).Source.Height;

            if (targetWidth == 0)
                targetWidth = (int)(self.Width);
            if (targetHeight == 0)
                targetHeight = (int)(self.Height);

            // An element can have only one logical parent, so it is detached from a flow-document
            // container before becoming the window's content, and put back after rendering.
            BlockUIContainer container1 = self.Parent as BlockUIContainer;
            InlineUIContainer container2 = self.Parent as InlineUIContainer;
            if (container1 != null)
                container1.Child = null;
            else if (container2 != null)
                container2.Child = null;


            // A borderless window at Left 10000, not activated and not shown in the taskbar, gives
            // the element a live presentation source so that its styles and templates apply. The
            // window is 10 units larger than the element in each direction.
            Window window = new Window();
            window.BorderThickness = new Thickness(0);
            window.Left = 10000;
            window.WindowStyle = WindowStyle.None;
            window.Width = targetWidth + 10;
            window.Height = targetHeight + 10;
            window.Content = self;
            window.ShowActivated = false;
            window.ShowInTaskbar = false;
            window.Show();

            // Five rounds of a 100 ms sleep followed by a synchronous Invoke at Background
            // priority let the layout, loading and render work queued at higher priorities finish,
            // about half a second in total.
            for (int i = 0; i < 5; i++)
            {
                System.Threading.Thread.Sleep(100);
                window.Dispatcher.Invoke(new Action(delegate() { }), DispatcherPriority.Background);
            }

            BitmapSource b = self.RenderToBitmap(dpi);
            // The content is cleared after closing, which frees the element to return to its
            // original container.
            window.Close();
            window.Content = null;
            if (container1 != null)
                container1.Child = self;
            else if (container2 != null)
                container2.Child = self;
            return b;
        }

        /// <summary>
        /// Hosts the element in the same off-screen window, pumping the dispatcher so it gets laid
        /// out and loaded, then discards the window. Exceptions while showing or pumping are
        /// swallowed, and the window is closed either way.
        /// </summary>
        public static void ForceLoadUsingWindow(this FrameworkElement self)
        {
            int targetWidth = (int)(self.ActualWidth);
            int targetHeight = (int)(self.ActualHeight);

            if (targetWidth == 0 && self is Image)
                targetWidth = (int)(self as Image).Source.Width;
            if (targetHeight == 0 && self is Image)
                targetHeight = (int)(self as Image).Source.Height;

            if (targetWidth == 0)
                targetWidth = (int)(self.Width);
            if (targetHeight == 0)
                targetHeight = (int)(self.Height);



            Window window = new Window();
            try
            {
                window.BorderThickness = new Thickness(0);
                window.Left = 10000;
                window.WindowStyle = WindowStyle.None;
                window.Width = targetWidth + 10;
                window.Height = targetHeight + 10;
                window.Content = self;
                window.ShowActivated = false;
                window.ShowInTaskbar = false;
                window.Show();

                for (int i = 0; i < 5; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    window.Dispatcher.Invoke(new Action(delegate() { }), DispatcherPriority.Background);
                }
            }
            catch (Exception ex) { }
            window.Close();
            window.Content = null;

        }
        #endregion

        #region geometry


        /// <summary>
        /// Returns false for unloaded elements. Otherwise screen is tested against GetScreenBounds,
        /// so it must use the screen coordinates that PointToScreen returns.
        /// </summary>
        public static bool ContainsMouse(this FrameworkElement p, Point screen)
        {
            if (!p.IsLoaded)
                return false;
            Rect r = p.GetScreenBounds();
            return r.Contains(screen);
        }

        public static Rect GetScreenBounds(this FrameworkElement p)
        {
            Point p1 = new Point(0, 0);
            // Before the element is loaded and arranged, the bounds sit at the origin with the
            // current actual size. PointToScreen throws when the element has no presentation
            // source, and then a Rect of 0,0 with zero size is returned.
            if (!p.IsLoaded || !p.IsArrangeValid)
                return new Rect(p1, new Size(p.ActualWidth, p.ActualHeight));
            try
            {
                p1 = p.PointToScreen(p1);
            }
            catch (Exception ex)
            {
                return default(Rect);
            }

            Rect r = new Rect(p1, new Size(p.ActualWidth, p.ActualHeight));
            return r;
        }

        #endregion

        #region Resources

        /// <summary>
        /// Finds the parent T in chain of logical parents or null if no parent is found
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <returns></returns>
        public static T FindLogicalParent<T>(this FrameworkElement child) where T : class
        {
            DependencyObject parentObject = LogicalTreeHelper.GetParent(child);
            if (parentObject == null)
                return null;
            // The search starts at the parent, so the child itself never matches. Only logical
            // parents are followed, so an ancestor that exists only in the visual tree is not
            // found.
            while (parentObject != null)
            {
                if (parentObject is T)
                    return parentObject as T;
                parentObject = LogicalTreeHelper.GetParent(parentObject);
            }
            return null;
        }

        public static bool HasLogicalParent(this FrameworkElement child, FrameworkElement parent)
        {
            // True when parent is any logical ancestor, compared by reference; an element is never
            // its own parent here.
            DependencyObject parentObject = LogicalTreeHelper.GetParent(child);
            if (parentObject == null)
                return false;
            while (parentObject != null)
            {
                if (parentObject == parent)
                    return true;
                parentObject = LogicalTreeHelper.GetParent(parentObject);
            }
            return false;

        }

        /// <summary>
        /// FindResource throws when the key is found neither in the element's resources nor in the
        /// application's. The exception becomes a lookup by name in
        /// CustomApplication.DefaultResources, or null when no Application exists. The fallback
        /// casts name to string.
        /// </summary>
        public static object TryFindResource(this FrameworkElement self, object name)
        {
            try
            {
                return self.FindResource(name);
            }
            catch (Exception ex)
            {
                if (Application.Current == null)
                    return null;
                return CustomApplication.DefaultResources.FindName((string)name);
            }
        }

        /// <summary>
        /// Searches the element's own Resources first, then those of each ancestor returned by
        /// FindLogicalAncestor, then the nearest FlowDocument, then the current application
        /// resources. The first non-null result wins.
        /// </summary>
        public static object LookupResourceName(this FrameworkElement self, object style)
        {
            for (var s = self; s != null; s = s.FindLogicalAncestor<FrameworkElement>())
            {
                
                object o = s.Resources.LookupResourceName(style);
                if (o != null)
                    return o;
            }
            {
                var flow = self.FindLogicalAncestor<FlowDocument>();
                if (flow != null)
                    return flow.LookupResourceName(style);
            }
            return CustomApplication.CurrentResources.LookupResourceName(style);
        }

        /// <summary>
        /// Looks up the current Style in the nearest FlowDocument ancestor, else in the application
        /// resources; Resources on the element and its ancestors are not searched.
        /// </summary>
        public static object LookupStyleName(this FrameworkElement self)
        {
            var flow = self.FindLogicalAncestor<FlowDocument>();
            if (flow != null)
                return flow.LookupResourceName(self.Style);
            return CustomApplication.CurrentResources.LookupResourceName(self.Style);
        }


        /// <summary>
        /// handles styling resources
        /// </summary>
        /// <param name="self"></param>
        /// <param name="d"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool ApplyPropertyValue(this FrameworkElement self, DependencyProperty d, object val)
        {
            // Tries ApplyCommonPropertyValue first. Otherwise the dependency property's name must
            // match a CLR property on the runtime type, such as a Control's FontSize, which is
            // then set by reflection after val is converted with Value.SafeGetValue. Returns false
            // when no such property exists.
            if (self.ApplyCommonPropertyValue(d, val))
                return true;
            System.Reflection.PropertyInfo pi = self.GetType().GetProperty(d.Name);
            if (pi != null)
            {
                // When val resolves to a resource name string, the style is set as a dynamic
                // resource reference, so a later change to that resource restyles the element.
                if (d == FrameworkElement.StyleProperty)
                {
                    object resname = self.LookupResourceName(val);
                    if (resname is string)
                    {
                        self.SetStyleReference(resname);
                        return true;
                    }

                }
                pi.SetValue(self, Value.SafeGetValue(pi.PropertyType, val), null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// As for a FrameworkElement; false for other elements (the caller then applies the value around them)
        /// </summary>
        public static bool ApplyPropertyValue(this UIElement self, DependencyProperty d, object val)
        {
            var fe = self as FrameworkElement;
            return fe != null && fe.ApplyPropertyValue(d, val);
        }

        // Sets a resource reference for the element style
        public static void SetStyleReference(this FrameworkElement self, object name)
        {
            object o = name;
            // A Style object is mapped back to its key in the element's own Resources; when it has
            // no key there, the Style is set directly with no reference. A null name stores
            // UnsetValue for the style, and any other name becomes a dynamic reference through
            // SetResourceReference.
            if (name is Style)
            {
                o = self.Resources.LookupResourceName(name);
                if (o == null)
                {
                    self.SetValue(FrameworkElement.StyleProperty, name);
                    return;
                }
            }
            if (name == null)
            {
                self.SetValue(FrameworkElement.StyleProperty, DependencyProperty.UnsetValue);
                return;
            }
            self.SetResourceReference(FrameworkElement.StyleProperty, o);

        }

        public static void AutoConvertContent(this FrameworkElement root)
        {
            // The loop runs over a snapshot list, so changes to the children during conversion do
            // not disturb it. Conversion runs bottom-up: descendants first, then root itself if it
            // is a StackPanel whose name starts with "AutoSplitter".
            foreach (FrameworkElement fe in root.EnumerateLogicalChildren<FrameworkElement>().ToList())
            {
                AutoConvertContent(fe);
            }
            if (root is StackPanel && root.Name.StartsWith("AutoSplitter"))
                (root as StackPanel).MorphIntoSplitter();
        }

        #endregion
    }
}
