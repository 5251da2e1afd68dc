/*
 * Exposes the visual properties of the element held by a selection frame as loosely typed values
 * that an editing surface can read and write. Every property reads from and writes to
 * Frame.Target, mostly through GetPropertyValue and ApplyPropertyValue. Setters ignore a
 * MultiplePropertyValue, and most getters report MultiplePropertyValue.Default when the stored
 * value is DependencyProperty.UnsetValue. Side and corner properties rebuild the whole Thickness
 * or CornerRadius from its current value, so editing one side keeps the others. Frame and its
 * Target must be set before most members are used, because the shared helpers dereference them
 * without checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
  /// <summary>
  /// Extends PropertyHolder. Both constructor arguments are stored as given and can be replaced
  /// later through the public setters.
  /// </summary>
  public class ImageEditorFramePropertyHolder : PropertyHolder {

    /// <summary>
    /// Reads through Frame on every call, so replacing Frame retargets every property. This throws
    /// if Frame is null.
    /// </summary>
    public FrameworkElement Target {
      get {
        return Frame.Target;
      }
    }
    /// <summary>
    /// These as-casts yield null when the target is not of the cast type, and the typed setters use
    /// that null to skip elements that lack the property.
    /// </summary>
    public Control ControlTarget {
      get {
        return Frame.Target as Control;
      }
    }
    public Shape ShapeTarget {
      get {
        return Frame.Target as Shape;
      }
    }
    /// <summary>
    /// Besides ShapeText, this cast decides in ApplyPropertyValue whether a corner change rebuilds
    /// the shape's template.
    /// </summary>
    public RectShape RectShapeTarget {
      get {
        return Frame.Target as RectShape;
      }
    }

    #region Shape
    /// <summary>
    /// Only a RectShape target has ShapeText. For any other target this reads null and writes are
    /// dropped.
    /// </summary>
    public object ShapeText {
      get {
        return RectShapeTarget != null ? RectShapeTarget.ShapeText : null;
      }
      set {
        // A MultiplePropertyValue stands for mixed values and is never written. The same guard
        // opens every setter below.
        if (value is MultiplePropertyValue) return;
        if (RectShapeTarget != null)
          RectShapeTarget.ShapeText = value;
      }
    }
    #endregion
    #region Shape
    #region Text
    /// <summary>
    /// Reads through ControlTarget's own GetPropertyValue rather than this class's helper, and
    /// yields null for targets that are not Controls.
    /// </summary>
    public object FontFamily {
      get {
        return ControlTarget != null ? ControlTarget.GetPropertyValue(Control.FontFamilyProperty) : null;
      }
      set {
        if (value is MultiplePropertyValue) return;
        if (ControlTarget != null) {
          // A null value passes UnsetValue to SetValue instead of a font family.
          if (value == null)
            ControlTarget.SetValue(Control.FontFamilyProperty, DependencyProperty.UnsetValue);
          else {
            // FontFamilyConverter turns a family name string into a FontFamily. Input it cannot
            // convert throws out of this setter, since no try block surrounds it here.
            value = new System.Windows.Media.FontFamilyConverter().ConvertFrom(value);
            ControlTarget.SetValue(Control.FontFamilyProperty, value);
          }
        }
      }
    }

    public object FontSize {
      get {
        return ControlTarget != null ? ControlTarget.GetPropertyValue(Control.FontSizeProperty) : null;
      }
      set {
        if (value is MultiplePropertyValue) return;
        if (ControlTarget != null) {
          if (value == null)
            ControlTarget.SetValue(Control.FontSizeProperty, DependencyProperty.UnsetValue);
          else {
            // The value is converted through Value.GetDoubleValue with 12 as the second argument,
            // and the resulting boxed double is what SetValue receives.
            value = Value.GetDoubleValue(value, 12);
            ControlTarget.SetValue(Control.FontSizeProperty, value);
          }
        }
      }
    }
    /// <summary>
    /// Combines four separate font properties into one Typeface, so a single picker can edit
    /// family, style, weight and stretch together.
    /// </summary>
    public object Typeface {
      get {
        if (ControlTarget == null) return null;
        // Each of the four reads is checked for UnsetValue before the next read, so any one mixed
        // property makes the whole Typeface report MultiplePropertyValue.Default.
        object fontFamily = GetPropertyValue(Control.FontFamilyProperty);
        if (fontFamily == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        object fontStretch = GetPropertyValue(Control.FontStretchProperty);
        if (fontStretch == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        object fontStyle = GetPropertyValue(Control.FontStyleProperty);
        if (fontStyle == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        object fontWeight = GetPropertyValue(Control.FontWeightProperty);
        if (fontWeight == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        // A null family yields null rather than a Typeface. The three casts below assume the other
        // values are non-null struct values.
        if (fontFamily == null) return null;
        return new Typeface((FontFamily)fontFamily, (FontStyle)fontStyle, (FontWeight)fontWeight, (FontStretch)fontStretch);
      }
      set {
        if (value is MultiplePropertyValue) return;
        if (ControlTarget == null) return;
        try {
          // Null or UnsetValue clears all four properties together, which keeps them consistent
          // for the next read of the getter.
          if (value == null || value == DependencyProperty.UnsetValue) {
            ApplyPropertyValue(Control.FontStretchProperty, DependencyProperty.UnsetValue);
            ApplyPropertyValue(Control.FontStyleProperty, DependencyProperty.UnsetValue);
            ApplyPropertyValue(Control.FontWeightProperty, DependencyProperty.UnsetValue);
            ApplyPropertyValue(Control.FontFamilyProperty, DependencyProperty.UnsetValue);
            return;
          }
          // A value that is not a Typeface throws InvalidCastException here, before anything is
          // applied. The empty catch swallows it, leaving all four properties untouched.
          Typeface tp = (Typeface)value;
          ApplyPropertyValue(Control.FontStretchProperty, tp.Stretch);
          ApplyPropertyValue(Control.FontStyleProperty, tp.Style);
          ApplyPropertyValue(Control.FontWeightProperty, tp.Weight);
          // The family is applied last, so if an earlier apply throws, the family keeps its old
          // value while the earlier properties may already have changed.
          ApplyPropertyValue(Control.FontFamilyProperty, tp.FontFamily);
        } catch { }
      }
    }
    #endregion
    #region Background
    /// <summary>
    /// Background, Foreground and BorderBrush write through Target.SetValue directly, bypassing
    /// ApplyPropertyValue, and pass null straight through.
    /// </summary>
    public object Background {
      get {
        return Target != null ? Target.GetPropertyValue(Control.BackgroundProperty) : null;
      }
      set {
        if (value is MultiplePropertyValue) return;
        if (Target != null)
          Target.SetValue(Control.BackgroundProperty, value);
      }
    }
    #endregion
    #region Foreground
    public object Foreground {
      get {
        return Target != null ? Target.GetPropertyValue(Control.ForegroundProperty) : null;
      }
      set {
        if (value is MultiplePropertyValue) return;
        if (Target != null)
          Target.SetValue(Control.ForegroundProperty, value);
      }
    }
    #endregion
    #region BorderThickness
    /// <summary>
    /// Side getters share one pattern: UnsetValue becomes MultiplePropertyValue.Default, null stays
    /// null, and a NaN side reads back as null. For example, a border of (1,2,3,4) in left, top,
    /// right, bottom order returns 2 here.
    /// </summary>
    public object BorderThicknessTop {
      get {
        object value = GetPropertyValue(Control.BorderThicknessProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)value;
        return Double.IsNaN(w.Top) ? (object)null : ((Thickness)value).Top;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          // The current thickness is read first and only Top is replaced, so setting 5 on
          // (1,2,3,4) gives (1,5,3,4). A current value that is not a Thickness starts from all
          // zeros.
          object orig = GetPropertyValue(Control.BorderThicknessProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          // NaN is passed as the second argument here, while the bottom, left and right border
          // setters pass 0.
          w.Top = Value.GetDoubleValue(value, double.NaN);
          // Any exception from the read, the conversion or the apply is caught and discarded, so a
          // value the target refuses leaves the property as it was.
          ApplyPropertyValue(Control.BorderThicknessProperty, w);
        } catch {
        }
      }
    }
    public object BorderThicknessBottom {
      get {
        object value = GetPropertyValue(Control.BorderThicknessProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)value;
        return Double.IsNaN(w.Bottom) ? (object)null : ((Thickness)value).Bottom;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Control.BorderThicknessProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          // Passes 0 rather than NaN as the second argument, unlike BorderThicknessTop.
          w.Bottom = Value.GetDoubleValue(value, 0);
          ApplyPropertyValue(Control.BorderThicknessProperty, w);
        } catch {
        }
      }
    }
    public object BorderThicknessLeft {
      get {
        object value = GetPropertyValue(Control.BorderThicknessProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)(value);
        return Double.IsNaN(w.Left) ? (object)null : ((Thickness)value).Left;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Control.BorderThicknessProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Left = Value.GetDoubleValue(value, 0);
          ApplyPropertyValue(Control.BorderThicknessProperty, w);
        } catch {
        }
      }
    }
    public object BorderThicknessRight {
      get {
        object value = GetPropertyValue(Control.BorderThicknessProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)value;
        return Double.IsNaN(w.Right) ? (object)null : ((Thickness)value).Right;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Control.BorderThicknessProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Right = Value.GetDoubleValue(value, 0);
          ApplyPropertyValue(Control.BorderThicknessProperty, w);
        } catch {
        }
      }
    }
    /// <summary>
    /// Returns the whole thickness after the Patch extension, whereas the individual side getters
    /// return the raw components.
    /// </summary>
    public object BorderThickness {
      get {
        object value = GetPropertyValue(Control.BorderThicknessProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;
        Thickness t = (Thickness)value;

        t = t.Patch();
        return t;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          // Builds a uniform thickness from one number, so 2 becomes (2,2,2,2). Because all four
          // sides are equal, IsNaN sees the same number on each side, and a NaN result clears the
          // property instead of writing it.
          Thickness w = new Thickness(Value.GetDoubleValue(value, double.NaN));
          if (w.IsNaN())
            ApplyPropertyValue(Control.BorderThicknessProperty, DependencyProperty.UnsetValue);
          else
            ApplyPropertyValue(Control.BorderThicknessProperty, w);
        } catch {
        }
      }
    }
    #endregion
    #region BorderBrush
    public object BorderBrush {
      get {
        return Target != null ? Target.GetPropertyValue(Control.BorderBrushProperty) : null;
      }
      set {
        if (value is MultiplePropertyValue) return;
        if (Target != null)
          Target.SetValue(Control.BorderBrushProperty, value);
      }
    }
    #endregion
    #region Corners
    /// <summary>
    /// Corner accessors follow the side pattern but on Border.CornerRadiusProperty. Because they
    /// write through ApplyPropertyValue, a RectShape target rebuilds its template after each write.
    /// </summary>
    public object CornerRadiusTopLeft {
      get {
        object value = GetPropertyValue(Border.CornerRadiusProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        CornerRadius w = (CornerRadius)value;
        return Double.IsNaN(w.TopLeft) ? (object)null : ((CornerRadius)value).TopLeft;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.CornerRadiusProperty);
          CornerRadius w = new CornerRadius();
          if (orig is CornerRadius)
            w = (CornerRadius)orig;
          // Only TopLeft changes and the other corners keep their current values. Every corner
          // setter passes 0 as the second argument.
          w.TopLeft = Value.GetDoubleValue(value, 0);
          ApplyPropertyValue(Border.CornerRadiusProperty, w);
        } catch {
        }
      }
    }
    public object CornerRadiusBottomLeft {
      get {
        object value = GetPropertyValue(Border.CornerRadiusProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        CornerRadius w = (CornerRadius)value;
        return Double.IsNaN(w.BottomLeft) ? (object)null : ((CornerRadius)value).BottomLeft;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.CornerRadiusProperty);
          CornerRadius w = new CornerRadius();
          if (orig is CornerRadius)
            w = (CornerRadius)orig;
          w.BottomLeft = Value.GetDoubleValue(value, 0);
          ApplyPropertyValue(Border.CornerRadiusProperty, w);
        } catch {
        }
      }
    }
    public object CornerRadiusTopRight {
      get {
        object value = GetPropertyValue(Border.CornerRadiusProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        CornerRadius w = (CornerRadius)(value);
        return Double.IsNaN(w.TopRight) ? (object)null : ((CornerRadius)value).TopRight;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.CornerRadiusProperty);
          CornerRadius w = new CornerRadius();
          if (orig is CornerRadius)
            w = (CornerRadius)orig;
          w.TopRight = Value.GetDoubleValue(value, 0);
          ApplyPropertyValue(Border.CornerRadiusProperty, w);
        } catch {
        }
      }
    }
    public object CornerRadiusBottomRight {
      get {
        object value = GetPropertyValue(Border.CornerRadiusProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        CornerRadius w = (CornerRadius)value;
        return Double.IsNaN(w.BottomRight) ? (object)null : ((CornerRadius)value).BottomRight;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.CornerRadiusProperty);
          CornerRadius w = new CornerRadius();
          if (orig is CornerRadius)
            w = (CornerRadius)orig;
          w.BottomRight = Value.GetDoubleValue(value, 0);
          ApplyPropertyValue(Border.CornerRadiusProperty, w);
        } catch {
        }
      }
    }
    /// <summary>
    /// Unlike BorderThickness, Margin and Padding, this getter returns the stored CornerRadius
    /// unchanged, and the setter applies Patch before writing instead.
    /// </summary>
    public object CornerRadius {
      get {
        object value = GetPropertyValue(Border.CornerRadiusProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;
        CornerRadius t = (CornerRadius)value;

        return t;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.CornerRadiusProperty);
          // A single number sets all four corners, replacing any differing per-corner values. A
          // NaN result clears the property rather than writing it.
          CornerRadius w = new CornerRadius(Value.GetDoubleValue(value, double.NaN));
          if (w.IsNaN())
            ApplyPropertyValue(Border.CornerRadiusProperty, DependencyProperty.UnsetValue);
          else
            ApplyPropertyValue(Border.CornerRadiusProperty, w.Patch());
        } catch {
        }
      }
    }
    #endregion
    #region Margin
    /// <summary>
    /// Margin sides work like the border sides but on FrameworkElement.MarginProperty, and all four
    /// margin setters pass NaN as the second argument.
    /// </summary>
    public object MarginTop {
      get {
        object value = GetPropertyValue(FrameworkElement.MarginProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)value;
        return Double.IsNaN(w.Top) ? (object)null : ((Thickness)value).Top;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(FrameworkElement.MarginProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Top = Value.GetDoubleValue(value, double.NaN);
          ApplyPropertyValue(FrameworkElement.MarginProperty, w);
        } catch {
        }
      }
    }
    public object MarginBottom {
      get {
        object value = GetPropertyValue(FrameworkElement.MarginProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)value;
        return Double.IsNaN(w.Bottom) ? (object)null : ((Thickness)value).Bottom;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(FrameworkElement.MarginProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Bottom = Value.GetDoubleValue(value, double.NaN);
          ApplyPropertyValue(FrameworkElement.MarginProperty, w);
        } catch {
        }
      }
    }
    public object MarginLeft {
      get {
        object value = GetPropertyValue(FrameworkElement.MarginProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)(value);
        return Double.IsNaN(w.Left) ? (object)null : ((Thickness)value).Left;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(FrameworkElement.MarginProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Left = Value.GetDoubleValue(value, double.NaN);
          ApplyPropertyValue(FrameworkElement.MarginProperty, w);
        } catch {
        }
      }
    }
    public object MarginRight {
      get {
        object value = GetPropertyValue(FrameworkElement.MarginProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)value;
        return Double.IsNaN(w.Right) ? (object)null : ((Thickness)value).Right;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(FrameworkElement.MarginProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Right = Value.GetDoubleValue(value, double.NaN);
          ApplyPropertyValue(FrameworkElement.MarginProperty, w);
        } catch {
        }
      }
    }
    /// <summary>
    /// Same flow as BorderThickness: Patch on read, a uniform thickness on write, and UnsetValue
    /// when the number converts to NaN.
    /// </summary>
    public object Margin {
      get {
        object value = GetPropertyValue(FrameworkElement.MarginProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;
        Thickness t = (Thickness)value;

        t = t.Patch();
        return t;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(FrameworkElement.MarginProperty);
          Thickness w = new Thickness(Value.GetDoubleValue(value, double.NaN));
          if (w.IsNaN())
            ApplyPropertyValue(FrameworkElement.MarginProperty, DependencyProperty.UnsetValue);
          else
            ApplyPropertyValue(FrameworkElement.MarginProperty, w);
        } catch {
        }
      }
    }
    #endregion
    #region Padding
    /// <summary>
    /// Padding is read and written through Border.PaddingProperty. Its four side setters pass NaN
    /// as the second argument, like the margin ones.
    /// </summary>
    public object PaddingTop {
      get {
        object value = GetPropertyValue(Border.PaddingProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)value;
        return Double.IsNaN(w.Top) ? (object)null : ((Thickness)value).Top;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.PaddingProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Top = Value.GetDoubleValue(value, double.NaN);
          ApplyPropertyValue(Border.PaddingProperty, w);
        } catch {
        }
      }
    }
    public object PaddingBottom {
      get {
        object value = GetPropertyValue(Border.PaddingProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)value;
        return Double.IsNaN(w.Bottom) ? (object)null : ((Thickness)value).Bottom;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.PaddingProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Bottom = Value.GetDoubleValue(value, double.NaN);
          ApplyPropertyValue(Border.PaddingProperty, w);
        } catch {
        }
      }
    }
    public object PaddingLeft {
      get {
        object value = GetPropertyValue(Border.PaddingProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)(value);
        return Double.IsNaN(w.Left) ? (object)null : ((Thickness)value).Left;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.PaddingProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Left = Value.GetDoubleValue(value, double.NaN);
          ApplyPropertyValue(Border.PaddingProperty, w);
        } catch {
        }
      }
    }
    public object PaddingRight {
      get {
        object value = GetPropertyValue(Border.PaddingProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;

        Thickness w = (Thickness)value;
        return Double.IsNaN(w.Right) ? (object)null : ((Thickness)value).Right;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.PaddingProperty);
          Thickness w = new Thickness();
          if (orig is Thickness)
            w = (Thickness)orig;
          w.Right = Value.GetDoubleValue(value, double.NaN);
          ApplyPropertyValue(Border.PaddingProperty, w);
        } catch {
        }
      }
    }
    /// <summary>
    /// The whole-padding accessor, with the same Patch on read and the same uniform write as
    /// Margin.
    /// </summary>
    public object Padding {
      get {
        object value = GetPropertyValue(Border.PaddingProperty);
        if (value == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
        if (value == null) return null;
        Thickness t = (Thickness)value;

        t = t.Patch();
        return t;
      }
      set {
        if (value is MultiplePropertyValue) return;
        try {
          object orig = GetPropertyValue(Border.PaddingProperty);
          Thickness w = new Thickness(Value.GetDoubleValue(value, double.NaN));
          if (w.IsNaN())
            ApplyPropertyValue(Border.PaddingProperty, DependencyProperty.UnsetValue);
          else
            ApplyPropertyValue(Border.PaddingProperty, w);
        } catch {
        }
      }
    }
    #endregion
    #endregion

    public ImageEditor Editor { get; set; }
    public SelectionFrame Frame { get; set; }

    /// <summary>
    /// Neither argument is checked, so a null frame surfaces later as a NullReferenceException from
    /// the accessors.
    /// </summary>
    public ImageEditorFramePropertyHolder(ImageEditor ed, SelectionFrame frame) {
      Editor = ed;
      Frame = frame;
    }

    /// <summary>
    /// Unlike the typed target accessors, this reads from Frame.Target without a type check or null
    /// guard, so side, corner and whole-value paths need a non-null target. Side setters hide that
    /// failure in their catch, but the getters let it propagate.
    /// </summary>
    public object GetPropertyValue(DependencyProperty d) {
      return Frame.Target.GetValue(d);
    }

    /// <summary>
    /// Writes the value, then rebuilds the RectShape template when the corner radius was the
    /// property written, so the drawn corners follow the new radius. The result is always true.
    /// </summary>
    public bool ApplyPropertyValue(DependencyProperty d, object value) {
      Frame.Target.SetValue(d, value);

      // The rebuild runs after SetValue so the template sees the new radius. Writes made through
      // Target.SetValue elsewhere in this class never trigger it.
      if (RectShapeTarget != null && d == Border.CornerRadiusProperty)
        RectShapeTarget.CreateTemplate();

      return true;
    }

  }

}
