/*
 * Declares four attached WPF properties that any DependencyObject can carry: transition direction,
 * duration, fade and type. Each has a static get and set extension method. The direction, fade and
 * type properties are nullable and registered without a default value, so an element where one was
 * never set reads null, which tells "not set" apart from a real value. The duration is kept as a
 * plain string.
 */
namespace BELRIDOR.AppLibrary
{
using System;
using System.Windows;

	public static class TransitionProperties {
		/// <summary>
		/// Registered with DependencyObject as the owner type, so any element can carry it; the
		/// empty metadata makes the default null.
		/// </summary>
		public static readonly DependencyProperty TransitionDirectionProperty = DependencyProperty.RegisterAttached(
			"TransitionDirection", typeof(Nullable<Direction>),
			typeof(DependencyObject), new FrameworkPropertyMetadata());

		/// <summary>
		/// The cast to Nullable works on unset elements because the default value is null.
		/// </summary>
		public static Nullable<Direction> GetTransitionDirection(this DependencyObject element) {
			return (Nullable<Direction>)element.GetValue(TransitionDirectionProperty);
		}

		public static void SetTransitionDirection(this DependencyObject element, Nullable<Direction> value) {
			element.SetValue(TransitionDirectionProperty, value);
		}

		/// <summary>
		/// The duration is stored as raw text; nothing here parses or checks it.
		/// </summary>
		public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty.RegisterAttached(
			"TransitionDuration", typeof(string),
			typeof(DependencyObject), new FrameworkPropertyMetadata());

		public static string GetTransitionDuration(this DependencyObject element) {
			return (string)element.GetValue(TransitionDurationProperty);
		}

		public static void SetTransitionDuration(this DependencyObject element, string value) {
			element.SetValue(TransitionDurationProperty, value);
		}

		public static readonly DependencyProperty TransitionFadeProperty = DependencyProperty.RegisterAttached(
			"TransitionFade", typeof(Nullable<bool>),
			typeof(DependencyObject), new FrameworkPropertyMetadata());

		public static Nullable<bool> GetTransitionFade(this DependencyObject element) {
			return (Nullable<bool>)element.GetValue(TransitionFadeProperty);
		}

		public static void SetTransitionFade(this DependencyObject element, Nullable<bool> value) {
			element.SetValue(TransitionFadeProperty, value);
		}

		public static readonly DependencyProperty TransitionTypeProperty = DependencyProperty.RegisterAttached(
			"TransitionType", typeof(Nullable<Transition>),
			typeof(DependencyObject), new FrameworkPropertyMetadata());

		public static Nullable<Transition> GetTransitionType(this DependencyObject element) {
			return (Nullable<Transition>)element.GetValue(TransitionTypeProperty);
		}

		public static void SetTransitionType(this DependencyObject element, Nullable<Transition> value) {
			element.SetValue(TransitionTypeProperty, value);
		}
	}
}
