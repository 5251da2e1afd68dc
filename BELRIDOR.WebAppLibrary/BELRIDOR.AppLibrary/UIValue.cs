/*
 * ObservableCollection of UIValue entries that pair a stored value with display text and a
 * persistent flag. The Add overloads always append. AddUnique and PushUnique skip anything
 * FindValue already matches. FindValue tries UIValue.Equals over the whole list before falling
 * back to EqualsValue. ToUI maps a value to its text, and GetPersistent yields the texts of
 * persistent entries.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class UIValueCollection : ObservableCollection<UIValue>
	{
		/// <summary>
		/// Optional leading entries, in order: MultiplePropertyValue.Default, then UnsetValue shown
		/// as "(not set)".
		/// </summary>
		public UIValueCollection(bool addAsIs, bool addDefault) : base()
		{
			if (addAsIs)
			{
				Add(MultiplePropertyValue.Default, MultiplePropertyValue.Default.ToString());
			}
			if (addDefault)
			{
				Add(DependencyProperty.UnsetValue, "(not set)");
			}
		}

		public UIValueCollection() : this(false, false) 
		{
		}

		public void Add(string text)
		{
			base.Add(new UIValue(text, text, false));
		}
		public void AddUIWithValue(string text, object value)
		{
			base.Add(new UIValue(value, text, false));
		}

		public void Add(object value, string text)
		{
			base.Add(new UIValue(value, text, false));
		}
		public void AddUnique(object value, string text, bool persistent)
		{
			// Uniqueness here is checked on the text, although the value is what gets stored.
			if (FindValue(text) != null) return;
			base.Add(new UIValue(value, text, persistent));
		}
		
		public void AddUnique(string text)
		{
			if (text == null) return;
			if (FindValue(text) != null) return;
			base.Add(new UIValue(text, text, true));
		}

		public void AddUnique(IEnumerable<UIValue> list)
		{
			foreach (UIValue i in list)
				AddUnique(i);
		}
		public void AddUnique(IEnumerable<string> list)
		{
			foreach (string i in list)
				AddUnique(i);
		}


		public void AddUnique(UIValue val)
		{
			// Uniqueness is checked on val.Value, and the copy is made persistent whatever val's
			// own flag is.
			if (FindValue(val.Value) != null)
				return;
			base.Add(new UIValue(val.Value, val.Text, true));
		}
		public void AddUnique(object value, string text)
		{
			if (FindValue(text) != null) return;
			base.Add(new UIValue(value, text, true));
		}

		public UIValue FindValue(object valueOrUI)
		{
			foreach (UIValue v in this)
			{
				// The first pass lets an Equals match anywhere take priority over an earlier
				// EqualsValue match.
				if (v.Equals(valueOrUI)) return v;
			}
			foreach (UIValue v in this)
			{
				if (v.EqualsValue(valueOrUI)) return v;
			}
			return null;
		}

		public IEnumerable<string> GetPersistent()
		{
			foreach (UIValue v in this) if (v.Persistent) yield return v.Text;
		}

		public void PushUnique(string text)
		{
			if (FindValue(text) != null) return;
			// Unlike AddUnique(string), this entry goes to the front and is not persistent.
			base.Insert(0, new UIValue(text, text, false));
		}

		public string ToUI(object value)
		{
			return ToUI(value, "");
		}

		public string ToUI(object value, string def)
		{
			UIValue v = FindValue(value);
			if (v != null) return v.Text;
			// def is returned when nothing matches; the one-argument overload passes "".
			return def;
		}
	}

}
