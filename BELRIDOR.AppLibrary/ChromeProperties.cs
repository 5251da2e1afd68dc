/*
 * Defines attached properties that let any DependencyObject carry optional chrome values: padding,
 * margin, border thickness, border brush, corner radius and a style. Each is registered with owner
 * type DependencyObject and a default of null. Each is paired with Get and Set extension methods
 * that cast the stored value, so an unset property reads as null rather than as a zero value. The
 * nullable Thickness and CornerRadius types let callers tell "not set" apart from an explicit zero
 * thickness or radius.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public static class ChromeProperties
    {
        /// <summary>
        /// The metadata gives only a default and no inheritance flag, so a child element does not
        /// pick up a value set on its parent.
        /// </summary>
        public static readonly DependencyProperty ChromePaddingProperty
            = DependencyProperty.RegisterAttached("ChromePadding", typeof(Thickness?), typeof(DependencyObject), new PropertyMetadata(null));

        /// <summary>
        /// When nothing was set, the boxed default is null, and the cast to Thickness? yields null
        /// instead of throwing.
        /// </summary>
        public static Thickness? GetChromePadding(this DependencyObject element)
        {
            return (Thickness?)element.GetValue(ChromePaddingProperty);
        }

        /// <summary>
        /// Passing null stores a local null value, which reads the same as unset; ClearValue is
        /// what removes the local value.
        /// </summary>
        public static void SetChromePadding(this DependencyObject element, Thickness? value)
        {
            element.SetValue(ChromePaddingProperty, value);
        }

        public static readonly DependencyProperty ChromeMarginProperty
            = DependencyProperty.RegisterAttached("ChromeMargin", typeof(Thickness?), typeof(DependencyObject), new PropertyMetadata(null));

        public static Thickness? GetChromeMargin(this DependencyObject element)
        {
            return (Thickness?)element.GetValue(ChromeMarginProperty);
        }

        public static void SetChromeMargin(this DependencyObject element, Thickness? value)
        {
            element.SetValue(ChromeMarginProperty, value);
        }

        public static readonly DependencyProperty ChromeBorderThicknessProperty
            = DependencyProperty.RegisterAttached("ChromeBorderThickness", typeof(Thickness?), typeof(DependencyObject), new PropertyMetadata(null));

        public static Thickness? GetChromeBorderThickness(this DependencyObject element)
        {
            return (Thickness?)element.GetValue(ChromeBorderThicknessProperty);
        }

        public static void SetChromeBorderThickness(this DependencyObject element, Thickness? value)
        {
            element.SetValue(ChromeBorderThicknessProperty, value);
        }

        /// <summary>
        /// Style is a reference type, so the property is not wrapped in a nullable, and null again
        /// means no style was given.
        /// </summary>
        public static readonly DependencyProperty ChromeStyleProperty
            = DependencyProperty.RegisterAttached("ChromeStyle", typeof(Style), typeof(DependencyObject), new PropertyMetadata(null));

        public static Style GetChromeStyle(this DependencyObject element)
        {
            return (Style)element.GetValue(ChromeStyleProperty);
        }

        public static void SetChromeStyle(this DependencyObject element, Style value)
        {
            element.SetValue(ChromeStyleProperty, value);
        }

        public static readonly DependencyProperty ChromeBorderBrushProperty
            = DependencyProperty.RegisterAttached("ChromeBorderBrush", typeof(Brush), typeof(DependencyObject), new PropertyMetadata(null));

        public static Brush GetChromeBorderBrush(this DependencyObject element)
        {
            return (Brush)element.GetValue(ChromeBorderBrushProperty);
        }

        public static void SetChromeBorderBrush(this DependencyObject element, Brush value)
        {
            element.SetValue(ChromeBorderBrushProperty, value);
        }

        /// <summary>
        /// Declared as CornerRadius? for the same reason as the Thickness entries, so that an
        /// absent radius differs from a radius of 0.
        /// </summary>
        public static readonly DependencyProperty ChromeCornerRadiusProperty
            = DependencyProperty.RegisterAttached("ChromeCornerRadius", typeof(CornerRadius?), typeof(DependencyObject), new PropertyMetadata(null));

        public static CornerRadius? GetChromeCornerRadius(this DependencyObject element)
        {
            return (CornerRadius?)element.GetValue(ChromeCornerRadiusProperty);
        }

        public static void SetChromeCornerRadius(this DependencyObject element, CornerRadius? value)
        {
            element.SetValue(ChromeCornerRadiusProperty, value);
        }

    }
}
