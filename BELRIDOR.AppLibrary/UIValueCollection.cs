/*
 * Observable list of value-and-label pairs for choice controls, with optional leading entries for
 * the multiple-values marker and the unset value. Entries can be added freely or only when not
 * already present. FindValue, ToUI and GetPersistent look entries up by value or by label.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class UIValueCollection : ObservableCollection<UIValue>
	{
		public UIValueCollection(bool addAsIs, bool addDefault)
		{
			if(addAsIs)
				Add(BELRIDOR.FoundationLibrary.MultiplePropertyValue.Default, BELRIDOR.FoundationLibrary.MultiplePropertyValue.Default.ToString());
			if(addDefault)
				Add(DependencyProperty.UnsetValue, "(not set)");

		}
		public UIValueCollection() : this(false, false)
		{
		}
		public void Add(string text)
		{
			Add(new UIValue(text, text, false));
		}


		public void AddUIWithValue(string text, object value)
		{
			Add(new UIValue(value, text, false));
		}

		public void Add(object value, string text)
		{
			Add(new UIValue(value, text, false));
		}

		/// <summary>
		/// The (object, string) AddUnique overloads skip duplicates by label, while
		/// AddUnique(UIValue) skips them by value. Every AddUnique overload except this flag-taking
		/// one marks the entry persistent.
		/// </summary>
		public void AddUnique(object value, string text, bool persistent)
		{
			if(FindValue(text) != null)
				return;
			Add(new UIValue(value, text, persistent));
		}

		public void AddUnique(string text)
		{
			if(text == null)
				return;
			if(FindValue(text) != null)
				return;
			Add(new UIValue(text, text, true));
		}

		public void AddUnique(IEnumerable<UIValue> list)
		{
			foreach(UIValue v in list)
				AddUnique(v);
		}

		public void AddUnique(IEnumerable<string> list)
		{
			foreach(string s in list)
				AddUnique(s);
		}

		public void AddUnique(UIValue val)
		{
			if(FindValue(val.Value) != null)
				return;
			Add(new UIValue(val.Value, val.Text, true));
		}

		public void AddUnique(object value, string text)
		{
			if(FindValue(text) != null)
				return;
			Add(new UIValue(value, text, true));
		}

		/// <summary>
		/// Searches in two passes, so any entry matching through Equals wins over an earlier one
		/// that matches only through EqualsValue. Returns null when neither pass finds a match.
		/// </summary>
		public UIValue FindValue(object valueOrUI)
		{
			// find either UI or value first
			foreach(UIValue v in this)
				if(v.Equals(valueOrUI))
					return v;

			foreach(UIValue v in this)
				if(v.EqualsValue(valueOrUI))
					return v;

			return null;
		}

		public IEnumerable<string> GetPersistent()
		{
			foreach(UIValue v in this)
				if(v.Persistent)
					yield return v.Text;
		}


		/// <summary>
		/// Inserts at the front rather than the end and marks the entry non-persistent, so
		/// GetPersistent leaves it out.
		/// </summary>
		public void PushUnique(string text)
		{
			if(FindValue(text) != null)
				return;
			Insert(0, new UIValue(text, text, false));
		}


		public string ToUI(object value)
		{
			return ToUI(value, "");
		}

		/// <summary>
		/// Returns the label of the entry FindValue matches, or def when none does; the
		/// one-argument form uses an empty string.
		/// </summary>
		public string ToUI(object value, string def)
		{
			UIValue uiValue = FindValue(value);
			return (uiValue == null) ? def : uiValue.Text;
		}

	}
}
