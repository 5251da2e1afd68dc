/*
 * Exposes the formatting and element settings of a rich-text selection as a flat set of
 * object-typed properties that a property holder can read and write by name. Most getters ask the
 * wrapped TextSelection for a value and turn DependencyProperty.UnsetValue, which the code treats
 * as differing values across the selection, into MultiplePropertyValue.Default. Every setter
 * returns early when handed that marker, so writing back a mixed reading changes nothing. Plain
 * reads and writes go through GetPropertyValue and ApplyPropertyValue, which pass the shared
 * CustomApplication.OperateOn setting to the selection; list, table, column and block properties
 * use their own selection helpers.
 */
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;
using System.Text;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Wraps one TextSelection and holds no other state, so each property read queries the document
    /// again and each write goes straight into it. SetProperty and LookupProperty connect the class
    /// to the name-based path lookup of PropertyHolder.
    /// </summary>
    public class CustomRichTextSelection : PropertyHolder
    {
        /// <summary>
        /// The selection that every property reads and writes. It is set once by the constructor,
        /// but as a public field it can be replaced from outside afterwards.
        /// </summary>
        public TextSelection InnerSelection;
        /// <summary>
        /// Border brush read through the OperateOn-aware helper. A mixed selection yields the
        /// multiple-value marker; any other result is cast to Brush, so null comes back as null.
        /// </summary>
        public object BorderBrush
        {
            get
            {
                object r = GetPropertyValue(Block.BorderBrushProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                Brush b = (Brush)r;
                return b;
            }
            set
            {
                // A marker value means the caller is holding a mixed reading; returning here keeps
                // the differing brushes as they are.
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                // Exceptions from applying, such as a value of the wrong type, are swallowed, so a
                // rejected value is dropped silently instead of reaching the caller.
                try { ApplyPropertyValue(Block.BorderBrushProperty, value); }
                catch { }
            }
        }
        /// <summary>
        /// Read from the static CustomApplication.OperateOn on every access, so changing that
        /// shared setting changes what later GetPropertyValue and ApplyPropertyValue calls pass to
        /// the selection.
        /// </summary>
        public OperateOn OperateOn { get { return CustomApplication.OperateOn; } }
        public CustomRichTextSelection(TextSelection sel)
        {
            InnerSelection = sel;
        }

        /// <summary>
        /// Turns a link value into one relative to the file open in the enclosing Editor. A Uri is
        /// wrapped as a Url and an IUrl is used as it is; any other value, or a link when no Editor
        /// ancestor or no CurrentUrl exists, is returned unchanged, so callers may pass any
        /// property value through it.
        /// </summary>
        protected object MakeUIRelative(object x)
        {
            IUrl u = null;
            if (x is Uri) u = new Url(x.ToString());
            else if (x is IUrl) u = x as IUrl;

            if (u == null) return x;

            // The Editor is found by walking up from the parent of the selection's start position.
            Editor e = InnerSelection.Start.Parent.FindVisualAncestor<Editor>();
            if (e == null) return x;
            if (e.CurrentUrl == null) return x;
            return u.ToRelativeFile(e.CurrentUrl);
        }

        /// <summary>
        /// Reads property d through the selection's inherited-value helper, passing the current
        /// OperateOn so the scope of the read follows the shared setting. Most getters below rely
        /// on UnsetValue from here to detect a mixed selection.
        /// </summary>
        public object GetPropertyValue(DependencyProperty d)
        {
            var operateOn = this.OperateOn;
            return InnerSelection.GetInheritedPropertyValue(this.OperateOn, d);
        }
        /// <summary>
        /// Write counterpart of GetPropertyValue: applies value for d with the same OperateOn, so a
        /// read followed by a write targets the same scope as long as the setting has not changed
        /// in between.
        /// </summary>
        public void ApplyPropertyValue(DependencyProperty d, object value)
        {
            var operateOn = this.OperateOn;
            InnerSelection.ApplyInheritedPropertyValue(this.OperateOn, d, value);
        }

        /// <summary>
        /// List marker style, read and written on the List elements around the selection through
        /// the generic List overloads rather than through OperateOn.
        /// </summary>
        public object TextMarkerStyle
        {
            get
            {
                object r = InnerSelection.GetInheritedPropertyValue<List>(List.MarkerStyleProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { InnerSelection.ApplyInheritedPropertyValue<List>(List.MarkerStyleProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Numbering start of the List around the selection, using the same List overloads as
        /// TextMarkerStyle.
        /// </summary>
        public object StartIndex
        {
            get
            {
                object r = InnerSelection.GetInheritedPropertyValue<List>(List.StartIndexProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    // The value is converted to an int with 1 passed as the fallback and then
                    // clamped up to 1, so a converted value of -3 or 0 is stored as 1 while 7
                    // stays 7.
                    int v = Value.GetIntValue(value, 1);
                    v = Math.Max(v, 1);
                    InnerSelection.ApplyInheritedPropertyValue<List>(List.StartIndexProperty, v);
                }
                catch { }
            }
        }

        /// <summary>
        /// Marker offset of the enclosing List. A value that converts to NaN is reported as null; a
        /// value that does not convert gets the fallback 0 and is returned as it was read.
        /// </summary>
        public object MarkerOffset
        {
            get
            {
                object r = InnerSelection.GetInheritedPropertyValue<List>(List.MarkerOffsetProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (Value.GetDoubleValue(r, 0).IsNaN()) return null;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { InnerSelection.ApplyInheritedPropertyValue<List>(List.MarkerOffsetProperty, value); }
                catch { }
            }
        }


        /// <summary>
        /// Image stretch mode of the selection. The getter passes its result through
        /// MakeUIRelative, which returns values that are neither Uri nor IUrl unchanged.
        /// </summary>
        public object Stretch
        {
            get
            {
                object r = GetPropertyValue(Image.StretchProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return MakeUIRelative(r);
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(Image.StretchProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Stretch direction of images in the selection, read and written through the OperateOn
        /// helpers in the same way as Stretch but without the MakeUIRelative step.
        /// </summary>
        public object StretchDirectionProperty
        {
            get
            {
                object r = GetPropertyValue(Image.StretchDirectionProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(Image.StretchDirectionProperty, value); }
                catch { }
            }
        }


        /// <summary>
        /// Column labels of a matrix table. The getter returns UnsetValue, not the multiple-value
        /// marker, when the selection has no primary table, and otherwise parses the stored
        /// escaped-pipe string into a StringList.
        /// </summary>
        public object MatrixColumns
        {
            get
            {
                var target = InnerSelection.GetPrimaryTable();
                if (target == null) return DependencyProperty.UnsetValue;
                string s = target.GetExtendedStylableProperty("MatrixColumns");
                return new StringList(s, StringParseMethod.EscapedPipeAllowEmpty);
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                var target = InnerSelection.GetPrimaryTable();
                if (target == null) return;
                // Null or UnsetValue removes the stored list by setting it to null, and returns
                // before the table is regenerated.
                if (value == null || value == DependencyProperty.UnsetValue)
                {
                    target.SetExtendedProperty("MatrixColumns", null);
                    return;
                }
                // Editing input arrives one label per line; it is parsed with empty lines allowed
                // and re-encoded in the escaped-pipe form the getter reads back. Input of Yes and
                // No on two lines is stored as the escaped-pipe form of the list [Yes, No].
                string s = Value.GetStringValue(value, "");
                var list = new StringList(s, StringParseMethod.NewlinesAllowEmpty);
                target.SetExtendedProperty("MatrixColumns", list.ToString(StringParseMethod.EscapedPipeAllowEmpty));
                // Regenerates the table from its new settings and reselects it; see UpdateElement.
                this.UpdateElement(target);
            }
        }

        /// <summary>
        /// Question labels of a matrix table, stored and converted exactly like MatrixColumns but
        /// under the MatrixQuestions key, with the same UnsetValue result when no table is
        /// selected.
        /// </summary>
        public object MatrixQuestions
        {
            get
            {
                var target = InnerSelection.GetPrimaryTable();
                if (target == null) return DependencyProperty.UnsetValue;
                string s = target.GetExtendedStylableProperty("MatrixQuestions");
                return new StringList(s, StringParseMethod.EscapedPipeAllowEmpty);
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                var target = InnerSelection.GetPrimaryTable();
                if (target == null) return;
                if ((value == null) || (value == DependencyProperty.UnsetValue))
                {
                    target.SetExtendedProperty("MatrixQuestions", null);
                    return;
                }
                string s = Value.GetStringValue(value, "");
                var list = new StringList(s, StringParseMethod.NewlinesAllowEmpty);
                target.SetExtendedProperty("MatrixQuestions", list.ToString(StringParseMethod.EscapedPipeAllowEmpty));
                this.UpdateElement(target);
            }
        }

        /// <summary>
        /// Control kind of a matrix table. The getter returns null rather than a marker when no
        /// primary table is selected, and otherwise parses the stored string into the
        /// MatrixControlType enum.
        /// </summary>
        public object MatrixControlType
        {
            get
            {
                var target = InnerSelection.GetPrimaryTable();
                if (target == null) return null;
                return target.GetExtendedPropertyEnum<MatrixControlType>("MatrixControlType");
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                var target = InnerSelection.GetPrimaryTable();
                if (target == null) return;
                // Stored as the string form of the value, which the getter turns back into the
                // enum; the table is then regenerated so the change shows.
                target.SetExtendedProperty("MatrixControlType", Value.GetStringValue(value));
                this.UpdateElement(target);
            }
        }

        /// <summary>
        /// Rebuilds a matrix table after one of its settings changed: a MatrixFactory generates the
        /// table's content, and the selection is then set to the table. Objects that are not a
        /// Table are ignored.
        /// </summary>
        private void UpdateElement(DependencyObject d)
        {
            Table t = d as Table;
            if (t != null)
            {
                MatrixFactory b1 = new MatrixFactory(t);
                b1.Generate();
                // Selection happens after Generate, so it spans the table in its generated state.
                InnerSelection.Select(t);
            }
        }

        /// <summary>
        /// Paragraph alignment. The getter passes null through before checking for the mixed case.
        /// </summary>
        public object TextAlignment
        {
            get
            {
                object r = GetPropertyValue(Block.TextAlignmentProperty);
                if (r == null) return null;
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(Block.TextAlignmentProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// First-line indent of the selected paragraphs.
        /// </summary>
        public object TextIndent
        {
            get
            {
                object r = GetPropertyValue(Paragraph.TextIndentProperty);
                if (r == null) return null;
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }

                // The indent is converted to double with 0 as fallback before applying, so an
                // entry that cannot be converted applies an indent of 0.
                double v = Value.GetDoubleValue(value, 0);

                try { ApplyPropertyValue(Paragraph.TextIndentProperty, v); }
                catch { }
            }
        }

        /// <summary>
        /// Top side of the block margin, exposed as a single number. A NaN side reads as null, and
        /// a mixed margin reads as the multiple-value marker.
        /// </summary>
        public object MarginTop
        {
            get
            {
                object r = GetPropertyValue(Block.MarginProperty);
                if (r == null) return null;
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var t = (Thickness)r;
                if (t.Top.IsNaN()) return null;
                return ((Thickness)r).Top;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    // Setting one side is a read-modify-write of the whole Thickness: the current
                    // margin is fetched, one side replaced and all four written back. For a margin
                    // of (5,10,5,10) in Left, Top, Right, Bottom order, setting 20 here gives
                    // (5,20,5,10).
                    object prev = GetPropertyValue(Block.MarginProperty);
                    // When the selection's margin is not a Thickness, as in the mixed case, the
                    // copy starts from default(Thickness), so the other three sides are written as
                    // 0.
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    // Input that cannot be converted becomes NaN, which the getter then reports as
                    // null.
                    t.Top = Value.GetDoubleValue(value, double.NaN);
                    ApplyPropertyValue(Block.MarginProperty, t);
                }
                catch { }
            }
        }

        /// <summary>
        /// Bottom margin, read and written the same way as MarginTop but on the Bottom side.
        /// </summary>
        public object MarginBottom
        {
            get
            {
                object r = GetPropertyValue(Block.MarginProperty);
                if (r == null) return null;
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var t = (Thickness)r;
                if (t.Bottom.IsNaN()) return null;
                return ((Thickness)r).Bottom;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    // Same read-modify-write as MarginTop: the three other sides are kept from the
                    // current margin, or become 0 when it is not a Thickness.
                    object prev = GetPropertyValue(Block.MarginProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Bottom = Value.GetDoubleValue(value, double.NaN);
                    ApplyPropertyValue(Block.MarginProperty, t);
                }
                catch { }
            }
        }


        /// <summary>
        /// Left margin. Unlike the Top, Bottom and Right variants, the getter tests for the mixed
        /// case before testing for null, which gives the same results because UnsetValue is not
        /// null.
        /// </summary>
        public object MarginLeft
        {
            get
            {
                object r = GetPropertyValue(Block.MarginProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Left.IsNaN()) return null;
                return ((Thickness)r).Left;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.MarginProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Left = Value.GetDoubleValue(value, double.NaN);
                    ApplyPropertyValue(Block.MarginProperty, t);
                }
                catch { }
            }
        }

        /// <summary>
        /// Right margin, handled like MarginTop on the Right side, with NaN as fallback for input
        /// that cannot be converted.
        /// </summary>
        public object MarginRight
        {
            get
            {
                object r = GetPropertyValue(Block.MarginProperty);
                if (r == null) return null;
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var t = (Thickness)r;
                if (t.Right.IsNaN()) return null;
                return ((Thickness)r).Right;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.MarginProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Right = Value.GetDoubleValue(value, double.NaN);
                    ApplyPropertyValue(Block.MarginProperty, t);
                }
                catch { }
            }
        }


        /// <summary>
        /// Width of the selected element, with NaN, the automatic size in WPF, reported as null.
        /// </summary>
        public object Width
        {
            get
            {
                object r = GetPropertyValue(FrameworkElement.WidthProperty);
                if (r == null) return null;
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                double v = Value.GetDoubleValue(r);
                if (v.IsNaN()) return null;
                return v;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                // The value is converted to double before applying; any exception from conversion
                // or applying is swallowed.
                try
                { ApplyPropertyValue(FrameworkElement.WidthProperty, Value.GetDoubleValue(value)); }
                catch { }
            }
        }


        /// <summary>
        /// Height of the selected element, handled exactly like Width, with NaN reported as null.
        /// </summary>
        public object Height
        {
            get
            {
                object r = GetPropertyValue(FrameworkElement.HeightProperty);
                if (r == null) return null;
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                double v = Value.GetDoubleValue(r);
                if (v.IsNaN()) return null;
                return v;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                { ApplyPropertyValue(FrameworkElement.HeightProperty, Value.GetDoubleValue(value)); }
                catch { }
            }
        }

        /// <summary>
        /// Background brush. The setter turns null into UnsetValue before applying, so clearing the
        /// value passes UnsetValue to the selection instead of a null brush.
        /// </summary>
        public object Background
        {
            get
            {
                object r = GetPropertyValue(TextElement.BackgroundProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                if (value == null) value = DependencyProperty.UnsetValue;
                try { ApplyPropertyValue(TextElement.BackgroundProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Foreground brush. Unlike Background, a null value is ignored, so the foreground cannot
        /// be cleared through this property.
        /// </summary>
        public object Foreground
        {
            get
            {

                object r = GetPropertyValue(TextElement.ForegroundProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                if (value == null) return;
                try { ApplyPropertyValue(TextElement.ForegroundProperty, value); }
                catch { }
            }
        }


        /// <summary>
        /// Font size of the selection, returned in whatever form the selection reports it.
        /// </summary>
        public object FontSize
        {
            get
            {
                object r = GetPropertyValue(TextElement.FontSizeProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                // Sizes of 1 or below are dropped, as is anything that does not convert, since its
                // fallback 0 falls in that range; 0.5 is ignored while 12 is applied. The original
                // value, not the converted double, is what gets applied.
                if (Value.GetDoubleValue(value, 0) <= 1) return;
                try { ApplyPropertyValue(TextElement.FontSizeProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Font family of the selection; SetProperty builds a FontFamily from a name before
        /// assigning here.
        /// </summary>
        public object FontFamily
        {
            get
            {
                object r = GetPropertyValue(TextElement.FontFamilyProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(TextElement.FontFamilyProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Font weight, following the plain pattern of reading through GetPropertyValue, mapping
        /// UnsetValue to the marker and swallowing apply errors.
        /// </summary>
        public object FontWeight
        {
            get
            {
                object r = GetPropertyValue(TextElement.FontWeightProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(TextElement.FontWeightProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Font style, following the same plain pattern as FontWeight.
        /// </summary>
        public object FontStyle
        {
            get
            {
                object r = GetPropertyValue(TextElement.FontStyleProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(TextElement.FontStyleProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Font stretch, following the same plain pattern as FontWeight.
        /// </summary>
        public object FontStretch
        {
            get
            {
                object r = GetPropertyValue(TextElement.FontStretchProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(TextElement.FontStretchProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Combines the four font properties into one Typeface. If any of them is mixed the whole
        /// typeface reads as the marker, and a null family reads as null.
        /// </summary>
        public object Typeface
        {
            get
            {
                var f = GetPropertyValue(TextElement.FontFamilyProperty);
                if (f == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var s = GetPropertyValue(TextElement.FontStretchProperty);
                if (s == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var y = GetPropertyValue(TextElement.FontStyleProperty);
                if (y == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var w = GetPropertyValue(TextElement.FontWeightProperty);
                if (w == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (f == null) return null;
                return new Typeface((FontFamily)f,
                     (FontStyle)y, (FontWeight)w, (FontStretch)s);
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    // Null or UnsetValue clears all four font properties by applying UnsetValue to
                    // each.
                    if (value == null || value == DependencyProperty.UnsetValue)
                    {
                        ApplyPropertyValue(TextElement.FontStretchProperty, DependencyProperty.UnsetValue);
                        ApplyPropertyValue(TextElement.FontStyleProperty, DependencyProperty.UnsetValue);
                        ApplyPropertyValue(TextElement.FontWeightProperty, DependencyProperty.UnsetValue);
                        ApplyPropertyValue(TextElement.FontFamilyProperty, DependencyProperty.UnsetValue);
                        return;
                    }
                    // Any other value must be a Typeface; a different type throws on this cast
                    // before anything is applied, and the catch swallows it.
                    var t = (Typeface)value;
                    // The parts are applied one at a time in the order stretch, style, weight,
                    // family; if one apply throws, the parts before it stay applied and the rest
                    // are skipped.
                    ApplyPropertyValue(TextElement.FontStretchProperty, t.Stretch);
                    ApplyPropertyValue(TextElement.FontStyleProperty, t.Style);
                    ApplyPropertyValue(TextElement.FontWeightProperty, t.Weight);
                    ApplyPropertyValue(TextElement.FontFamilyProperty, t.FontFamily);
                }
                catch { }
            }
        }

        /// <summary>
        /// Reports whether the selection's text decorations include an underline, as a boolean.
        /// </summary>
        public object Underline
        {
            get
            {
                object r = GetPropertyValue(Inline.TextDecorationsProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var x = r as TextDecorationCollection;
                return x.HasLocation(TextDecorationLocation.Underline);
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                // Null is ignored; any other value is converted to a boolean that turns the
                // underline on or off.
                if (value == null) return;
                object r = GetPropertyValue(Inline.TextDecorationsProperty);

                var def = r as TextDecorationCollection;
                try
                {
                    // The current collection is cloned and only the underline entry changed, so
                    // other decorations such as strikethrough survive. With a mixed selection def
                    // is null, Clone throws inside the try and nothing is applied.
                    TextDecorationCollection c = def.Clone();
                    c.SetLocation(TextDecorationLocation.Underline, Value.GetBoolValue(value));
                    ApplyPropertyValue(Inline.TextDecorationsProperty, c);
                }
                catch { }
            }
        }

        /// <summary>
        /// Overline flag, read and written like Underline: the clone of the current decorations
        /// gets only its OverLine entry changed.
        /// </summary>
        public object OverLine
        {
            get
            {
                object r = GetPropertyValue(Inline.TextDecorationsProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var x = r as TextDecorationCollection;
                return x.HasLocation(TextDecorationLocation.OverLine);
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                if (value == null) return;
                object r = GetPropertyValue(Inline.TextDecorationsProperty);

                var def = r as TextDecorationCollection;
                try
                {
                    TextDecorationCollection c = def.Clone();
                    c.SetLocation(TextDecorationLocation.OverLine, Value.GetBoolValue(value));
                    ApplyPropertyValue(Inline.TextDecorationsProperty, c);
                }
                catch { }
            }
        }

        /// <summary>
        /// Baseline decoration flag, read and written like Underline on the Baseline location.
        /// </summary>
        public object Baseline
        {
            get
            {
                object r = GetPropertyValue(Inline.TextDecorationsProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var x = r as TextDecorationCollection;
                return x.HasLocation(TextDecorationLocation.Baseline);
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                if (value == null) return;
                object r = GetPropertyValue(Inline.TextDecorationsProperty);

                var def = r as TextDecorationCollection;
                try
                {
                    TextDecorationCollection c = def.Clone();
                    c.SetLocation(TextDecorationLocation.Baseline, Value.GetBoolValue(value));
                    ApplyPropertyValue(Inline.TextDecorationsProperty, c);
                }
                catch { }
            }
        }

        /// <summary>
        /// Strikethrough flag, read and written like Underline on the Strikethrough location.
        /// </summary>
        public object Strikethrough
        {
            get
            {
                object r = GetPropertyValue(Inline.TextDecorationsProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                var x = r as TextDecorationCollection;
                return x.HasLocation(TextDecorationLocation.Strikethrough);
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                if (value == null) return;
                object r = GetPropertyValue(Inline.TextDecorationsProperty);

                var def = r as TextDecorationCollection;
                try
                {
                    TextDecorationCollection c = def.Clone();
                    c.SetLocation(TextDecorationLocation.Strikethrough, Value.GetBoolValue(value));
                    ApplyPropertyValue(Inline.TextDecorationsProperty, c);
                }
                catch { }
            }
        }

        /// <summary>
        /// Typography capitals setting of the selection, using the plain OperateOn read and write.
        /// </summary>
        public object TypographyCapitals
        {
            get
            {
                object r = GetPropertyValue(Typography.CapitalsProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(Typography.CapitalsProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Style of the blocks in the selection, read and written through the block-level helpers
        /// instead of the OperateOn path.
        /// </summary>
        public object BlockStyle
        {
            get
            {
                object r = this.InnerSelection.GetBlockPropertyValue(FrameworkContentElement.StyleProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { this.InnerSelection.ApplyBlockPropertyValue(FrameworkContentElement.StyleProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Inline style. The getter uses the TextSelection's own GetPropertyValue, while the setter
        /// goes through ApplyPropertyValue with OperateOn, so the scope written need not match the
        /// scope read.
        /// </summary>
        public object InlineStyle
        {
            get
            {
                object r = InnerSelection.GetPropertyValue(FrameworkContentElement.StyleProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(FrameworkContentElement.StyleProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Reads and writes FrameworkElement.StyleProperty with CustomApplication.OperateOn passed
        /// directly, which is the same call GetPropertyValue and ApplyPropertyValue make.
        /// </summary>
        public object LevelStyle
        {
            get
            {

                object r = InnerSelection.GetInheritedPropertyValue(CustomApplication.OperateOn, FrameworkElement.StyleProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { InnerSelection.ApplyInheritedPropertyValue(CustomApplication.OperateOn, FrameworkElement.StyleProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Conditions attached to the blocks in the selection, through the same block-level helpers
        /// as BlockStyle.
        /// </summary>
        public object Conditions
        {
            get
            {
                object r = this.InnerSelection.GetBlockPropertyValue(ConditionProperties.ConditionsProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { this.InnerSelection.ApplyBlockPropertyValue(ConditionProperties.ConditionsProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Width of the table columns covered by the selection, read and written through the column
        /// helpers.
        /// </summary>
        public object ColumnWidth
        {
            get
            {
                object r = this.InnerSelection.GetTableColumnPropertyValue(TableColumn.WidthProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    // Non-null input is converted to double with fallback 0; null passes through
                    // to the column helper unchanged.
                    if (value != null) value = Value.GetDoubleValue(value, 0);
                    this.InnerSelection.ApplyTableColumnPropertyValue(TableColumn.WidthProperty, value);
                }
                catch { }
            }
        }

        /// <summary>
        /// When the primary embedded element is a TextBox the property is its Text; otherwise it is
        /// the Content of the selected content controls, read through the OperateOn helper.
        /// </summary>
        public object Content
        {
            get
            {
                var e = InnerSelection.GetPrimaryEmbedded();
                TextBox t1 = e as TextBox;
                if (t1 != null)
                {
                    return t1.Text;
                }
                object r = GetPropertyValue(ContentControl.ContentProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                var e = InnerSelection.GetPrimaryEmbedded();
                TextBox t1 = e as TextBox;
                if (t1 != null)
                {
                    // For a TextBox, null or input that cannot be converted becomes an empty
                    // string, and the early return skips the ContentProperty path.
                    t1.Text = Value.GetStringValue(value, "");
                    return;
                }
                try
                {
                    // Null is passed on as UnsetValue.
                    if (value == null) value = DependencyProperty.UnsetValue;
                    ApplyPropertyValue(ContentControl.ContentProperty, value);
                }
                catch { }
            }
        }

        /// <summary>
        /// Name of the selected element.
        /// </summary>
        public object ElementName
        {
            get
            {
                object r = GetPropertyValue(FrameworkElement.NameProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    // UnsetValue is treated as null, and the text is passed through ToIdentifier
                    // before being applied as the name; exceptions from these steps are swallowed.
                    if (value == DependencyProperty.UnsetValue) value = null;
                    string s = Value.GetStringValue(value);
                    s = s.ToIdentifier();
                    ApplyPropertyValue(FrameworkElement.NameProperty, s);
                }
                catch { }
            }
        }

        /// <summary>
        /// Radio button group name; the setter turns UnsetValue into null before applying.
        /// </summary>
        public object GroupName
        {
            get
            {
                object r = GetPropertyValue(RadioButton.GroupNameProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { if (value == DependencyProperty.UnsetValue) value = null; ApplyPropertyValue(RadioButton.GroupNameProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Items of a selected ListBox or ComboBox as editable text, one item per line with an
        /// optional tab-separated tag.
        /// </summary>
        public object SimpleItems
        {
            get
            {
                var element = InnerSelection.GetPrimaryEmbedded();
                var t1 = element as ItemsControl;
                // Without an ItemsControl as the primary embedded element, the getter returns
                // UnsetValue rather than the marker.
                if (t1 == null) return DependencyProperty.UnsetValue;

                StringBuilder sb = new StringBuilder();
                // Only ContentControl items whose Content is a string are written. An item with
                // Content Red and Tag r gives the line Red, a tab, r; without a string Tag it
                // gives just Red.
                foreach (ContentControl i in t1.Items.OfType<ContentControl>())
                {
                    if (i.Content is string)
                    {
                        if (i.Tag is string)
                        {
                            sb.AppendLine("{0}\t{1}".Fmt(i.Content.ToString(), i.Tag.ToString()));
                        }
                        else
                        {
                            sb.AppendLine("{0}".Fmt(i.Content.ToString()));
                        }
                    }
                }
                return sb.ToString();
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                var element = InnerSelection.GetPrimaryEmbedded();
                var t1 = element as ItemsControl;
                if (t1 == null) return;

                // Existing items are cleared before the null check, so null or UnsetValue leaves
                // the list empty.
                t1.Items.Clear();
                if (value == null || value == DependencyProperty.UnsetValue) return;
                var s1 = Value.GetStringValue(value, "");
                var sl = new StringList(s1, StringParseMethod.Newlines);
                foreach (var item in sl)
                {
                    // Each line is split on tabs: the first column becomes the content, Untitled
                    // when absent, and the second the Tag, null when absent; further columns are
                    // dropped. A line of Blue, a tab and b makes an item with content Blue and tag
                    // b, the same format the getter produces.
                    var sl1 = new StringList(item, StringParseMethod.Tabs);
                    string s = sl1.TryGetAt(0, "Untitled");
                    string t = sl1.TryGetAt(1, null);
                    // A ListBox gets ListBoxItem entries; every other ItemsControl gets
                    // ComboBoxItem entries.
                    if (t1 is ListBox)
                    {
                        ListBoxItem li = new ListBoxItem();
                        li.Content = s;
                        li.Tag = t;
                        t1.Items.Add(li);
                    }
                    else
                    {
                        ComboBoxItem li = new ComboBoxItem();
                        li.Content = s;
                        li.Tag = t;
                        t1.Items.Add(li);
                    }
                }
            }
        }

        /// <summary>
        /// Action string stored as an extended property on the primary embedded element. The getter
        /// returns null when that element is not a FrameworkElement, and there is no mixed-value
        /// handling.
        /// </summary>
        public object ControlAction
        {
            get
            {
                var e = InnerSelection.GetPrimaryEmbedded();
                FrameworkElement fe = e as FrameworkElement;
                if (fe == null) return null;
                return fe.GetExtendedStylableProperty("Action");
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                var e = InnerSelection.GetPrimaryEmbedded();
                FrameworkElement fe = e as FrameworkElement;
                if (fe == null) return;
                fe.SetExtendedProperty("Action", Value.GetStringValue(value));
            }
        }

        /// <summary>
        /// Next-page link of the primary embedded element. The getter passes it through
        /// MakeUIRelative so a link is shown relative to the editor's current file; the setter
        /// stores the string form as given.
        /// </summary>
        public object ControlNextPageLink
        {
            get
            {
                var e = InnerSelection.GetPrimaryEmbedded();
                FrameworkElement fe = e as FrameworkElement;
                if (fe == null) return null;
                object pr = fe.GetExtendedProperty("NextPageLink");
                pr = MakeUIRelative(pr);
                return pr;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                var e = InnerSelection.GetPrimaryEmbedded();
                FrameworkElement fe = e as FrameworkElement;
                if (fe == null) return;
                fe.SetExtendedProperty("NextPageLink", Value.GetStringValue(value));
            }
        }

        /// <summary>
        /// Chrome style of the blocks in the selection, through the same block-level helpers as
        /// BlockStyle.
        /// </summary>
        public object ChromeStyle
        {
            get
            {
                object r = this.InnerSelection.GetBlockPropertyValue(ChromeProperties.ChromeStyleProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { this.InnerSelection.ApplyBlockPropertyValue(ChromeProperties.ChromeStyleProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Applies only when the primary embedded element's UI type is IndexKeyword: the value is
        /// its UserControl content as a string, with an empty fallback. Otherwise the getter
        /// returns null and the setter does nothing.
        /// </summary>
        public object IndexKeywords
        {
            get
            {
                var e1 = InnerSelection.GetPrimaryEmbedded();
                if (e1.GetUIType() == UIType.IndexKeyword)
                {
                    var t1 = (UserControl)e1;
                    return Value.GetStringValue(t1.Content,"");
                }
                return null;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                var e1 = InnerSelection.GetPrimaryEmbedded();
                if (e1.GetUIType() == UIType.IndexKeyword)
                {
                    var t1 = (UserControl)e1;
                    t1.Content = Value.GetStringValue(value,"");
                }
            }
        }


        /// <summary>
        /// Hyperlink target. The getter converts a Uri or IUrl to a path relative to the editor's
        /// current file through MakeUIRelative, while the setter applies the value as given.
        /// </summary>
        public object NavigateUri
        {
            get
            {
                object r = GetPropertyValue(Hyperlink.NavigateUriProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return MakeUIRelative(r);
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(Hyperlink.NavigateUriProperty, value); }
                catch { }
            }
        }

        /// <summary>
        /// Hyperlink target frame name, using the plain OperateOn read and write.
        /// </summary>
        public object TargetName
        {
            get
            {
                object r = GetPropertyValue(Hyperlink.TargetNameProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try { ApplyPropertyValue(Hyperlink.TargetNameProperty, value); }
                catch { }
            }
        }


        /// <summary>
        /// Top border width, using the same read-modify-write as MarginTop, except that input which
        /// cannot be converted becomes 0 rather than NaN.
        /// </summary>
        public object BorderThicknessTop
        {
            get
            {
                object r = GetPropertyValue(Block.BorderThicknessProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Top.IsNaN()) return null;
                return ((Thickness)r).Top;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.BorderThicknessProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    // With fallback 0, input that cannot be converted sets the top border to 0.
                    t.Top = Value.GetDoubleValue(value, 0);

                    ApplyPropertyValue(Block.BorderThicknessProperty, t);
                }
                catch { }
            }
        }

        /// <summary>
        /// Bottom border width, handled like BorderThicknessTop on the Bottom side.
        /// </summary>
        public object BorderThicknessBottom
        {
            get
            {
                object r = GetPropertyValue(Block.BorderThicknessProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Bottom.IsNaN()) return null;
                return ((Thickness)r).Bottom;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.BorderThicknessProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Bottom = Value.GetDoubleValue(value, 0);
                    ApplyPropertyValue(Block.BorderThicknessProperty, t);
                }
                catch { }
            }
        }


        /// <summary>
        /// Left border width, handled like BorderThicknessTop on the Left side.
        /// </summary>
        public object BorderThicknessLeft
        {
            get
            {
                object r = GetPropertyValue(Block.BorderThicknessProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Left.IsNaN()) return null;
                return ((Thickness)r).Left;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.BorderThicknessProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Left = Value.GetDoubleValue(value, 0);
                    ApplyPropertyValue(Block.BorderThicknessProperty, t);
                }
                catch { }
            }
        }


        /// <summary>
        /// Right border width, handled like BorderThicknessTop on the Right side.
        /// </summary>
        public object BorderThicknessRight
        {
            get
            {
                object r = GetPropertyValue(Block.BorderThicknessProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Right.IsNaN()) return null;
                return ((Thickness)r).Right;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.BorderThicknessProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Right = Value.GetDoubleValue(value, 0);
                    ApplyPropertyValue(Block.BorderThicknessProperty, t);
                }
                catch { }
            }
        }



        /// <summary>
        /// Uniform border width. The getter returns a number only when all four sides are equal, so
        /// (1,1,1,1) reads as 1 while (1,2,1,1) reads as null; a NaN side also reads as null,
        /// because NaN never equals itself.
        /// </summary>
        public object BorderThickness
        {
            get
            {
                object r = GetPropertyValue(Block.BorderThicknessProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Left != t.Right || t.Left != t.Top || t.Left != t.Bottom) return null;
                return ((Thickness)r).Left;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    GetPropertyValue(Block.BorderThicknessProperty);
                    // A single number is spread to all four sides. Unlike Padding, the fallback
                    // here is 0, so input that cannot be converted yields a uniform Thickness of
                    // 0.
                    Thickness t = new Thickness(Value.GetDoubleValue(value, 0));
                    // When the IsNaN check holds, UnsetValue is applied in place of the thickness.
                    if (t.IsNaN())
                    {
                        ApplyPropertyValue(Block.BorderThicknessProperty, DependencyProperty.UnsetValue);
                    }
                    else
                    {
                        ApplyPropertyValue(Block.BorderThicknessProperty, t);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Name-based write entry from PropertyHolder: the first segment of path picks a font
        /// property to convert and assign, and every other path goes to the base implementation.
        /// Each handled branch returns true, including those that ignore null.
        /// </summary>
        public override bool SetProperty(SyncPath path, object value)
        {
            if (path[0] == "FontSize")
            {
                // The value is converted through Value.GetPixelValue with 100 as its argument
                // before reaching FontSize, whose setter still drops results of 1 or below.
                FontSize = (new Value(value).GetPixelValue(100));
                return true;
            }
            else if (path[0] == "FontFamily")
            {
                if (value == null) return true;
                // A family name string is turned into a FontFamily; null returns true without
                // changing anything.
                FontFamily = new FontFamily(Value.GetStringValue(value));
                return true;
            }
            else if (path[0] == "FontWeight")
            {
                if (value == null) return true;
                FontWeight = value;
                return true;
            }
            else if (path[0] == "FontStyle")
            {
                if (value == null) return true;
                FontStyle = value;
                return true;
            }
            else if (path[0] == "FontStretch")
            {
                if (value == null) return true;
                FontStretch = value;
                return true;
            }
            else if (path[0] == "Typeface")
            {
                // Typeface also receives null, which its setter treats as a request to clear the
                // four font properties.
                Typeface = value;
                return true;
            }
            else
            {
                return base.SetProperty(path, value);
            }
        }

        /// <summary>
        /// Name-based read: the base lookup wins when it returns non-null. Otherwise the lookup is
        /// repeated on a PropertyBag around the child of the selection's inline container; with no
        /// container the null from the base is returned.
        /// </summary>
        public override object LookupProperty(SyncPath path, bool useDefault)
        {
            object r = base.LookupProperty(path, useDefault);
            if (r != null) return r;

            var q = InnerSelection.GetInlineContainer();
            if (q == null) return r;
            var pb = new PropertyBag(q.Child);
            r = pb.LookupProperty(path, useDefault);
            return r;
        }

        /// <summary>
        /// Cell spacing of the enclosing Table; non-null input is converted to double with fallback
        /// 0, and null passes through.
        /// </summary>
        public object CellSpacing
        {
            get
            {
                object r = InnerSelection.GetInheritedPropertyValue<Table>(Table.CellSpacingProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    if (value != null) value = Value.GetDoubleValue(value, 0);
                    InnerSelection.ApplyInheritedPropertyValue<Table>(Table.CellSpacingProperty, value);
                }
                catch { }
            }
        }


        /// <summary>
        /// Table pattern property on the enclosing Table, read and written through the generic
        /// Table overloads.
        /// </summary>
        public object TablePattern
        {
            get
            {
                object r = InnerSelection.GetInheritedPropertyValue<Table>(Custom.TablePatternProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                return r;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                // This apply has no try block, so unlike most setters here an exception from it
                // reaches the caller.
                InnerSelection.ApplyInheritedPropertyValue<Table>(Custom.TablePatternProperty, value);
            }
        }


        /// <summary>
        /// Top padding, with the same read-modify-write and NaN fallback as MarginTop.
        /// </summary>
        public object PaddingTop
        {
            get
            {
                object r = GetPropertyValue(Block.PaddingProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Top.IsNaN()) return null;
                return ((Thickness)r).Top;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.PaddingProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Top = Value.GetDoubleValue(value, double.NaN);
                    ApplyPropertyValue(Block.PaddingProperty, t);
                }
                catch { }
            }
        }

        /// <summary>
        /// Bottom padding, handled like PaddingTop on the Bottom side.
        /// </summary>
        public object PaddingBottom
        {
            get
            {
                object r = GetPropertyValue(Block.PaddingProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Bottom.IsNaN()) return null;
                return ((Thickness)r).Bottom;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.PaddingProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Bottom = Value.GetDoubleValue(value, double.NaN);
                    ApplyPropertyValue(Block.PaddingProperty, t);
                }
                catch { }
            }
        }


        /// <summary>
        /// Left padding, handled like PaddingTop on the Left side.
        /// </summary>
        public object PaddingLeft
        {
            get
            {
                object r = GetPropertyValue(Block.PaddingProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Left.IsNaN()) return null;
                return ((Thickness)r).Left;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.PaddingProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Left = Value.GetDoubleValue(value, double.NaN);
                    ApplyPropertyValue(Block.PaddingProperty, t);
                }
                catch { }
            }
        }


        /// <summary>
        /// Right padding, handled like PaddingTop on the Right side.
        /// </summary>
        public object PaddingRight
        {
            get
            {
                object r = GetPropertyValue(Block.PaddingProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Right.IsNaN()) return null;
                return ((Thickness)r).Right;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    object prev = GetPropertyValue(Block.PaddingProperty);
                    Thickness t = default(Thickness);
                    if (prev is Thickness) t = (Thickness)prev;
                    t.Right = Value.GetDoubleValue(value, double.NaN);
                    ApplyPropertyValue(Block.PaddingProperty, t);
                }
                catch { }
            }
        }



        /// <summary>
        /// Uniform padding, read like BorderThickness: a number only when all four sides are equal,
        /// and null otherwise.
        /// </summary>
        public object Padding
        {
            get
            {
                object r = GetPropertyValue(Block.PaddingProperty);
                if (r == DependencyProperty.UnsetValue) return MultiplePropertyValue.Default;
                if (r == null) return null;
                var t = (Thickness)r;
                if (t.Left != t.Right || t.Left != t.Top || t.Left != t.Bottom) return null;
                return ((Thickness)r).Left;
            }
            set
            {
                if (value is MultiplePropertyValue)
                {
                    return;
                }
                try
                {
                    GetPropertyValue(Block.PaddingProperty);
                    // Here the fallback is NaN, so input that cannot be converted builds an
                    // all-NaN Thickness; when the IsNaN check holds for it, UnsetValue is applied
                    // instead of the NaN thickness.
                    Thickness t = new Thickness(Value.GetDoubleValue(value, double.NaN));
                    if (t.IsNaN())
                    {
                        ApplyPropertyValue(Block.PaddingProperty, DependencyProperty.UnsetValue);
                    }
                    else
                    {
                        ApplyPropertyValue(Block.PaddingProperty, t);
                    }
                }
                catch { }
            }
        }
    }

}
