/*
 * Extension methods on FrameworkElement that move control values to and from three stores.
 * Question answers go to a UserInputFile, keyed by extended properties. Controls whose name starts
 * with "registry" are read from and written to PersistentSettings. Controls named "sync_..." are
 * read from and written to a PropertyBag under a SyncPath. GetControlValue and SetControlValue map
 * each supported control kind to a plain value, and the bag, group, trim and typed getter helpers
 * all go through that pair. Settings and bag walks recurse over logical children, while question
 * scans use visual descendants. SetControlValue drops re-entrant calls using a per-element InLoad
 * counter.
 */
namespace BELRIDOR.AppLibrary {
	using System;
	using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;
	using System.Windows.Documents;

	using BELRIDOR.FoundationLibrary;

	/// <summary>
	/// Stateless helpers; the only shared counters touched are Command.InUpdate and each element's
	/// Custom InLoad value.
	/// </summary>
	public static class ExtensionMethods_FrameworkElement {
		/// <summary>
		/// Lazily yields visual descendants of type T whose "Question" extended property does not
		/// pass IsNull; the tree is walked only as the caller enumerates.
		/// </summary>
		public static IEnumerable<T> EnumerateQuestionControls<T>(this FrameworkElement el)
			where T : Control
		{
			foreach (T contr in el.EnumerateVisualDecendents<T>()) {
				var qa = contr.GetExtendedProperty("Question");
				if (qa.IsNull()) continue;
				yield return contr;
			}
		}
		/// <summary>
		/// Keeps question controls whose Question text equals qtest by ordinal string comparison,
		/// after Distinct drops any control yielded more than once.
		/// </summary>
		public static IEnumerable<T> EnumerateQuestionControls<T>(this FrameworkElement el, string qtest)
			where T : Control
		{
			return EnumerateQuestionControls<T>(el).Distinct().Where(e => e.GetExtendedProperty("Question") == qtest);
		}

		/// <summary>
		/// Walks every visual descendant Control and writes each question control's answer to file,
		/// keyed by its QuestionIndex, Question and Name extended properties. Controls without a
		/// Question are skipped before the type checks, so only question controls can reach the
		/// NotSupportedException at the end.
		/// </summary>
		public static void SaveInput(this FrameworkElement el, UserInputFile file)
		{
			foreach (var c in el.EnumerateVisualDecendents<Control>()) {
				var qs = c.GetExtendedProperty("Question");
				var index = c.GetExtendedPropertyInt("QuestionIndex");
				var nam = c.GetExtendedProperty("Name");
				var val = c.GetExtendedProperty("Value");
                if (qs.IsNull()) continue;
				// Only the checked radio button writes, so the question receives the Value of the
				// checked member; unchecked members write nothing.
				if (c is RadioButton) {
					if ((c as RadioButton).IsChecked.IsTrue()) {
						file.Set(index, qs, nam, val);
					}
				} else if (c is CheckBox) {
					// Several checkboxes sharing one Question form a multi-answer question, stored
					// as a StringList of the checked members' values rather than as separate
					// true/false entries.
					var chks = el.EnumerateQuestionControls<CheckBox>(qs).ToList();
					if (chks.Count > 1) {
						{
                            // Only the first checkbox of the group writes the list, so later
                            // members of the same group add nothing. Set is called after each
                            // member with the list built so far, so the last call holds every
                            // checked value. A member with no Value uses its Content as a string,
                            // or "novalue".
                            if (chks.First() == c) {
                                var x = new StringList();
                                foreach (var chk in chks) {
                                    var bval = chk.GetExtendedProperty("Value");
                                    if (bval.IsNull()) bval = Value.GetStringValue(chk.Content, "novalue");
                                    if (chk.IsChecked.IsTrue()) x.AddUnique(bval);
                                    file.Set(index, qs, nam, x);
                                }
                            }
						}
					} else {
						// A lone checkbox maps its three states to "true", "false", and "" for the
						// indeterminate (null) state.
						if ((c as CheckBox).IsChecked.IsTrue()) val = "true";
						else if ((c as CheckBox).IsChecked.IsFalse()) val = "false";
						else val = "";
						file.Set(index, qs, nam, val);
					}
				} else if (c is TextBox) {
					val = (c as TextBox).Text;
					file.Set(index, qs, nam, val);
				} else if (c is Slider) {
					// The slider's double is stored in its string form.
					val = Value.GetStringValue((c as Slider).Value);
					file.Set(index, qs, nam, val);
				} else if (c is ComboBox) {
					// Stores the selected ComboBoxItem's Value extended property, or its Content
					// as a string when Value passes IsNull. The result is "" when nothing is
					// selected or the selection is not a ComboBoxItem.
					val = "";
					var cci = (c as ComboBox).SelectedItem as ComboBoxItem;
					if (cci != null) {
						val = cci.GetExtendedProperty("Value");
						if (val.IsNull()) val = Value.GetStringValue(cci.Content);
					}
					file.Set(index, qs, nam, val);
				} else if (c is ListBox) {
					var cc = c as ListBox;
					// Single mode follows the ComboBox rule. Any other mode collects every
					// selected ListBoxItem's value into a StringList, keeps duplicates and skips
					// selections that are not ListBoxItems.
					if (cc.SelectionMode == SelectionMode.Single) {
						val = "";
						var lbi = cc.SelectedItem as ListBoxItem;
						{
							if (lbi != null) {
								val = lbi.GetExtendedProperty("Value");
								if (val.IsNull()) val = Value.GetStringValue(lbi.Content);
							} 
						}
						file.Set(index, qs, nam, val);
					} else {
						var x = new StringList();
						foreach (var qq in cc.SelectedItems) {
							var lbi = qq as ListBoxItem;
							if (lbi != null) {
								val = lbi.GetExtendedProperty("Value");
								if (val.IsNull()) val = Value.GetStringValue(lbi.Content);
								x.Add(val);
							}
						}
						file.Set(index, qs, nam, x);
					}
				} else if (c is ScrollViewer) {
					// These container and item controls can carry a Question yet hold no answer of
					// their own, so they are passed over rather than thrown on.
					continue; // do nothing
				} else if (c is ListBoxItem) {
					continue; // do nothing
				} else if (c is ComboBoxItem) {
					continue; // do nothing
				} else {
					// Any other control type carrying a Question stops the whole save.
					throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// Binds prop to sourcepath on the given source object, one way from source to target, and
		/// returns the expression that SetBinding produced.
		/// </summary>
		public static BindingExpressionBase SetOneWayFromSourceBinding(this FrameworkElement c, DependencyProperty prop, DependencyObject source, string sourcepath)
		{
			var bind = new Binding(sourcepath); 
			bind.Source = source;
			bind.Mode = BindingMode.OneWay;
			return c.SetBinding(prop, bind);
		}


		/// <summary>
		/// Thickness is a struct, so it is copied, changed and assigned back. The bottom side is
		/// replaced by x rather than increased: a margin of 4 becomes x, not 4 + x.
		/// </summary>
		public static void AddBottomMargin(this FrameworkElement root, double x)
		{
			var m = root.Margin;
			m.Bottom = x;
			root.Margin = m;
		}
		/// <summary>
		/// Replaces the left margin with x; see AddBottomMargin.
		/// </summary>
		public static void AddLeftMargin(this FrameworkElement root, double x)
		{
			var m = root.Margin;
			m.Left = x;
			root.Margin = m;
		}
		/// <summary>
		/// Replaces the right margin with x; see AddBottomMargin.
		/// </summary>
		public static void AddRightMargin(this FrameworkElement root, double x)
		{
			var m = root.Margin;
			m.Right = x;
			root.Margin = m;
		}
		/// <summary>
		/// Replaces the top margin with x; private to this class.
		/// </summary>
		static void AddTopMargin(this FrameworkElement root, double x)
		{
			var m = root.Margin;
			m.Top = x;
			root.Margin = m;
		}


		/// <summary>
		/// Returns Name when it starts with "registry". Otherwise it returns Tag if that is a
		/// string starting with "registry", and falls back to Name.
		/// </summary>
		static string GetRegistryName(this FrameworkElement root)
		{
			var registryName = root.Name;
			if (!registryName.StartsWith("registry"))
			{
				if ((root.Tag is string) && (root.Tag as string).StartsWith("registry"))
				{
					registryName = root.Tag as string;
				}
			}
			return registryName;
		}
		/// <summary>
		/// The registry name's prefix selects the behaviour, and the key is everything after the
		/// first underscore. For "registry_true_ShowGrid" the first '_' is at index 8, so key is
		/// "true_ShowGrid" and the value key is "ItemValues/true_ShowGrid". A name with no
		/// underscore gives IndexOf -1, so the whole name becomes the key. SaveSettings1 derives
		/// keys the same way, so the two stay paired.
		/// </summary>
		static void LoadSettings1(this FrameworkElement root, PersistentSettings settings)
		{
			var registryName = GetRegistryName(root);
			object defValue = null;
			if (root is Control) defValue = Custom.GetDefaultValue(root as Control);
			bool isList = registryName.StartsWith("registry_all") || registryName.StartsWith("registry_items");
			bool isTrue = registryName.StartsWith("registry_true");
			bool isFalse= registryName.StartsWith("registry_false");
			bool isFirst= registryName.StartsWith("registry_first");
			// isValue holds for every name beginning "registry_", which covers all the other
			// prefixes tested, so list names also restore a value.
			bool isValue = registryName.StartsWith("registry_value") || registryName.StartsWith("registry_") || isFirst || isTrue || isFalse || registryName.StartsWith("registry_all");
			int uscore = registryName.IndexOf('_');
            var key = registryName.Substring(uscore + 1);
            var skey = "ItemValues/" + key;
			var lkey = "ItemLists/" + key;
			// A stored list replaces the items only of an editable ComboBox with no ItemsSource;
			// other items controls keep their items.
			if (isList) {
				var cb = root as ComboBox;
				if (cb != null && cb.ItemsSource == null && cb.IsEditable)
				{
					var lst = settings.GetStringList(lkey);
					cb.Items.Clear();
					foreach (var l in lst) {
						cb.Items.Add(l);
					}
				}
			}
			// Resolution order: the stored string, then "true" or "false" for those prefixes, then
			// the Custom default value for Controls. v may still be null after all three.
			if (isValue) {
				object v = settings.GetString(skey, null);
				if (v == null && isTrue) {
					v = "true";
				} 
				if (v == null && isFalse) {
					v = "false";
				} 
				if (v == null) {
					v = defValue;
				}
				// The current text is passed as the fallback for GetStringValue.
				if (root is TextBox) {
					var c = root as TextBox;
					c.Text = v.GetStringValue(c.Text);
				} else if (root is ToggleButton) {
					var c = root as ToggleButton;
					if (v == null && c.IsThreeState) c.IsChecked = null;
					else {
						if (v == null) v = c.IsChecked.IsTrue();
						c.IsChecked = v.GetBoolValue();
					}
				} else if (root is Expander) {
					var c = root as Expander;
					if (v == null) v = c.IsExpanded;
					c.IsExpanded = v.GetBoolValue();
				} else if (root is Selector) {
					var c = root as Selector;
					if (v == null) {
						if (isFirst && c.Items.Count > 0) c.SelectedIndex = 0;
						else c.SelectedItem = null;
					}
					else {
						foreach (var di in c.Items) {  
							var lbi = di as ListBoxItem;
							if (lbi != null) {
								if (lbi.Tag.EqualStringValue(v)) {
									c.SelectedItem = di;
									break;
								}
							}
							var uiv = di as UIValue;
							if (uiv != null) {
								if (uiv.EqualsValue(v)) {
									c.SelectedItem = di;
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first over logical children: each element is loaded before its children, and only
		/// elements whose Name starts with "registry" are read.
		/// </summary>
		public static void LoadSettingsTree(this FrameworkElement root, PersistentSettings settings)
		{
			if (root.Name != null) {
				if (root.Name.StartsWith("registry")) {
					LoadSettings1(root, settings);
				}
			}
			foreach (var chi in root.EnumerateLogicalChildren<FrameworkElement>()) {
				if (chi == null) continue;
				LoadSettingsTree(chi, settings);
			}
		}

		/// <summary>
		/// Mirrors LoadSettings1 with the same key derivation. A ToggleButton stores its nullable
		/// IsChecked, and a TextBox stores null when its text passes IsNull. A Selector stores its
		/// selected item's string form. List names also store every string item of any ItemsControl
		/// under "ItemLists/" plus the key, and non-string items are left out.
		/// </summary>
		static void SaveSettings1(this FrameworkElement root, PersistentSettings settings)
		{
			var registryName = GetRegistryName(root);
			bool isFirst = registryName.StartsWith("registry_first");
			bool isList = registryName.StartsWith("registry_all") || registryName.StartsWith("registry_items");
			bool isValue = registryName.StartsWith("registry_value") || registryName.StartsWith("registry_") || isFirst || registryName.StartsWith("registry_true") || registryName.StartsWith("registry_false") || registryName.StartsWith("registry_all");
			var uscore = registryName.IndexOf('_');
			var key= registryName.Substring(uscore + 1);
			var skey = "ItemValues/" + key;
			var lkey = "ItemLists/" + key;
			if (isValue) {
				var expander = root as Expander;
				if (expander != null) {
					settings.Set(skey, expander.IsExpanded);
				}
				var tgb = root as ToggleButton;
				if (tgb != null) {
					settings.Set(skey, tgb.IsChecked);
				}
				var textbox= root as TextBox;
				if (textbox != null) {
                    if (textbox.Text.IsNull()) {
						settings.Set(skey, (object)null);
                    } else settings.Set(skey, textbox.Text);
				}
				var selector = root as Selector;
				if (selector != null) {
					settings.Set(skey, selector.SelectedItem.GetStringValue());
				}
			}
			if (isList) {
				var cb = root as ComboBox;
				var itctl = root as ItemsControl;
				if (itctl != null) {
					var lst = new StringList();
					foreach(var d in itctl.Items) {
						if (d is string) {
							lst.Add(d as String);
						}
					}
					settings.Set(lkey, lst);
 				}
			}
		}
		/// <summary>
		/// Same traversal order as LoadSettingsTree, writing instead of reading.
		/// </summary>
		public static void SaveSettingsTree(this FrameworkElement root, PersistentSettings settings)
		{
			if (root.Name.StartsWith("registry")) {
				SaveSettings1(root, settings);
			}
			foreach (var chi in root.EnumerateLogicalChildren<FrameworkElement>()) {
				if (chi == null) continue;
				SaveSettingsTree(chi, settings);
			}
		}

		/// <summary>
		/// Only queues an empty callback and returns at once; the caller does not wait for it to
		/// run.
		/// </summary>
		public static void WaitForRender(this FrameworkElement el)
		{
			// this is sort of a cheat. We basically just dispatch something
			// default action is quite low
			el.Dispatcher.BeginInvoke(() => { });
		}

        /// <summary>
        /// A delay of zero or less queues a on the dispatcher. Otherwise a one-shot DispatcherTimer
        /// fires once after the interval, so 250 gives a TimeSpan of 250 ms. The timer is stopped
        /// before a runs, so it cannot tick again even if a throws.
        /// </summary>
        public static void DelayAction(this FrameworkElement el, Action a, int milliseconds)
        {
            if (milliseconds <= 0)
                el.Dispatcher.BeginInvoke(a);
            else
            {
                var timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);
                timer.Tick += (s, ee) => {
                    timer.Stop();
                    a();
                };
                timer.Start();
            }
        }

		public static void WithWaitCursor(this FrameworkElement el, Action a) {
			a();
		}

        /// <summary>
        /// Equivalent to a zero delay: a is queued on the dispatcher, not run inline.
        /// </summary>
        public static void DelayAction(this FrameworkElement el, Action a)
        {
            DelayAction(el, a, 0);
        }


		/// <summary>
		/// Builds a path from a "sync_" name, with underscores becoming slashes. For example,
		/// "sync_Page_Title" becomes "Page_Title" after Substring(5), then "Page/Title". A null
		/// Name or one without the prefix gives null.
		/// </summary>
		public static SyncPath GetSyncPath(this FrameworkElement root) {
			if (root.Name == null) return null;
			if (!root.Name.StartsWith("sync_")) return null;
			var s = root.Name.Substring(5);
			s = s.Replace('_', '/');
			var x = new SyncPath(s);
			return x;
		}

		/// <summary>
		/// Convenience overload that collects every synced value of the tree into a new bag.
		/// </summary>
		public static PropertyBag SaveToBag(this FrameworkElement self) {
			var pb = new PropertyBag();
            self.SaveToBag(pb);
			return pb;
		}

		/// <summary>
		/// Each element with a sync path writes its current value. Parents are written before
		/// children, so a later element with the same path overwrites an earlier one.
		/// </summary>
		public static void SaveToBag(this FrameworkElement root, PropertyBag propHolder) {
			var syncPath = root.GetSyncPath();
			if (syncPath != null) {
				root.SaveToBag1(syncPath, propHolder);
			}
			foreach (var chi in root.EnumerateLogicalChildren<FrameworkElement>()) {
				if (chi == null) continue;
				SaveToBag(chi, propHolder);
			}
		}

        /// <summary>
        /// Lazily yields logical descendants whose name gives a sync path.
        /// </summary>
        public static IEnumerable<FrameworkElement> EnumerateSyncableElements(this FrameworkElement root) {
            foreach (var chi in root.EnumerateLogicalDecendents<FrameworkElement>()) {
                var syncpath = chi.GetSyncPath();
                if (syncpath == null) continue;
                yield return chi;
            }
        }


		/// <summary>
		/// Same traversal as SaveToBag. Each synced element is filled from the bag and also bound
		/// to it.
		/// </summary>
		public static void LoadFromBag(this FrameworkElement root, PropertyBag propHolder) {
			var syncPath = root.GetSyncPath();
			if (syncPath != null) {
				root.LoadFromBag1(syncPath, propHolder);
			}
			foreach (var chi in root.EnumerateLogicalChildren<FrameworkElement>()) {
				if (chi == null) continue;
				LoadFromBag(chi, propHolder);
			}
		}
		/// <summary>
		/// GetControlValue throws NotImplementedException for control kinds it does not handle, so
		/// that exception passes straight up through the bag walk.
		/// </summary>
		public static void SaveToBag1(this FrameworkElement root, SyncPath path, PropertyBag propHolder) {
			object val = root.GetControlValue();
			propHolder[path] = val;
		}
		/// <summary>
		/// A path missing from the bag yields null, which is still applied to the control before
		/// the binding is added.
		/// </summary>
		public static void LoadFromBag1(this FrameworkElement root, SyncPath path, PropertyBag propHolder) {
			object val;
			val = propHolder.GetProperty(path, null);
			root.SetControlValue(val);
			propHolder.AddBinding(path, root, val3 => root.SetControlValue(val3)); // do this to keep another update and do a binding
		}

		/// <summary>
		/// Writes value only when the control is empty, meaning null or a string passing IsNull,
		/// and it does so without raising Command handling. It returns the value read back, which
		/// may differ in type. For example, an empty TextBox given 5 shows "5" and returns the
		/// string "5".
		/// </summary>
		public static object AssureInitialControlValue(this FrameworkElement el, object value) {
			var existing = el.GetControlValue(); 
			if (existing == null || (existing is string && (existing as string).IsNull()))
			{
				el.SetControlValueWithoutTrigger(value);
			}
			return el.GetControlValue();
		}

		/// <summary>
		/// A value that already is an IUrl is returned as is. Otherwise its string form becomes a
		/// Url, and an empty string gives null.
		/// </summary>
		public static IUrl GetControlUrl(this FrameworkElement self) {
			var val = self.GetControlValue();
			if (val is IUrl) return val as IUrl;
			var s = Value.GetStringValue(self.GetControlValue(), (string)null);
			if (s.IsNull()) return null; else return new Url(s);
		}
		/// <summary>
		/// Reads the control value as a string and splits it with the given parse method; the
		/// overload below splits on newlines.
		/// </summary>
		public static StringList GetControlStringList(this FrameworkElement self, StringParseMethod m) {
			var s = Value.GetStringValue(self.GetControlValue(), (string)null);
			return new StringList(s, m);
		}
		public static StringList GetControlStringList(this FrameworkElement self) {
			return self.GetControlStringList(StringParseMethod.Newlines);
        }
        public static string GetControlString(this FrameworkElement self) {
            return Value.GetStringValue(self.GetControlValue(), (string)null);
        }
        public static bool GetControlBool(this FrameworkElement self) {
            return Value.GetBoolValue(self.GetControlValue(), false);
		}
        public static bool GetControlBool(this FrameworkElement self, bool def) {
            return Value.GetBoolValue(self.GetControlValue(), def);
		}
        public static int GetControlInt(this FrameworkElement self, int def) {
            return Value.GetIntValue(self.GetControlValue(), def);
		}
        public static double GetControlDouble(this FrameworkElement self, double def) {
            return Value.GetDoubleValue(self.GetControlValue(), def);
		}
		public static string GetControlString(this FrameworkElement self, string def) {
			return Value.GetStringValue(self.GetControlValue(), def);
        }
		/// <summary>
		/// null, MultiplePropertyValue and UnsetValue return defvalue, but a value of another type
		/// returns default(T) instead. For example, T=int with defvalue 7 on a TextBox showing "3"
		/// returns 0, because "3" is a string.
		/// </summary>
		public static T GetControlValue<T>(this FrameworkElement c, T defvalue) {
			var existing = c.GetControlValue();
			if (existing == null || existing is MultiplePropertyValue || existing == DependencyProperty.UnsetValue) return defvalue;
			else if (!(existing is T)) {
				return default(T);
			}
			return (T)existing;
        }
		/// <summary>
		/// An enum value is returned directly. Anything else is parsed case-insensitively from its
		/// string form, and a failed parse gives default(T) rather than throwing.
		/// </summary>
		public static T GetControlEnum<T>(this FrameworkElement self)
			where T : struct
		{
			var val = self.GetControlValue();
			if (val is T) return (T)val;
			if (val == null || val is MultiplePropertyValue || val == DependencyProperty.UnsetValue) return default(T);
			try{
				var v = Enum.Parse(typeof(T), Value.GetStringValue(val), true);
				return (T)v;
			}catch(Exception){
				return default(T);
			}
		}
		/// <summary>
		/// The order of checks decides the result. ISyncValueHolder is used only when the element
		/// also has a sync name, then IValueHolder, then ISelector. ComboBox must come before
		/// Selector because it derives from it. ToggleButton returns a nullable bool and covers
		/// checkboxes and radio buttons. An unsupported kind throws.
		/// </summary>
		public static object GetControlValue(this FrameworkElement c)
		{
            var svh = c as ISyncValueHolder;
            if (svh != null) {
			    var syncPath = c.GetSyncPath();
                if (syncPath != null) {
                    return svh.SyncValue;
                }
            }
			var vh = c as IValueHolder;
			if (vh != null) {
				return vh.SyncValue;
			}
			var sel = c as ISelector;
			if (sel != null) {
				return sel.SelectedValue;
			}
			// An item is turned into a value in this order: a UIValue gives its Value, a
			// ListBoxItem or ComboBoxItem gives its non-null Tag, and an ITagValueHolder gives its
			// Tag. Any other item, or null, is returned itself.
			if (c is ComboBox) {
				var cc = c as ComboBox;
				var cbi = cc.SelectedItem;
				if (cbi != null) {
					if (cbi is UIValue) return (cbi as UIValue).Value;
					else if (cbi is ListBoxItem && (cbi as ListBoxItem).Tag != null) return (cbi as ListBoxItem).Tag;
					else if (cbi is ComboBoxItem && (cbi as ComboBoxItem).Tag != null) return (cbi as ComboBoxItem).Tag;
					else if (cbi is ITagValueHolder) return (cbi as ITagValueHolder).Tag;
					else return cbi;
				} else return cbi;
			}
			if (c is Selector) {
				var cc = c as Selector;
				var cbi = cc.SelectedItem;
				if (cbi is UIValue) return (cbi as UIValue).Value;
				else if (cbi is ListBoxItem && (cbi as ListBoxItem).Tag != null) return (cbi as ListBoxItem).Tag;
				else if (cbi is ComboBoxItem && (cbi as ComboBoxItem).Tag != null) return (cbi as ComboBoxItem).Tag;
				else if (cbi is ITagValueHolder) return (cbi as ITagValueHolder).Tag;
				else return cbi;
			}
			// Empty text reads as null, so a blank box and a cleared one look the same to callers.
			if (c is TextBox) {
				var ctb = c as TextBox;
				if (ctb.Text.IsNull()) return null; else return ctb.Text;
			}
			if (c is PasswordBox) {
				var ctb = c as PasswordBox;
				if (ctb.Password.IsNull()) return null; else return ctb.Password;
			}
			if (c is Label) {
				var ctb = c as Label;
				return ctb.Content;
			}
			if (c is ToggleButton) {
				var ctb = c as ToggleButton;
				return ctb.IsChecked;
			}
			if (c is Slider) {
				var ctb = c as Slider;
				return ctb.Value;
			}
			if (c is TextBlock) {
				var ctb = c as TextBlock;
				if (ctb.Text.IsNull()) return null; else return ctb.Text;
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// Gets a user friendly name based on the name of this part
		/// </summary>
		public static string GetUIName(this FrameworkElement el) {
			// Priority: a Custom UI name, then the sync path's last segment in UI form, then a
			// name without its "_m" prefix, then the last underscore-separated part. For example,
			// "_mTitle" gives "Title" and "registry_value_Width" gives "Width".
			var doCustom = Custom.GetUIName(el);
			if (!doCustom.IsNull()) {
				return doCustom;
			}
			var info = el.GetSyncPath();
			if (info != null) {
				var s = info.Last;
				return s.CamelToUIString();
			} else if (el.Name.StartsWith("_m")) {
				return (el.Name.Substring(2));
			} else {
				if (el.Name.Contains("_")) {
					var ss = el.Name.Split('_');
					if (ss.Length > 1) {
						return ss[ss.Length - 1];
					}
				}
				return (el.Name);
			}
		}

		/// <summary>
		/// Sets the control value without triggering any result. Used when initializing
		/// </summary>
		public static void SetControlValueWithoutTrigger(this FrameworkElement c, object value) {
			// The increment sits inside the try, so the finally always balances it; nested calls
			// stack the counter.
			try {
				Command.InUpdate++;
				c.SetControlValue(value);
			} finally {
				Command.InUpdate--;
			}
		}
		/// <summary>
		/// While this element's InLoad counter is above zero, further sets on it are ignored, so a
		/// change handler that sets the same control again is dropped. The counter is restored to
		/// its earlier value rather than decremented, so it stays correct even if SetControlValue1
		/// throws.
		/// </summary>
		public static void SetControlValue(this FrameworkElement c, object value) {
			if (Custom.GetInLoad(c) > 0) {
				// this triggers a !!!functional!!! update to the value.
				// but this update coming in (for whatever reason) messes
				// up the functional version if a message caused an operation.
				// so this kludge is to prevent that
			} else {
				var num = Custom.GetInLoad(c);
				try {
					Custom.SetInLoad(c, num + 1);
					c.SetControlValue1(value);
				} finally {
					Custom.SetInLoad(c, num);
				}
			}
		}
		/// <summary>
		/// Uses the same dispatch order as GetControlValue, so a value read from a control and
		/// written back lands in the same place.
		/// </summary>
		public static void SetControlValue1(this FrameworkElement c, object value) {
            var syncele = c as ISyncValueHolder;
            if (syncele != null) {
			    var syncPath = c.GetSyncPath();
			    if (syncPath != null) {
                    syncele.SyncValue = value;
                    return;
                }
            }
            var vh = c as IValueHolder;
            if (vh != null) {
				vh.SyncValue = value;
			} else {
				var sel = c as ISelector;
				if (sel != null) {
					sel.SelectedValue = value;
				} else {
					// An editable ComboBox turns a NaN double into null. The first pass matches
					// items exactly with object.Equals on Tag and UIValue.Equals, and UnsetValue
					// picks an untagged ComboBoxItem. A second pass tries EqualNoCaseStringValue
					// on Tags. With no match, auto-add takes the value if enabled; otherwise the
					// value itself becomes SelectedItem, or the selection is cleared for
					// UnsetValue.
					if (c is ComboBox) {
						var cc = c as ComboBox;
						if ((cc.Name.StartsWith("registry_all") || cc.Name.StartsWith("registry_items")) && cc.IsEditable) {
							cc.SaveItem();
						}
						if (cc.IsEditable) {
							if ((value is double) && ((double)value).IsNaN()) value = null; // user could not types so the value is blank
						}
						foreach (var cbi in cc.Items) {
							var tg = cbi as ITagValueHolder;
							if (tg != null) {
								if (object.Equals(tg.Tag, value)) {
									cc.SelectedItem = tg;
									return;
								}
							}
							var cci = cbi as ComboBoxItem;
							if (cci != null) {
								if (object.Equals(cci.Tag, value)) {
									cc.SelectedItem = cci;
									return;
								}
								if (value == DependencyProperty.UnsetValue && cci.Tag == null) {
									cc.SelectedItem = cci;
									return;
								}
							}
							{
							    var uiv = cbi as UIValue;
							    if (uiv != null) {
								    if (uiv.Equals(value)) {
									    cc.SelectedItem = uiv;
									    return;
								    }
							    }
                            }
						}
						foreach (var cbi in cc.Items)
						{
							var tg = cbi as ITagValueHolder;
							if (tg != null)
							{
								if (tg.Tag.EqualNoCaseStringValue(value))
								{
									cc.SelectedItem = tg;
									return;
								}
							}
							var cci = cbi as ComboBoxItem;
							if (cci != null)
							{
								if (cci.Tag.EqualNoCaseStringValue(value))
								{
									cc.SelectedItem = cci;
									return;
								}
							}
						}
						if (Custom.GetEnableAutoAdd(cc)) {
							cc.SetAddValue(value);
						} else {
							if (value == DependencyProperty.UnsetValue) cc.SelectedItem = null;
							else cc.SelectedItem = value;
						}
					} else if (c is Selector) {
						var cc = c as Selector;
						foreach (var cbi in cc.Items)
						{
							var tg = cbi as ITagValueHolder;
							if (tg != null) {
								if (object.Equals(tg.Tag, value)) {
									cc.SelectedItem = tg;
									return;
								}
							}
							var cci = cbi as ComboBoxItem;
							if (cci != null) {
								if (object.Equals(cci.Tag, value)) {
									cc.SelectedItem = cci;
									return;
								}
							}
							var lbi = cbi as ListBoxItem;
							if (lbi != null) {
								if (object.Equals(lbi.Tag, value)) {
									cc.SelectedItem = lbi;
									return;
								}
							}
							var uiv = cbi as UIValue;
							if (uiv != null) {
								if (uiv.Equals(value)) {
									cc.SelectedItem = uiv;
									return;
								}
							}
						}
						foreach (var cbi in cc.Items)
						{
							var tg = cbi as ITagValueHolder;
							if (tg != null)
							{
								if (tg.Tag.EqualNoCaseStringValue(value))
								{
									cc.SelectedItem = tg;
									return;
								}
							}
							var cci = cbi as ComboBoxItem;
							if (cci != null)
							{
								if (cci.Tag.EqualNoCaseStringValue(value))
								{
									cc.SelectedItem = cci;
									return;
								}
							}
							var lbi = cbi as ListBoxItem;
							if (lbi != null)
							{
								if (lbi.Tag.EqualNoCaseStringValue(value))
								{
									cc.SelectedItem = lbi;
									return;
								}
							}
						}
						cc.SelectedItem = value;
						if (value != null && cc.SelectedItem == null)
						{
							foreach (var cbi in cc.Items)
							{
								if (cbi.EqualNoCaseStringValue(value))
								{
									cc.SelectedItem = cbi;
									return;
								}
							}
						}
						if (Custom.GetEnableAutoAdd(cc)) {
							cc.SetAddValue(value);
						}
					} else if (c is TextBox) {
						var ctb = c as TextBox;
						if ((value is double) && ((double)value).IsNaN()) value = null; // user could not types so the value is blank
						if (value is MultiplePropertyValue) {
							var txt = Custom.GetUIMultipleValueText(ctb);
							if (txt != null) {
								ctb.Text = txt;
								return;
							}
							if (ctb.IsReadOnly) {
								ctb.Text = "";
								return;
							}
						}
						if (value == DependencyProperty.UnsetValue) {
							ctb.Text = "";
                        } else {
                            if (value is StringList) ctb.Text = (value as StringList).ToString(StringParseMethod.Newlines);
                            else ctb.Text = Value.GetStringValue(value);
                        }
					} else if (c is PasswordBox) {
						var ctb = c as PasswordBox;
						if ((value is double) && ((double)value).IsNaN()) value = null; // user could not types so the value is blank
						if (value is MultiplePropertyValue) {
							var txt = Custom.GetUIMultipleValueText(ctb);
							if (txt != null) {
								ctb.Password = txt;
								return;
							}
						}
						if (value == DependencyProperty.UnsetValue) ctb.Password = ""; 
                        else{
                            if (value is StringList) ctb.Password = (value as StringList).ToString(StringParseMethod.Newlines);
                            else ctb.Password = Value.GetStringValue(value);
                        }
					} else if (c is Label) {
						var ctb = c as Label;
						// A multiple value sets Content to the custom text even when that text is
						// null.
						if (value is MultiplePropertyValue) {
							var txt = Custom.GetUIMultipleValueText(ctb);
							if (txt != null) {
								ctb.Content = txt;
							} else ctb.Content = txt;
							return;
						}
						if (value == DependencyProperty.UnsetValue) ctb.Content = "";
						else ctb.Content = value.GetStringValue();
					} else if (c is ToggleButton) {
						var ctb = c as ToggleButton;
						if (value == DependencyProperty.UnsetValue) ctb.IsChecked = null;
						else ctb.IsChecked = value.Get3StateValue();
					} else if (c is Slider) {
						var ctb = c as Slider;
						if (value == DependencyProperty.UnsetValue) ctb.Value = ctb.Minimum;
						else ctb.Value = value.GetDoubleValue(ctb.Minimum);
					} else if (c is TextBlock) {
						var ctb = c as TextBlock;
						if (value == DependencyProperty.UnsetValue) ctb.Text = "";
						else {
							var bb = value.GetStringValue("");
							ctb.Text = bb;
						}
					} else {
						// Element kinds not handled above throw.
						throw new NotImplementedException();
					}
				}
			}
		}

        /// <summary>
        /// Acts only on TextBoxes and writes only when trimming changed the text. The write goes
        /// through SetControlValue, so its re-entry guard applies.
        /// </summary>
        public static void TrimInput(this FrameworkElement el) {
            if (el is TextBox) {
                var val = el.GetControlString();
                if (val.IsNull()) return;
                var v2 = val.Trim();
                if (val != v2) el.SetControlValue(val.Trim());
            }
        }

		/// <summary>
		/// Yields each non-empty GroupName once, in first-seen order; the dictionary serves only as
		/// a set of names already seen.
		/// </summary>
		public static IEnumerable<string> EnumerateGroupNames(this FrameworkElement root)
		{
			var names = new Dictionary<string, RadioButton>();
			foreach (var rb in root.EnumerateLogicalDecendents<RadioButton>()) {
				if (rb.GroupName.IsNull()) continue;
				if (names.ContainsKey(rb.GroupName)) continue;
				names[rb.GroupName] = rb;
				yield return rb.GroupName;
			}
		}
		/// <summary>
		/// Group names match by exact, case-sensitive comparison.
		/// </summary>
		public static IEnumerable<RadioButton> EnumerateGroupMembers(this FrameworkElement root, string grpName) {
			foreach (var rb in root.EnumerateLogicalDecendents<RadioButton>()) {
				if (rb.GroupName != grpName) continue;
				yield return rb;
			}
		}
		/// <summary>
		/// Returns the item value of the first checked member, or null when none is checked.
		/// </summary>
		public static object GetGroupValue(this FrameworkElement root, string grpName)
		{
			foreach (var rb in root.EnumerateGroupMembers(grpName)) 
			{
				if (rb.IsChecked.IsTrue()) {
					return rb.GetGroupItemValue();
				}
			}
			return null;
		}
		/// <summary>
		/// Every member is checked exactly when its item value equals x as a string, so an x that
		/// matches nothing unchecks the whole group.
		/// </summary>
		public static void SetGroupValue(this FrameworkElement root, string grpName, object x)
		{
			foreach (var rb in root.EnumerateGroupMembers(grpName)) {
				rb.IsChecked = rb.GetGroupItemValue().EqualStringValue(x);
			}
		}
		/// <summary>
		/// The test is against null, not IsNull, so an empty Value string is returned rather than
		/// falling back to Name.
		/// </summary>
		public static object GetGroupItemValue(this FrameworkElement c) {
			var val = c.GetExtendedProperty("Value");
			if (val != null) return val; else return c.Name;
		}


		// for debugging (Don't use in actual programs)
		public static void ShowAlert(this FrameworkElement self, string fmt, params object[] args) {
			// The text is shown with wrapping in a fixed 250 by 100 ChildWindow.
			var txt = string.Format(fmt, args);
			var cw = new ChildWindow();
			cw.Width = 250;
			cw.Height = 100;
			var tb = new TextBlock();		
			tb.TextWrapping = TextWrapping.Wrap;
			var run = new Run();
			run.Text = txt;
			tb.Inlines.Add(run);
			cw.Content = tb;
			cw.Show();
		}
	}

}
