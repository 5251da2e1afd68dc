/*
 * Pairs a value with the text shown for it in UI lists, and counts it as equal to an object that
 * matches either the value or the text. A null or unset value displays as "(not set)", and
 * Persistent defaults to true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class UIValue
	{
		#region Properties

		public string Text { get; set; }
		public object Value { get; set; }
		public bool Persistent { get; set; }	
		public bool IgnoreCase { get; set; }	
		#endregion
		#region Constructors

		public UIValue(object value)
		{
			Value = value;

			if(value != null)
			{
				if(value == System.Windows.DependencyProperty.UnsetValue)
					Text = "(not set)";
				else
					Text = value.ToString();
			}
			else
				Text = "(not set)";

			Persistent = true;
		}

		public UIValue(object value, string text)
		{
			Value = value;
			Text = text;
			Persistent = true;
		}

		public UIValue(object value, string text, bool persistent)
		{
			Value = value;
			Text = text;
			Persistent = persistent;
		}

		/// <summary>
		/// Lazily yields a leading entry with a null value and SharedStrings.NotSet as its text,
		/// followed by every item of list.
		/// </summary>
		public static IEnumerable PrependNotSetEntry(IEnumerable list)
		{
			yield return new UIValue(null, SharedStrings.NotSet);

			foreach(var x in list)
				yield return x;
		}
		#endregion
		#region Methods

		/// <summary>
		/// Equality is one-sided: a UIValue with Value 5 equals 5, but 5.Equals of that UIValue is
		/// false.
		/// </summary>
		public override bool Equals(object data)
		{
			if(EqualsValue(data))
				return true;

			if(EqualsUI(data))
				return true;

			return false;
		}

		public int GetHashCode()
		{
			return base.GetHashCode();
		}

		public bool EqualsUI(object data)
		{
			if(IgnoreCase)
				return data.EqualNoCaseStringValue(Text);

			return data.EqualStringValue(Text);
		}

		public bool EqualsValue(object data)
		{
			// A null argument matches UnsetValue, since the constructor displays both null and
			// UnsetValue as not set.
			if(data == null && Value == DependencyProperty.UnsetValue)
				return true;

			if(Object.Equals(data, Value))
				return true;

			// When neither the null rule nor Object.Equals matches, the comparison falls back to
			// the string value and honors IgnoreCase.
			if (IgnoreCase)
				return data.EqualNoCaseStringValue(Value);

			return data.EqualStringValue(Value);
		}

		public override string ToString()
		{
			return Text;
		}
		#endregion
	}
}
