/*
 * Exposes the formatting of a RichTextEditor's FlowDocument as object-typed properties, each of
 * which reads or writes one dependency property through this class's GetPropertyValue and
 * ApplyPropertyValue. Those two methods pass a property on to Editor.TextBox.Document only when
 * IsFlowDocumentProperty accepts it, and otherwise yield null or false. Getters turn
 * DependencyProperty.UnsetValue into MultiplePropertyValue.Default, and setters return at once for
 * any MultiplePropertyValue, so writing that marker back leaves the document untouched. Thickness
 * and CornerRadius values are also offered one side or corner at a time, read and rewritten as a
 * whole, while the whole-value setters build a uniform value from one number. Many setters swallow
 * exceptions, so a rejected value never reaches the caller as an error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;


using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Holds no state besides Editor: every property goes to the editor's document on each access,
    /// so nothing is cached and a read always reflects the document as it is at that moment.
    /// </summary>
    public class RichTextEditorPropertyHolder : PropertyHolder
    {
        /// <summary>
        /// Reads and writes FrameworkElement.StyleProperty, which IsFlowDocumentProperty accepts
        /// explicitly; the getter returns the raw document value with no UnsetValue mapping, and
        /// any exception from applying a style is swallowed.
        /// </summary>
        public object LevelStyle { get { var t = this.GetPropertyValue(FrameworkElement.StyleProperty);  return t; } set { if (value is MultiplePropertyValue) return; try { this.ApplyPropertyValue(FrameworkElement.StyleProperty, value); } catch { } } }

        /// <summary>
        /// The editor whose TextBox.Document every read and write goes through; it is public and
        /// settable, so replacing it redirects all later accesses to the new editor's document.
        /// </summary>
        public RichTextEditor Editor { get; set; }
        /// <summary>
        /// A null editor is accepted here and only fails, with a NullReferenceException, when a
        /// property is first read or written.
        /// </summary>
        public RichTextEditorPropertyHolder(RichTextEditor ed)
        {
            this.Editor = ed;
        }
        /// <summary>
        /// Acts as the gate for both GetPropertyValue and ApplyPropertyValue: a property it rejects
        /// is never passed to the document, so adding a new property to this class also needs it to
        /// be accepted here.
        /// </summary>
        bool IsFlowDocumentProperty(DependencyProperty d)
        {
            // Properties registered by FlowDocument match on OwnerType, but ones FlowDocument
            // takes over from TextElement via AddOwner, such as FlowDocument.BackgroundProperty or
            // FlowDocument.FontFamilyProperty, keep TextElement as their owner and are caught by
            // the explicit comparisons that follow; the last two checks admit properties for which
            // HasStaticFieldValue holds on TransitionProperties or ChromeProperties.
            if (d.OwnerType == typeof(FlowDocument))
                return true;
            else if (d == TextElement.BackgroundProperty)
                return true;
            else if (d == TextElement.ForegroundProperty)
                return true;
            else if (d == TextElement.FontFamilyProperty)
                return true;
            else if (d == TextElement.FontStyleProperty)
                return true;
            else if (d == TextElement.FontSizeProperty)
                return true;
            else if (d == TextElement.FontStretchProperty)
                return true;
            else if (d == TextElement.FontWeightProperty)
                return true;
            else if (d == FrameworkElement.StyleProperty)
                return true;
            else if (typeof(TransitionProperties).HasStaticFieldValue(d))
                return true;
            else if (typeof(ChromeProperties).HasStaticFieldValue(d))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Returns whatever the document reports for an accepted property; for any other property
        /// it returns null, which most getters below then pass on as null rather than as the
        /// multiple-value marker.
        /// </summary>
        public object GetPropertyValue(DependencyProperty d)
        {
            // The document lookup is repeated on every call, so Editor and its TextBox must
            // already be in place.
            if(IsFlowDocumentProperty(d))
                return this.Editor.TextBox.Document.GetPropertyValue(d);
            return null;
        }
        /// <summary>
        /// Returns the result of the document's ApplyPropertyValue for accepted properties and
        /// false for any other, so a false here may mean either a rejected property or a failed
        /// apply.
        /// </summary>
        public bool ApplyPropertyValue(DependencyProperty d, object value)
        {
            if(IsFlowDocumentProperty(d))
                return this.Editor.TextBox.Document.ApplyPropertyValue(d, value);
            return false;
        }

        /// <summary>
        /// Combines four font properties into one WPF Typeface so a font picker can show and set
        /// them together.
        /// </summary>
        public object Typeface
        {
            get
            {
                // Each of the four reads is checked for UnsetValue in turn, so a mixed value in
                // any one of family, stretch, style or weight makes the whole Typeface read as
                // MultiplePropertyValue.Default.
                var ffv = this.GetPropertyValue(TextElement.FontFamilyProperty);
                if (ffv == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                var fsv = this.GetPropertyValue(TextElement.FontStretchProperty);
                if (fsv == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                var fstv = this.GetPropertyValue(TextElement.FontStyleProperty);
                if (fstv == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                var fwv = this.GetPropertyValue(TextElement.FontWeightProperty);
                if (fwv == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                // The null check on the family comes only after all four UnsetValue checks, so a
                // mixed stretch with a null family still yields the multiple-value marker rather
                // than null.
                if (ffv == null)
                    return null;
                // The constructor takes style, weight and stretch in that order, which differs
                // from the order the values were read in.
                return new Typeface((FontFamily)ffv, (FontStyle)fstv, (FontWeight)fwv, (FontStretch)fsv);
            }
            set
            {
                // The cast to Typeface sits outside the try block, so a value that is neither a
                // MultiplePropertyValue nor a Typeface throws out of this setter instead of being
                // swallowed.
                if (value is MultiplePropertyValue)
                    return;
                var tf = (Typeface)value;
                // The four applies run in sequence inside one try; if one throws, the ones before
                // it stay applied and the rest are skipped, so the document can end up with a
                // partly changed font.
                try
                {
                    this.ApplyPropertyValue(TextElement.FontStretchProperty, tf.Stretch);
                    this.ApplyPropertyValue(TextElement.FontStyleProperty, tf.Style);
                    this.ApplyPropertyValue(TextElement.FontWeightProperty, tf.Weight);
                    this.ApplyPropertyValue(TextElement.FontFamilyProperty, tf.FontFamily);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Passes the document background through untouched: the getter does no UnsetValue mapping
        /// and the setter has no try block, so an exception from the document reaches the caller.
        /// </summary>
        public object PageBackground
        {
            get { return GetPropertyValue(FlowDocument.BackgroundProperty); }
            set { if (value is MultiplePropertyValue) return; ApplyPropertyValue(FlowDocument.BackgroundProperty, value); }
        }
        /// <summary>
        /// Mirrors PageBackground for the foreground, with the same raw getter and unguarded
        /// setter.
        /// </summary>
        public object PageForeground
        {
            get { return GetPropertyValue(FlowDocument.ForegroundProperty); }
            set { if (value is MultiplePropertyValue) return; ApplyPropertyValue(FlowDocument.ForegroundProperty, value); }
        }
        /// <summary>
        /// TransitionType, TransitionDirection, TransitionFade and TransitionDuration share one
        /// pattern: UnsetValue becomes the multiple-value marker, null stays null (or false for the
        /// fade), and any other value is passed through Value.SafeGetValue with the property's
        /// declared type.
        /// </summary>
        public object TransitionType
        {
            get
            {
                object value = GetPropertyValue(TransitionProperties.TransitionTypeProperty);
                // UnsetValue is tested before null, since the document yields UnsetValue for a
                // mixed value and null for a property it did not accept.
                if (value == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (value == null)
                    return null;
                else
                    return Value.SafeGetValue(TransitionProperties.TransitionTypeProperty.PropertyType, value);
            }
            // Exceptions from applying the value are swallowed, so an unusable value simply leaves
            // the transition type as it was.
            set
            {
                if (value is MultiplePropertyValue)
                    return;
                try
                {
                    this.ApplyPropertyValue(TransitionProperties.TransitionTypeProperty, value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Follows the same read and write pattern as TransitionType, only for the transition
        /// direction property.
        /// </summary>
        public object TransitionDirection
        {
            get
            {
                object value = GetPropertyValue(TransitionProperties.TransitionDirectionProperty);
                if (value == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (value == null)
                    return null;
                else
                    return Value.SafeGetValue(TransitionProperties.TransitionDirectionProperty.PropertyType, value);

            }
            set
            {
                if (value is MultiplePropertyValue)
                    return;
                try
                {
                    this.ApplyPropertyValue(TransitionProperties.TransitionDirectionProperty, value);
                }
                catch
                {
                }
            }
        }

        public object TransitionFade
        {
            get
            {
                // Unlike the other transition getters, a null read here becomes false, so the
                // editor sees an unset fade as off rather than as empty.
                object value = GetPropertyValue(TransitionProperties.TransitionFadeProperty);
                if (value == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (value == null)
                    return false;
                else
                    return Value.SafeGetValue(TransitionProperties.TransitionFadeProperty.PropertyType, value);

            }
            set
            {
                if (value is MultiplePropertyValue)
                    return;
                try
                {
                    this.ApplyPropertyValue(TransitionProperties.TransitionFadeProperty, value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as TransitionType; a null duration stays null.
        /// </summary>
        public object TransitionDuration
        {
            get
            {
                object value = GetPropertyValue(TransitionProperties.TransitionDurationProperty);
                if (value == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (value == null)
                    return null;
                else
                    return Value.SafeGetValue(TransitionProperties.TransitionDurationProperty.PropertyType, value);

            }
            set
            {
                if (value is MultiplePropertyValue)
                    return;
                try
                {
                    this.ApplyPropertyValue(TransitionProperties.TransitionDurationProperty, value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The getter names TextElement.FontFamilyProperty and the setter
        /// FlowDocument.FontFamilyProperty; FlowDocument takes that property over from TextElement
        /// via AddOwner, so both address the same property, and the setter has no try block.
        /// </summary>
        public object FontFamily { get { return GetPropertyValue(TextElement.FontFamilyProperty); } set { if (value is MultiplePropertyValue) return; ApplyPropertyValue(FlowDocument.FontFamilyProperty, value); } }
        /// <summary>
        /// The getter returns the top side, or null when it is NaN or the read was null; the setter
        /// reads the whole current Thickness, replaces Top and writes all four sides back. Example:
        /// current (Left 1, Top 2, Right 3, Bottom 4), set Top to 5, writes (1, 5, 3, 4); if the
        /// current read was UnsetValue the setter starts from new Thickness(), so it writes (0, 5,
        /// 0, 0). Here the fallback passed to GetDoubleValue is NaN.
        /// </summary>
        public object ChromeBorderThicknessTop { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeBorderThicknessProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                // The cast assumes any value that is neither UnsetValue nor null is a Thickness.
                var th = (Thickness)o;
                if (th.Top.IsNaN())
                    return null;
                else return ((Thickness)o).Top;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeBorderThicknessProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Top = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(ChromeProperties.ChromeBorderThicknessProperty, th); } catch { } } }
        /// <summary>
        /// Same read-modify-write as the top side, but the fallback passed to Value.GetDoubleValue
        /// is 0, not NaN, so a failed conversion writes 0 rather than a side that would read back
        /// as null.
        /// </summary>
        public object ChromeBorderThicknessBottom { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeBorderThicknessProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Bottom.IsNaN())
                    return null;
                else return ((Thickness)o).Bottom;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeBorderThicknessProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Bottom = Value.GetDoubleValue(value, 0); this.ApplyPropertyValue(ChromeProperties.ChromeBorderThicknessProperty, th); } catch { } } }
        /// <summary>
        /// Same as the bottom side, applied to Left with a 0 fallback.
        /// </summary>
        public object ChromeBorderThicknessLeft { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeBorderThicknessProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Left.IsNaN())
                    return null;
                else return ((Thickness)o).Left;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeBorderThicknessProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Left = Value.GetDoubleValue(value, 0); this.ApplyPropertyValue(ChromeProperties.ChromeBorderThicknessProperty, th); } catch { } } }
        /// <summary>
        /// Same as the bottom side, applied to Right with a 0 fallback.
        /// </summary>
        public object ChromeBorderThicknessRight { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeBorderThicknessProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Right.IsNaN())
                    return null;
                else return ((Thickness)o).Right;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeBorderThicknessProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Right = Value.GetDoubleValue(value, 0); this.ApplyPropertyValue(ChromeProperties.ChromeBorderThicknessProperty, th); } catch { } } }
        /// <summary>
        /// The getter passes the current Thickness through the Patch extension before returning it,
        /// so callers may see a value that differs from what is stored in the document.
        /// </summary>
        public object ChromeBorderThickness
        {
            get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeBorderThicknessProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                th = th.Patch();
                return th;
            }
            // Builds a Thickness with the same value on all four sides from one number; when the
            // IsNaN check holds, UnsetValue is applied instead of a Thickness.
            set { if (value is MultiplePropertyValue) return; try { Thickness th = new Thickness(Value.GetDoubleValue(value, Double.NaN)); if (th.IsNaN()) ApplyPropertyValue(ChromeProperties.ChromeBorderThicknessProperty, DependencyProperty.UnsetValue); else ApplyPropertyValue(ChromeProperties.ChromeBorderThicknessProperty, th); } catch { } }
        }
        /// <summary>
        /// Raw pass-through of the chrome border brush with no UnsetValue mapping and no try block
        /// around the apply.
        /// </summary>
        public object ChromeBorderBrush { get { return GetPropertyValue(ChromeProperties.ChromeBorderBrushProperty); } set { if (value is MultiplePropertyValue) return; ApplyPropertyValue(ChromeProperties.ChromeBorderBrushProperty, value); } }
        /// <summary>
        /// Raw pass-through of the chrome style with no UnsetValue mapping and no try block around
        /// the apply.
        /// </summary>
        public object ChromeStyle { get { return GetPropertyValue(ChromeProperties.ChromeStyleProperty); } set { if (value is MultiplePropertyValue) return; ApplyPropertyValue(ChromeProperties.ChromeStyleProperty, value); } }
        /// <summary>
        /// Each corner property reads the whole CornerRadius, replaces one corner and writes it
        /// back; a non-CornerRadius read starts from new CornerRadius(), whose corners are all 0.
        /// Example: current (TopLeft 4, TopRight 4, BottomRight 4, BottomLeft 4), set TopLeft to 8,
        /// writes (8, 4, 4, 4). All four corner setters pass 0 as the fallback.
        /// </summary>
        public object ChromeCornerRadiusTopLeft { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                // A NaN corner reads back as null, matching how the thickness sides handle NaN.
                var th = (CornerRadius)o;
                if (th.TopLeft.IsNaN())
                    return null;
                else return ((CornerRadius)o).TopLeft ;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty); CornerRadius th = new CornerRadius(); if (o is CornerRadius) th = (CornerRadius)o; th.TopLeft = Value.GetDoubleValue(value, 0); this.ApplyPropertyValue(ChromeProperties.ChromeCornerRadiusProperty, th); } catch { } } }
        /// <summary>
        /// Same read-modify-write as TopLeft, on the bottom-left corner.
        /// </summary>
        public object ChromeCornerRadiusBottomLeft { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (CornerRadius)o;
                if (th.BottomLeft.IsNaN())
                    return null;
                else return ((CornerRadius)o).BottomLeft ;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty); CornerRadius th = new CornerRadius(); if (o is CornerRadius) th = (CornerRadius)o; th.BottomLeft = Value.GetDoubleValue(value, 0); this.ApplyPropertyValue(ChromeProperties.ChromeCornerRadiusProperty, th); } catch { } } }
        /// <summary>
        /// Same read-modify-write as TopLeft, on the top-right corner.
        /// </summary>
        public object ChromeCornerRadiusTopRight { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (CornerRadius)o;
                if (th.TopRight.IsNaN())
                    return null;
                else return ((CornerRadius)o).TopRight ;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty); CornerRadius th = new CornerRadius(); if (o is CornerRadius) th = (CornerRadius)o; th.TopRight = Value.GetDoubleValue(value, 0); this.ApplyPropertyValue(ChromeProperties.ChromeCornerRadiusProperty, th); } catch { } } }
        /// <summary>
        /// Same read-modify-write as TopLeft, on the bottom-right corner.
        /// </summary>
        public object ChromeCornerRadiusBottomRight { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (CornerRadius)o;
                if (th.BottomRight.IsNaN())
                    return null;
                else return ((CornerRadius)o).BottomRight ;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty); CornerRadius th = new CornerRadius(); if (o is CornerRadius) th = (CornerRadius)o; th.BottomRight = Value.GetDoubleValue(value, 0); this.ApplyPropertyValue(ChromeProperties.ChromeCornerRadiusProperty, th); } catch { } } }
        /// <summary>
        /// Unlike ChromeBorderThickness, the getter returns the stored CornerRadius unpatched,
        /// while the setter applies Patch before writing.
        /// </summary>
        public object ChromeCornerRadius
        {
            get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                CornerRadius th = (CornerRadius)o;
                return th;
            }
            set
            {
                if (value is MultiplePropertyValue) return; try {
                    object existing = GetPropertyValue(ChromeProperties.ChromeCornerRadiusProperty);
                    // One number becomes the same radius on all four corners; the NaN fallback
                    // means an unconvertible value takes the UnsetValue branch below.
                    CornerRadius corner = new CornerRadius(Value.GetDoubleValue(value, Double.NaN));
                    if (corner.IsNaN())
                        ApplyPropertyValue(ChromeProperties.ChromeCornerRadiusProperty, DependencyProperty.UnsetValue);
                    else
                        ApplyPropertyValue(ChromeProperties.ChromeCornerRadiusProperty, corner.Patch());
                } catch { }
            }
        }
        /// <summary>
        /// Margin sides use the same read-modify-write as the border thickness sides, but every
        /// margin side setter passes NaN as the fallback, so a failed conversion stores a side that
        /// reads back as null.
        /// </summary>
        public object ChromeMarginTop { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeMarginProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Top.IsNaN())
                    return null;
                else return ((Thickness)o).Top;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeMarginProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Top = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(ChromeProperties.ChromeMarginProperty, th); } catch { } } }
        /// <summary>
        /// Same pattern as ChromeMarginTop for the bottom side.
        /// </summary>
        public object ChromeMarginBottom
        {
            get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeMarginProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Bottom.IsNaN())
                    return null;
                else return ((Thickness)o).Bottom;
            }
            set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeMarginProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Bottom = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(ChromeProperties.ChromeMarginProperty, th); } catch { } }
        }
        /// <summary>
        /// Same pattern as ChromeMarginTop for the left side.
        /// </summary>
        public object ChromeMarginLeft
        {
            get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeMarginProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Left.IsNaN())
                    return null;
                else return ((Thickness)o).Left;
            }
            set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeMarginProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Left = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(ChromeProperties.ChromeMarginProperty, th); } catch { } }
        }
        /// <summary>
        /// Same pattern as ChromeMarginTop for the right side.
        /// </summary>
        public object ChromeMarginRight
        {
            get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeMarginProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Right.IsNaN())
                    return null;
                else return ((Thickness)o).Right;
            }
            set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromeMarginProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Right = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(ChromeProperties.ChromeMarginProperty, th); } catch { } }
        }
        /// <summary>
        /// The getter patches the stored Thickness before returning it, as ChromeBorderThickness
        /// does.
        /// </summary>
        public object ChromeMargin
        {
            get
            {
                var o = GetPropertyValue(ChromeProperties.ChromeMarginProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                th = th.Patch();
                return th;
            }
            set
            {
                if (value is MultiplePropertyValue) return; try {
                    var existing = GetPropertyValue(ChromeProperties.ChromeMarginProperty);
                    // A single number becomes a uniform margin; unlike ChromeCornerRadius, the
                    // value is applied without Patch.
                    Thickness corner = new Thickness(Value.GetDoubleValue(value, Double.NaN));
                    if (corner.IsNaN())
                        ApplyPropertyValue(ChromeProperties.ChromeMarginProperty, DependencyProperty.UnsetValue);
                    else
                        ApplyPropertyValue(ChromeProperties.ChromeMarginProperty, corner);
                } catch { }
            }
        }
        /// <summary>
        /// Padding sides follow the margin side pattern on ChromePaddingProperty, with NaN as the
        /// fallback for a failed conversion.
        /// </summary>
        public object ChromePaddingTop { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Top.IsNaN())
                    return null;
                else return ((Thickness)o).Top;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromePaddingProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Top = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(ChromeProperties.ChromePaddingProperty, th); } catch { } } }
        /// <summary>
        /// Same pattern as ChromePaddingTop for the bottom side.
        /// </summary>
        public object ChromePaddingBottom { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Bottom.IsNaN())
                    return null;
                else return ((Thickness)o).Bottom;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromePaddingProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Bottom = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(ChromeProperties.ChromePaddingProperty, th); } catch { } } }
        /// <summary>
        /// Same pattern as ChromePaddingTop for the left side.
        /// </summary>
        public object ChromePaddingLeft { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Left.IsNaN())
                    return null;
                else return ((Thickness)o).Left;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromePaddingProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Left = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(ChromeProperties.ChromePaddingProperty, th); } catch { } } }
        /// <summary>
        /// Same pattern as ChromePaddingTop for the right side.
        /// </summary>
        public object ChromePaddingRight { get
            {
                var o = GetPropertyValue(ChromeProperties.ChromePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Right.IsNaN())
                    return null;
                else return ((Thickness)o).Right;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(ChromeProperties.ChromePaddingProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Right = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(ChromeProperties.ChromePaddingProperty, th); } catch { } } }
        /// <summary>
        /// The getter patches the stored Thickness; the setter writes a uniform padding, or
        /// UnsetValue when the IsNaN check holds, without patching.
        /// </summary>
        public object ChromePadding
        {
            get
            {
                var o = GetPropertyValue(ChromeProperties.ChromePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                th = th.Patch();
                return th;
            }
            set
            {
                if (value is MultiplePropertyValue) return; try {
                    var existing = GetPropertyValue(ChromeProperties.ChromePaddingProperty);
                    Thickness padding = new Thickness(Value.GetDoubleValue(value, Double.NaN));
                    if (padding.IsNaN())
                        ApplyPropertyValue(ChromeProperties.ChromePaddingProperty, DependencyProperty.UnsetValue);
                    else
                        ApplyPropertyValue(ChromeProperties.ChromePaddingProperty, padding);
                } catch { }
            }
        }


        /// <summary>
        /// Page padding sides read and rewrite FlowDocument.PagePaddingProperty in the same
        /// read-modify-write way as the chrome sides, with NaN as the fallback.
        /// </summary>
        public object PagePaddingTop { get
            {
                var o = GetPropertyValue(FlowDocument.PagePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Top.IsNaN())
                    return null;
                else return ((Thickness)o).Top;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(FlowDocument.PagePaddingProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Top = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(FlowDocument.PagePaddingProperty, th); } catch { } } }
        /// <summary>
        /// Same pattern as PagePaddingTop for the bottom side.
        /// </summary>
        public object PagePaddingBottom { get
            {
                var o = GetPropertyValue(FlowDocument.PagePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Bottom.IsNaN())
                    return null;
                else return ((Thickness)o).Bottom;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(FlowDocument.PagePaddingProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Bottom = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(FlowDocument.PagePaddingProperty, th); } catch { } } }
        /// <summary>
        /// Same pattern as PagePaddingTop for the left side.
        /// </summary>
        public object PagePaddingLeft { get
            {
                var o = GetPropertyValue(FlowDocument.PagePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Left.IsNaN())
                    return null;
                else return ((Thickness)o).Left;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(FlowDocument.PagePaddingProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Left = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(FlowDocument.PagePaddingProperty, th); } catch { } } }
        /// <summary>
        /// Same pattern as PagePaddingTop for the right side.
        /// </summary>
        public object PagePaddingRight { get
            {
                var o = GetPropertyValue(FlowDocument.PagePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                if (th.Right.IsNaN())
                    return null;
                else return ((Thickness)o).Right;
            } set { if (value is MultiplePropertyValue) return; try { var o = GetPropertyValue(FlowDocument.PagePaddingProperty); Thickness th = new Thickness(); if (o is Thickness) th = (Thickness)o; th.Right = Value.GetDoubleValue(value, Double.NaN); this.ApplyPropertyValue(FlowDocument.PagePaddingProperty, th); } catch { } } }
        /// <summary>
        /// Reads the page padding as one number only when all four sides agree; otherwise the
        /// getter returns null, leaving the per-side properties to show the differences.
        /// </summary>
        public object PagePadding
        {
            get
            {
                var o = GetPropertyValue(FlowDocument.PagePaddingProperty);
                if (o == DependencyProperty.UnsetValue)
                    return MultiplePropertyValue.Default;
                else if (o == null)
                    return null;
                var th = (Thickness)o;
                // Example: (10, 10, 10, 10) returns 10, while (10, 5, 10, 5) returns null; because
                // NaN never equals itself, a NaN Left side also gives null.
                if (th.Left != th.Right || th.Left != th.Top || th.Left != th.Bottom)
                {
                    return null;
                }
                else return ((Thickness)o).Left ;
            }
            set
            {
                if (value is MultiplePropertyValue) return; try {
                    object existing = GetPropertyValue(FlowDocument.PagePaddingProperty);
                    // One number becomes the same padding on all four sides; the NaN fallback
                    // sends an unconvertible value to the UnsetValue branch.
                    Thickness padding = new Thickness(Value.GetDoubleValue(value, Double.NaN));
                    if (padding.IsNaN())
                        ApplyPropertyValue(FlowDocument.PagePaddingProperty, DependencyProperty.UnsetValue);
                    else
                        ApplyPropertyValue(FlowDocument.PagePaddingProperty, padding);
                } catch { }
            }
        }
    }
}
