/*
 * Registers an attached dependency property named Conditions that holds a ConditionList on
 * FrameworkContentElement, with a null default. Extension methods read and write it on any flow
 * content element.
 */
using System.Windows;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public static class ConditionProperties
	{
		public static readonly DependencyProperty ConditionsProperty;

		static ConditionProperties()
		{
			FrameworkPropertyMetadata meta = new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None);
			ConditionsProperty = DependencyProperty.RegisterAttached("Conditions", typeof(ConditionList), typeof(FrameworkContentElement), meta);
		}

		public static ConditionList GetConditions(this FrameworkContentElement element)
		{
			// Returns null for an element that never had a list set, because the registered
			// default is null.
			return (ConditionList)element.GetValue(ConditionsProperty);
		}

		public static void SetConditions(this FrameworkContentElement element, ConditionList value)
		{
			element.SetValue(ConditionsProperty, value);
		}
	}
}
