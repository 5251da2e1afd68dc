/*
 * Extends WPF Style objects for an editor that previews and edits styles. GeneratePreview picks a
 * sample document or chrome element from the style's exact TargetType and applies the style to
 * part of it. The string-based LookupProperty and SetProperty resolve a name in a fixed order:
 * ChromeProperties, then ConditionProperties, then the target type's own dependency properties,
 * then composite names such as Typeface or MarginLeft. Names in the first two groups are not kept
 * as setters but as "extended properties", serialized into one string stored in the style's
 * Resources. Composite names read or rewrite a single side or corner of a Thickness or
 * CornerRadius setter.
 */
namespace BELRIDOR.AppLibrary {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Documents;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using System.Windows.Media.Effects;
	using System.Linq;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Markup;
	using System.Windows.Media.Animation;
	using System.Windows.Interop;
	using System.Xml.Linq;
	using System.Resources;

	using BELRIDOR.FoundationLibrary;
	using BELRIDOR.AppLibrary;

	/// <summary>
	/// Extension methods for style.
	/// </summary>
	public static class ExtensionMethods_Style {
		/// <summary>
		/// Static, so it is computed once when the class is first used; GeneratePreview falls back
		/// to it whenever the content is not a string.
		/// </summary>
		public static string scPreviewText = "The red cat".Ellipses();
		/// <summary>
		/// Puts the sample block in a new FlowDocument inside a borderless box; MaxHeight caps the
		/// preview size and IsHitTestVisible false keeps it from taking mouse input.
		/// </summary>
		private static RichTextBox WrapInTextBox(this Style self, Block el) {
			return new RichTextBox(new FlowDocument(el)) { BorderThickness = new Thickness(0), MinWidth = 150, MaxHeight = 150, IsHitTestVisible = false };
		}
		/// <summary>
		/// Takes an already built document so a Style set on the document itself is kept.
		/// </summary>
		private static RichTextBox WrapInTextBox(this Style self, FlowDocument doc) {
			return new RichTextBox(doc) { BorderThickness = new Thickness(0), MinWidth = 150, MaxHeight = 150, IsHitTestVisible = false };
		}
		/// <summary>
		/// Generates preview object.
		/// </summary>
		/// <param name="self">The self.</param>
		/// <returns>Object.</returns>
		public static object GeneratePreview(this Style self) {
			// With null content the text previews use scPreviewText and the Border preview gets a
			// null Target.
			return GeneratePreview(self, null);
		}
		/// <summary>
		/// Generates preview object.
		/// </summary>
		/// <param name="self">The self.</param>
		/// <param name="content">The content.</param>
		/// <returns>Object.</returns>
		public static object GeneratePreview(this Style self, object content) {
			// `as` yields null for non-string content such as an element, so the text falls back
			// to the sample, while the Border branch still passes the original content on as
			// Target.
			var text = content as string;
			if (text.IsNull()) {
				text = scPreviewText;
			}

			// Branches test exact TargetType equality, so a style targeting a derived type not
			// listed here, such as Run or Bold, ends in the "No preview available" branch.
			if (self.TargetType == typeof(Border)) {
				// A new ChromePreview is built on each call; the Background comes from the generic
				// LookupProperty, so it is null when the style has no Background setter.
				UIElement prev = new ChromePreview().Target.Clone<UIElement>();
				return new ChromeFactory(prev) {
					ChromeBackground = self.LookupProperty<Brush>(Border.BackgroundProperty),
					ChromeStyle = self,
					Target = content
				}.Generate();
			} else if (self.TargetType == typeof(FlowDocument)) {
				FlowDocument doc = new FlowDocument();
				doc.Blocks.Add(new Paragraph(new Run(text)));
				doc.Style = self;
				return self.WrapInTextBox(doc);
			} else if (self.TargetType == typeof(Paragraph)) {
				// Three paragraphs are created and only the middle one (i == 1) is styled, so its
				// effect shows against unstyled neighbours.
				Section sect = new Section();
				for (int i = 0; i < 3; i++) {
					Paragraph p = new Paragraph();
					sect.Blocks.Add(p);
					p.Inlines.Add(new Run(text));
					if (i == 1) {
						p.Style = self;
					}
				}
				return self.WrapInTextBox(sect);
			} else if (self.TargetType == typeof(Section)) {
				// The styled inner section holds three sample paragraphs and sits between unstyled
				// before and after paragraphs, so its spacing and background show against the
				// surrounding text.
				Section bigsect = new Section();
				Paragraph p = new Paragraph();
				p.Inlines.Add(new Run("Before section".Ellipses()));
				bigsect.Blocks.Add(p);
				Section sect = new Section();
				sect.Style = self;
				bigsect.Blocks.Add(sect);
				for (int i = 0; i < 3; i++) {
					p = new Paragraph();
					p.Inlines.Add(new Run(text));
					sect.Blocks.Add(p);
				}
				p = new Paragraph();
				p.Inlines.Add(new Run("After section".Ellipses()));
				bigsect.Blocks.Add(p);
				return self.WrapInTextBox(bigsect);
			} else if (self.TargetType == typeof(Inline) || self.TargetType ==typeof(Span)) {
				// Only the word "red" is inside the styled Span; a style whose TargetType is
				// Inline can be applied to it because Span derives from Inline.
				Paragraph p = new Paragraph();
				p.Inlines.Add(new Run("The "));
				Span span = new Span(new Run("red"));
				span.Style = self;
				p.Inlines.Add(span);
				p.Inlines.Add(new Run(" " + "cat".Ellipses()));
				return self.WrapInTextBox(p);
			} else if (self.TargetType == typeof(Hyperlink)) {
				Paragraph p = new Paragraph();
				p.Inlines.Add(new Run("The "));
				Hyperlink span = new Hyperlink(new Run("red"));
				span.Style = self;
				p.Inlines.Add(span);
				p.Inlines.Add(new Run(" " + "cat".Ellipses()));
				return self.WrapInTextBox(p);
			} else if (self.TargetType == typeof(List)) {
				List list = new AppLibrary.TextListFactory() { ItemCount = 3, ListStyle = self }.Generate();
				return self.WrapInTextBox(list);
			} else if (self.TargetType == typeof(ListItem)) {
				// Here the style goes to each generated item rather than to the list.
				List list = new AppLibrary.TextListFactory() {
					ItemCount = 3,
					ItemStyle = self
				}.Generate();
				return self.WrapInTextBox(list);
			} else if (self.TargetType == typeof(Table)) {
				Table table = new AppLibrary.TextTableFactory() {
					TableStyle = self,
					RowCount = 2,
					ColumnCount = 2,
					BodyCellText = "Table cell text"
				}.Generate();
				return self.WrapInTextBox(table);
			} else if (self.TargetType == typeof(TableRow)) {
				// Four rows instead of two, so the row style is seen repeated down the table.
				Table table = new AppLibrary.TextTableFactory() {
					TableRowStyle = self,
					RowCount = 4,
					ColumnCount = 2,
					BodyCellText = "Table cell text"
				}.Generate();
				return self.WrapInTextBox(table);
			} else if (self.TargetType == typeof(TableCell)) {
				// CellSpacing 2 keeps the styled cells apart so each cell's own border and
				// background stay visible.
				Table table = new AppLibrary.TextTableFactory() {
					CellStyle = self,
					RowCount = 2,
					ColumnCount = 2,
					CellSpacing = 2,
					BodyCellText = "Table cell text"
				}.Generate();
				return self.WrapInTextBox(table);
			} else {
				Paragraph p = new Paragraph();
				p.Inlines.Add(new Run("No preview available".Paren()));
				return self.WrapInTextBox(p); ;
			}
		}
		/// <summary>
		/// Looks up the value that the style sets for a property.
		/// </summary>
		/// <param name="self">The self object</param>
		/// <param name="prop">The dependency property to look up.</param>
		/// <returns>Looked up value or UnsetValue if not found</returns>
		public static object LookupProperty(this Style self,DependencyProperty prop) {
			// OfType skips setter entries that are not plain Setters; the first match wins.
			// UnsetValue, rather than null, lets callers tell "no setter" apart from a setter
			// whose value is null.
			Setter setter = self.Setters.OfType<Setter>().FirstOrDefault(p => p.Property == prop);
			if (setter != null) {
				return setter.Value;
			};
			return DependencyProperty.UnsetValue;
		}
		/// <summary>
		/// A missing setter gives default(T), null for reference types and zero for value types; a
		/// stored value that is not a T makes the cast throw InvalidCastException.
		/// </summary>
		public static T LookupProperty<T>(this Style self, DependencyProperty prop) {
			Setter setter = self.Setters.OfType<Setter>().FirstOrDefault(p => p.Property == prop);
			if (setter != null) {
				return (T)setter.Value;
			};
			return default(T);
		}
		/// <summary>
		/// Extended names return the stored string, not a typed value.
		/// </summary>
		public static object LookupProperty(this Style self,string d) {
			DependencyProperty prop = null;
			prop = typeof(ChromeProperties).TryGetDependencyProperty(d);
			if (prop != null) {
				return self.GetExtendedProperty(d);
			}
			prop = typeof(ConditionProperties).TryGetDependencyProperty(d);
			if (prop != null) {
				return self.GetExtendedProperty(d);
			}

			prop = self.TargetType.TryGetDependencyProperty(d);
			if (prop != null) {
				return self.LookupProperty(prop);
			} else if (d == "Typeface") {
				// Typeface has no setter of its own, so it is composed from four font setters.
				// Without a FontFamily setter the result is UnsetValue; the other parts default to
				// Normal. Example: a family setter plus a Bold weight setter gives
				// Typeface(family, Normal, Bold, Normal).
				object ff = self.LookupProperty(TextElement.FontFamilyProperty);
				object fs = self.LookupProperty(TextElement.FontStretchProperty);
				object fs2 = self.LookupProperty(TextElement.FontStyleProperty);
				object fw = self.LookupProperty(TextElement.FontWeightProperty);
				if ((ff == null) || (ff == DependencyProperty.UnsetValue)) {
					return DependencyProperty.UnsetValue;
				}
				if ((fs == null) || (fs == DependencyProperty.UnsetValue)) {
					fs = FontStretches.Normal;
				}
				if ((fw == null) || (fw == DependencyProperty.UnsetValue)) {
					fw = FontWeights.Normal;
				}
				if ((fs2 == null) || (fs2 == DependencyProperty.UnsetValue)) {
					fs2 = FontStyles.Normal;
				}
				return new Typeface((FontFamily)ff, (FontStyle)fs2, (FontWeight)fw, (FontStretch)fs);
			} else if (d.StartsWith("BorderThickness") && (d != "BorderThickness")) {
				var prop2 = self.TargetType.TryGetDependencyProperty("BorderThickness");
				var st = self.GetSetter(prop2);
				if (st == null) {
					return DependencyProperty.UnsetValue;
				} else {
					var value = (Thickness)st.Value;
					if (d == "BorderThicknessLeft") {
						return value.Left;
					} else if (d == "BorderThicknessRight") {
						return value.Right;
					} else if (d == "BorderThicknessTop") {
						return value.Top;
					} else if (d == "BorderThicknessBottom") {
						return value.Bottom;
					} else {
						throw new NotImplementedException();
					}
				}
			} else if (d.StartsWith("Margin") && (d != "Margin")) {
				var prop2 = self.TargetType.TryGetDependencyProperty("Margin");
				var st = self.GetSetter(prop2);
				if (st == null) {
					return DependencyProperty.UnsetValue;
				} else {
					var value = (Thickness)st.Value;
					if (d == "MarginLeft") {
						return value.Left;
					} else if (d == "MarginRight") {
						return value.Right;
					} else if (d == "MarginTop") {
						return value.Top;
					} else if (d == "MarginBottom") {
						return value.Bottom;
					} else {
						throw new NotImplementedException();
					}
				}
			} else if (d.StartsWith("Padding") && (d != "Padding")) {
				var prop2 = self.TargetType.TryGetDependencyProperty("Padding");
				var st = self.GetSetter(prop2);
				if (st == null) {
					return DependencyProperty.UnsetValue;
				} else {
					var value = (Thickness)st.Value;
					if (d == "PaddingLeft") {
						return value.Left;
					} else if (d == "PaddingRight") {
						return value.Right;
					} else if (d == "PaddingTop") {
						return value.Top;
					} else if (d == "PaddingBottom") {
						return value.Bottom;
					} else {
						throw new NotImplementedException();
					}
				}
			} else if (d.StartsWith("CornerRadius") && (d != "CornerRadius")) {
				var prop2 = self.TargetType.TryGetDependencyProperty("CornerRadius");
				var st = self.GetSetter(prop2);
				if (st == null) {
					return DependencyProperty.UnsetValue;
				} else {
					var value = (CornerRadius)st.Value;
					if (d == "CornerRadiusTopLeft") {
						return value.TopLeft;
					} else if (d == "CornerRadiusTopRight") {
						return value.TopRight;
					} else if (d == "CornerRadiusBottomLeft") {
						return value.BottomLeft;
					} else if (d == "CornerRadiusBottomRight") {
						return value.BottomRight;
					} else {
						throw new NotImplementedException();
					}
				}
			} else {
				return DependencyProperty.UnsetValue;
			}
		}
		/// <summary>
		/// Gets the setter for a dependency property, adding one if there is none.
		/// </summary>
		/// <param name="prop">The dependency property to look up.</param>
		/// <returns>Setter for item</returns>
		public static Setter AcquireSetter(this Style self, DependencyProperty prop) {
			// The new setter starts with a null value for the caller to fill in; adding to the
			// Setters of a style that WPF has already sealed throws InvalidOperationException.
			Setter setter = self.GetSetter(prop);
			if (setter == null) {
				setter = new Setter(prop, null);
				self.Setters.Add(setter);
			};
			return setter;
		}
		/// <summary>
		/// Looks up a setter.
		/// </summary>
		/// <param name="prop">The dependency property to look up.</param>
		/// <returns>Setter for item or null</returns>
		public static Setter GetSetter(this Style self, DependencyProperty prop) {
			Setter setter = self.Setters.OfType<Setter>().FirstOrDefault(p => p.Property == prop);
			return setter;
		}
		public static Setter GetSetter(this Style self,string d) {
			// Only the target type's own properties are searched, so extended and composite names
			// give null here.
			var prop=self.TargetType.TryGetDependencyProperty(d);
			if (prop==null) { return null; }
			return self.GetSetter(prop);
		}
		/// <summary>
		/// Sets a property of a style.
		/// </summary>
		/// <param name="d">The name of the property to set.</param>
		/// <param name="valuearg">The value to set.</param>
		/// <returns>True if the property was recognized.</returns>
		public static bool SetProperty(this Style self,string d,object valuearg) {
			// Uses the same resolution order as the string LookupProperty; it returns false only
			// when no branch recognizes the name.
			DependencyProperty prop = null;
			prop = typeof(ChromeProperties).TryGetDependencyProperty(d);
			if (prop != null) {
				self.SetExtendedProperty(d, valuearg);
				return true;
			}
			prop = typeof(ConditionProperties).TryGetDependencyProperty(d);
			if (prop != null) {
				self.SetExtendedProperty(d,valuearg);
				return true;
			}
			prop = self.TargetType.TryGetDependencyProperty(d);
			if (prop != null) {
				return self.SetProperty(prop,valuearg);
			} else if (d == "Typeface") {
				// A null Typeface clears all four font setters through the name path; a non-null
				// value that is not a Typeface throws InvalidCastException.
				if (valuearg == null) {
					self.SetProperty("FontFamily",null);
					self.SetProperty("FontStyle", null);
					self.SetProperty("FontWeight",null);
					self.SetProperty("FontStretch", null);
				} else {
					var vt = (Typeface)valuearg;
					self.SetProperty("FontFamily", vt.FontFamily);
					self.SetProperty("FontStyle",vt.Style);
					self.SetProperty("FontWeight",vt.Weight);
					self.SetProperty("FontStretch",vt.Stretch);
				}
				return true;
			} else if (d.StartsWith("BorderThickness") && (d != "BorderThickness")) {
				var prop2 = self.TargetType.TryGetDependencyProperty("BorderThickness");
				var st = self.GetSetter(prop2);
				if (st == null) {
					if ((valuearg == null) || (valuearg == DependencyProperty.UnsetValue)) {
						return true;
					}
				}
				Thickness value = new Thickness();
				if (st==null) {
					st = new Setter(prop2, value);
					self.Setters.Add(st);
				}
				else {
					value = (Thickness)st.Value;
				}
				if (d == "BorderThicknessBottom") {
					value.Bottom = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "BorderThicknessLeft") {
					value.Left = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "BorderThicknessRight") {
					value.Right = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "BorderThicknessTop") {
					value.Top = Value.GetDoubleValue(valuearg, 0);
				}
				// Thickness is a struct, so the local copy was edited; writing it back to the
				// setter is what stores the change.
				st.Value = value;
				return true;
			} else if (d.StartsWith("Margin") && (d != "Margin")) {
				var prop2 = self.TargetType.TryGetDependencyProperty("Margin");
				var st = self.GetSetter(prop2);
				if (st == null) {
					if ((valuearg == null) || (valuearg == DependencyProperty.UnsetValue)) {
						return true;
					}
				}
				Thickness value = new Thickness();
				if (st == null) {
					st = new Setter(prop2, value);
					self.Setters.Add(st);
				} else {
					value = (Thickness)st.Value;
				}
				if (d == "MarginBottom") {
					value.Bottom = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "MarginLeft") {
					value.Left = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "MarginRight") {
					value.Right = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "MarginTop") {
					value.Top = Value.GetDoubleValue(valuearg, 0);
				}
				st.Value = value;
				return true;
			} else if (d.StartsWith("Padding") && (d != "Padding")) {
				var prop2 = self.TargetType.TryGetDependencyProperty("Padding");
				var st = self.GetSetter(prop2);
				if (st == null) {
					if ((valuearg == null) || (valuearg == DependencyProperty.UnsetValue)) {
						return true;
					}
				}
				Thickness value = new Thickness();
				if (st == null) {
					st = new Setter(prop2, value);
					self.Setters.Add(st);
				} else {
					value = (Thickness)st.Value;
				}
				if (d == "PaddingBottom") {
					value.Bottom=Value.GetDoubleValue(valuearg,0);
				} else if (d == "PaddingLeft") {
					value.Left = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "PaddingRight") {
					value.Right = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "PaddingTop") {
					value.Top = Value.GetDoubleValue(valuearg, 0);
				}
				st.Value = value;
				return true;
			} else if (d.StartsWith("CornerRadius") && (d != "CornerRadius")) {
				var prop2 = self.TargetType.TryGetDependencyProperty("CornerRadius");
				var st = self.GetSetter(prop2);
				if (st == null) {
					if ((valuearg == null) || (valuearg == DependencyProperty.UnsetValue)) {
						return true;
					}
				}
				CornerRadius value = new CornerRadius();
				if (st == null) {
					st = new Setter(prop2, value);
					self.Setters.Add(st);
				} else {
					value = (CornerRadius)st.Value;
				}
				if (d == "CornerRadiusBottomRight") {
					value.BottomRight = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "CornerRadiusBottomLeft") {
					value.BottomLeft = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "CornerRadiusTopLeft") {
					value.TopLeft = Value.GetDoubleValue(valuearg, 0);
				} else if (d == "CornerRadiusTopRight") {
					value.TopRight = Value.GetDoubleValue(valuearg, 0);
				}
				st.Value = value;
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// Sets the specified dependency property.
		/// </summary>
		/// <param name="prop">The dependency property to set.</param>
		/// <param name="valuearg">The value to set.</param>
		public static bool SetProperty(this Style self,DependencyProperty prop, object valuearg) {
			// A property object held in a static field of ChromeProperties or ConditionProperties
			// is stored as an extended property under its Name, not as a setter.
			if (typeof(ChromeProperties).HasStaticFieldValue(prop)) {
				self.SetExtendedProperty(prop.Name, valuearg);
				return true;
			}
			if (typeof(ConditionProperties).HasStaticFieldValue(prop)) {
				self.SetExtendedProperty(prop.Name, valuearg);
				return true;
			}
			var val = valuearg;
			var setter = self.GetSetter(prop);

			// Null or UnsetValue removes the setter, and the call reports true whether or not one
			// existed.
			if ((valuearg == null) || (valuearg == DependencyProperty.UnsetValue)) {
				if (setter != null) {
					self.Setters.Remove(setter);
					return true;
				} else {
					return true;
				}
			}

			if ((valuearg == null) || (valuearg == DependencyProperty.UnsetValue)) {
				val = prop.DefaultMetadata.DefaultValue;
			} else {
				// The argument is converted to the property's type, with the property's default
				// metadata value passed along.
				val = Value.SafeGetValue(prop.PropertyType, valuearg, prop.DefaultMetadata.DefaultValue);
			}

			// An existing setter is updated in place, so this path never adds a second setter for
			// a property.
			if (setter != null) {
				setter.Value = val;
				return true;
			}
			setter = new Setter(prop, val);
			self.Setters.Add(setter);
			return true;
		}
		/// <summary>
		/// Extended properties live in the first string value the Resources enumeration yields; a
		/// null style gives null.
		/// </summary>
		public static string GetExtendedProperty(this Style self,string name) {
			if (self == null) return null;

			string xml=null;
			foreach(object obj in self.Resources.Values) {
				if (obj is string) {
					xml = obj as string;
					break;
				}
			}
			// The literal text {x:Null} is treated the same as an empty string.
			if (xml == "{x:Null}") { xml = ""; }
			if (xml.IsNull()) { return null; }
			var dict = new CustomStringDictionary(xml);
			var str = dict.GetString(name, null);
			return str;
		}
		public static void SetExtendedProperty(this Style self,string name,object val) {
			// UnsetValue counts as null, which removes the name.
			if (val == DependencyProperty.UnsetValue) { val = null; }
			string xml = "";
			string loc = null;
			foreach (object obj in self.Resources.Values) {
				if (obj is string) {
					xml = obj as string;
					// The resource key is remembered so the rewrite replaces that same entry
					// instead of adding another.
					loc = (string)self.Resources.LookupResourceName(obj);
					break;
				}
			}

			if (xml == "{x:Null}") { xml = ""; }

			var dict = new CustomStringDictionary(xml);
			// When IsNull reports the converted value, the name is removed from the dictionary;
			// otherwise it is stored.
			var sv = Value.GetStringValue(val, "");
			if (sv.IsNull()) {
				dict.Remove(name);
			} else {
				dict[name] = sv;
			}
			var nxml = dict.ToString();
			// If the reserialized text counts as null and a resource already existed, that
			// resource is removed. Otherwise it is stored under the old key, or under a new "E_"
			// key followed by a 32-digit hyphenless GUID.
			if (nxml.IsNull() && (loc!=null)) {
				self.Resources.Remove(loc);
			} else {
				if (loc == null) {
					loc = "E_" + Guid.NewGuid().ToString("N");
				}
				self.Resources[loc] = nxml;
			}
		}
		/// <summary>
		/// Parsing ignores case; a missing name returns default(T), the enum's zero value, and text
		/// matching no member makes Enum.Parse throw ArgumentException.
		/// </summary>
		public static T GetExtendedPropertyEnum<T>(this Style self,string name) {
			var xml = self.GetExtendedProperty(name);
			if (xml==null) { return default(T); }
			return (T)Enum.Parse(typeof(T), xml, true);
		}
		public static StringList GetExtendedPropertyList(this Style self, string name) {
			// Defaults the parse method to EscapedPipeAllowEmpty.
			return GetExtendedPropertyList(self, name , StringParseMethod.EscapedPipeAllowEmpty);
		}
		public static StringList GetExtendedPropertyList(this Style self, string name, StringParseMethod sm) {
			var xml = self.GetExtendedProperty(name);
			return new StringList(xml, sm);
		}
		public static bool GetExtendedPropertyBool(this Style self, string name) {
			var xml = self.GetExtendedProperty(name);
			// The stored string, or null when the name is absent, is handed to Value.GetBoolValue.
			return Value.GetBoolValue(xml);
		}
	}
}
