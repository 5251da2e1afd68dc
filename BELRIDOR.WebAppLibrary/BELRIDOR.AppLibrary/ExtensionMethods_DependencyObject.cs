/*
 * Extension methods on WPF DependencyObject that keep named string values inside an element's Tag
 * as a serialized CustomStringDictionary, and walk the logical and visual trees. Each read parses
 * the Tag afresh and converts the string to an enum, list, bool, int or ConditionList.
 * SetExtendedProperty parses, edits and writes back the whole dictionary, and nulls the Tag once
 * the dictionary is empty. GetExtendedStylableProperty falls back to a lookup on the element's
 * Style. Ancestor helpers climb through GetSafeVisualParent, visual descendants come from
 * VisualTreeHelper, and logical descendants recurse over EnumerateLogicalChildren.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System;

namespace BELRIDOR.AppLibrary
{
	public static class ExtensionMethods_DependencyObject
	{
		/// <summary>
		/// A value in the Tag wins; the Style is consulted only when the Tag lookup gives null.
		/// Elements that are neither FrameworkContentElement nor FrameworkElement throw.
		/// </summary>
		public static string GetExtendedStylableProperty(this DependencyObject self, string name)
		{
			string val = GetExtendedProperty(self, name);
			if (val != null) return val;
			if (self is FrameworkContentElement) val = (self as FrameworkContentElement).Style.GetExtendedProperty(name);
			else if (self is FrameworkElement) val = (self as FrameworkElement).Style.GetExtendedProperty(name);
			else throw new NotImplementedException();
			return val;
		}

		public static string GetExtendedProperty(this DependencyObject self, string name)
		{
			string tag = null;
			if (self is FrameworkContentElement) tag = (self as FrameworkContentElement).Tag as string;
			else if (self is FrameworkElement) tag = (self as FrameworkElement).Tag as string;
			else throw new NotImplementedException();
			// A Tag holding the literal text "{x:Null}" is treated as empty before the null check.
			if (tag == "{x:Null}") tag = "";
			if (tag.IsNull()) return null;
			CustomStringDictionary d = new CustomStringDictionary(tag);
			// A key that is absent yields null, the default passed to GetString.
			return d.GetString(name, null);
		}
		public static void SetExtendedProperty(this DependencyObject self, string name, object val)
		{
			// UnsetValue is treated like null, so it removes the entry.
			if (val == DependencyProperty.UnsetValue) val = null;

			string tag = null;
			if (self is FrameworkContentElement) tag = (self as FrameworkContentElement).Tag as string;
			else if (self is FrameworkElement) tag = (self as FrameworkElement).Tag as string;
			else throw new NotImplementedException();
			if (tag == "{x:Null}") tag = "";
			// With no stored tag and nothing to set, the Tag is left untouched and nothing is
			// written.
			if (tag.IsNull() && val == null)
				return;
			CustomStringDictionary d = new CustomStringDictionary(tag);
			// The value becomes a string with "" as fallback; a result that IsNull removes the
			// key, otherwise the key is added or overwritten.
			string s = val.GetStringValue("");
			if (s.IsNull()) d.Remove(name); else d[name] = s;
			if (self is FrameworkContentElement)
			{
				// An empty dictionary is not serialized; the Tag is nulled and UnsetValue is
				// written to TagProperty instead.
				if (d.Count == 0) { 
					(self as FrameworkContentElement).Tag = null;
					self.SetValue(FrameworkElement.TagProperty, DependencyProperty.UnsetValue);
				}
				else 
				{
					(self as FrameworkContentElement).Tag = d.ToString();
				}
			}
			else
			{
				// Same handling as the FrameworkContentElement branch, for FrameworkElement.
				if (d.Count == 0)
				{
					(self as FrameworkElement).Tag = null;
					self.SetValue(FrameworkElement.TagProperty, DependencyProperty.UnsetValue);
				}
				else
				{
					(self as FrameworkElement).Tag = d.ToString();
				}
			}
		}

		public static T GetExtendedPropertyEnum<T>(this DependencyObject self, string name)
		{
			string s = self.GetExtendedProperty(name);
			if (s == null) return default(T);
			// The parse ignores case, so "left" matches a member named Left. A missing key gives
			// default(T), the enum's zero value, and a name with no match makes Enum.Parse throw.
			return (T)Enum.Parse(typeof(T), s, true);
		}

		public static StringList GetExtendedPropertyList(this DependencyObject self, string name)
		{
			// Uses EscapedPipeAllowEmpty as the default parse method.
			return GetExtendedPropertyList(self, name, StringParseMethod.EscapedPipeAllowEmpty);
		}

		public static StringList GetExtendedPropertyList(this DependencyObject self, string name, StringParseMethod sm)
		{
			string val = self.GetExtendedProperty(name);
			return new StringList(val, sm);
		}
		public static bool GetExtendedPropertyBool(this DependencyObject self, string name)
		{
			string val = self.GetExtendedProperty(name);
			return val.GetBoolValue();
		}
		public static int GetExtendedPropertyInt(this DependencyObject self, string name)
		{
			string val = self.GetExtendedProperty(name);
			// 0 is passed as the fallback for a missing or unparsable value.
			return val.GetIntValue(0);
		}
		public static ConditionList GetXamlConditions(this DependencyObject self)
		{
			string val = self.GetExtendedProperty("Conditions");
			// An absent "Conditions" entry gives an empty list, never null.
			if (val.IsNull()) return new ConditionList();
			return new ConditionList(val);
		}
		public static void SetXamlConditions(this DependencyObject self, ConditionList conds)
		{
			// A null or empty list removes the "Conditions" key rather than storing an empty
			// string.
			if (conds == null || conds.Count == 0) self.SetExtendedProperty("Conditions", null);
			else self.SetExtendedProperty("Conditions", conds.ToString());
		}

		/// <summary>
		/// Given a starting node, enumerate every logical decendent node (not the node itself) whos type matches this
		/// </summary>
		/// <param name="root"></param>
		/// <returns></returns>
		public static IEnumerable<T> EnumerateLogicalDecendents<T>(this DependencyObject root) where T : DependencyObject
		{
			// Depth-first pre-order: each child is yielded before its own descendants. Children
			// are followed only through the kinds EnumerateLogicalChildren knows.
			foreach (DependencyObject d in EnumerateLogicalChildren<DependencyObject>(root))
			{
				if (d is T) yield return (T)d;
				foreach (var t in EnumerateLogicalDecendents<T>(d)) yield return t;
			}
		}

		/// <summary>
		/// Given a starting node (not a visitor, but a starting node), enumerate every parent node upto and including the root window
		/// </summary>
		/// <param name="el"></param>
		/// <returns></returns>
		public static IEnumerable<DependencyObject> EnumerateParents(this DependencyObject el)
		{
			// visit every parent of this starting node(not the node itself)
			DependencyObject p = el;
			// The starting node is never yielded; the loop ends when no visual parent remains.
			while (p != null)
			{
				p = p.GetSafeVisualParent();
				if (p != null) yield return p;
			}
		}

		/// <summary>
		/// return true if the self node is == or within the parent node
		/// </summary>
		/// <param name="el"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		public static bool IsVisuallyWithin(this DependencyObject el, DependencyObject parent)
		{
			// The loop starts at el itself, so el == parent returns true.
			for (DependencyObject p = el; p != null; p = p.GetSafeVisualParent())
			{
				if (p == parent) return (true);
			}
			return false;
		}

		/// <summary>
		/// Given self, find the parent of that self that has the same type
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="root"></param>
		/// <returns></returns>
		public static T FindVisualAncestor<T>(this DependencyObject root) where T : class
		{
			// The search starts at the parent, so root is excluded; FindVisualAncestorOrSelf is
			// the variant that includes it.
			for (DependencyObject p = root.GetSafeVisualParent(); p != null; p = p.GetSafeVisualParent())
			{
				if (p is T) return p as T;
			}
			return default(T);
		}

		public static T FindVisualAncestorOrSelf<T>(this DependencyObject root) where T : class
		{
			for (DependencyObject p = root; p != null; p = p.GetSafeVisualParent())
			{
				if (p is T) return p as T;
			}
			return default(T);
		}

		public static DependencyObject GetSafeVisualParent(this DependencyObject self)
		{
			return VisualTreeHelper.GetParent(self);
		}

		/// <summary>
		/// Given visual tree (like window nav stack panel), find the first decendent node whos type matches this
		/// </summary>
		/// <param name="root"></param>
		/// <returns></returns>
		public static T LookupVisualDecendent<T>(this DependencyObject root) where T : DependencyObject
		{
			// The first match in pre-order wins: a child is tested before the search descends into
			// it, and before later siblings are tested.
			int nc = VisualTreeHelper.GetChildrenCount(root);
			for (int i = 0; i < nc; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(root, i);
				if (child is T) return (T)child;
				T f = LookupVisualDecendent<T>(child);
				if (f != null) return f;
			}
			return null;
		}

		public static IEnumerable<T> EnumerateVisualDecendents<T>(this DependencyObject root) where T : DependencyObject
		{
			int nc = VisualTreeHelper.GetChildrenCount(root);
			for (int i = 0; i < nc; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(root, i);
				// Matches nested inside other matches are yielded as well.
				if (child is T) yield return (T)child;
				foreach (var ch in EnumerateVisualDecendents<T>(child)) yield return ch;
			}
		}

#region PARENT/CHILD ENUMERATIONS

		/// <summary>
		/// The checks are separate ifs, so a root that is several of these kinds yields from each.
		/// ItemsControl items may be plain data, and the is-T test filters them out.
		/// </summary>
		public static IEnumerable<T> EnumerateLogicalChildren<T>(this DependencyObject root) where T : DependencyObject
		{
			if (root is Panel)
			{
                Panel panel = (Panel)root;
				foreach (UIElement child in panel.Children)
				{
					if (child is T) yield return child as T;
				}
			}
			if (root is ItemsControl)
			{
                ItemsControl panel = (ItemsControl)root;
				foreach (object child in panel.Items)
				{
					if (child is T) yield return (T)child;
				}
			}
			if (root is ContentControl)
			{
				ContentControl cc = (root as ContentControl);
				if (cc.Content is T) yield return cc.Content as T;
			}
			if (root is Border)
			{
				Border cc = (root as Border);
				if (cc.Child is T) yield return cc.Child as T;
			}
		}
#endregion
	}
}
