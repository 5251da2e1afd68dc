/*
 * Holds one table pattern group on top of an XML element. Length and InnerBorderThickness are
 * stored directly as attributes of that element. Every cell-formatting property is kept in a WPF
 * Style aimed at TableCell instead. Each cell setter changes the Style, calls Uncache to write the
 * whole Style back into the element as XAML, and then raises change events. This order means
 * listeners always find the XML already updated. The constructor reads that XAML back, so a group
 * saved through Uncache can be rebuilt from its element.
 */
namespace BELRIDOR.AppLibrary {
	using System.Windows;
	using System.Xml.Linq;
	using BELRIDOR.FoundationLibrary;
	using System.Windows.Documents;
	using System.Windows.Markup;

	public class TablePatternGroup : XElementPropertyHolder {
		public int Length {
			// When the attribute is missing, Length is 1.
			get { return base.Element.GetInt ("Length", 1); }
			set {
				base.Element.SetAttribute ("Length", value);
				RaisePropertyChangedEvent ("Length");
			}
		}

		public double? InnerBorderThickness {
			// A missing attribute reads as null, not zero.
			get { return base.Element.GetNullableDouble ("InnerBorderThickness"); }

			set {
				base.Element.SetAttribute ("InnerBorderThickness", value);
				RaisePropertyChangedEvent ("InnerBorderThickness");
			}
		}

		/// <summary>
		/// This is the live style that all cell properties read and write. The XML copy is
		/// refreshed only by Uncache, which runs inside the property setters, so changes made
		/// directly to this field reach the element only on the next setter call.
		/// </summary>
		public Style CellStyle;

		public object TextAlignment {
			// The getter returns whatever the style holds for this property, as an untyped object.
			get { return CellStyle.LookupProperty (TableCell.TextAlignmentProperty); }
			set {
				CellStyle.SetProperty (TableCell.TextAlignmentProperty, value);
				Uncache ();
				RaisePropertyChangedEvent ("TextAlignment");
			}
		}

		public object Background {
			get { return CellStyle.LookupProperty (TextElement.BackgroundProperty); }
			set {
				CellStyle.SetProperty (TextElement.BackgroundProperty, value);
				Uncache ();
				RaisePropertyChangedEvent ("Background");
			}
		}

		public object Foreground {
			get { return CellStyle.LookupProperty (TextElement.ForegroundProperty); }
			set {
				CellStyle.SetProperty (TextElement.ForegroundProperty, value);
				Uncache ();
				RaisePropertyChangedEvent ("Foreground");
			}
		}

		public object Padding {
			get { return CellStyle.LookupProperty (TableCell.PaddingProperty); }
			set {
				CellStyle.SetProperty (TableCell.PaddingProperty, value);
				Uncache ();
				// Setting the whole padding also raises events for all four sides, so bindings on
				// any side refresh. Each side setter raises Padding in turn.
				RaisePropertyChangedEvent ("Padding");
				RaisePropertyChangedEvent ("PaddingLeft");
				RaisePropertyChangedEvent ("PaddingRight");
				RaisePropertyChangedEvent ("PaddingBottom");
				RaisePropertyChangedEvent ("PaddingTop");
			}
		}

		public object PaddingTop {
			// Sides are looked up by string key rather than by a dependency property.
			get { return CellStyle.LookupProperty ("PaddingTop"); }
			set {
				CellStyle.SetProperty ("PaddingTop", value);
				Uncache ();
				RaisePropertyChangedEvent ("Padding");
				RaisePropertyChangedEvent ("PaddingTop");
			}
		}

		public object PaddingBottom {
			get { return CellStyle.LookupProperty ("PaddingBottom"); }
			set {
				CellStyle.SetProperty ("PaddingBottom", value);
				Uncache ();
				RaisePropertyChangedEvent ("Padding");
				RaisePropertyChangedEvent ("PaddingBottom");
			}
		}

		public object PaddingLeft {
			get { return CellStyle.LookupProperty ("PaddingLeft"); }
			set {
				CellStyle.SetProperty ("PaddingLeft", value);
				Uncache ();
				RaisePropertyChangedEvent ("Padding");
				RaisePropertyChangedEvent ("PaddingLeft");
			}
		}

		public object PaddingRight {
			get { return CellStyle.LookupProperty ("PaddingRight"); }
			set {
				CellStyle.SetProperty ("PaddingRight", value);
				Uncache ();
				RaisePropertyChangedEvent ("Padding");
				RaisePropertyChangedEvent ("PaddingRight");
			}
		}

#region Border

		public object BorderThickness {
			get { return CellStyle.LookupProperty (TableCell.BorderThicknessProperty); }
			set {
				CellStyle.SetProperty (TableCell.BorderThicknessProperty, value);
				Uncache ();
				// Like Padding, the whole thickness notifies all four sides, and each side setter
				// notifies the whole.
				RaisePropertyChangedEvent ("BorderThickness");
				RaisePropertyChangedEvent ("BorderThicknessTop");
				RaisePropertyChangedEvent ("BorderThicknessLeft");
				RaisePropertyChangedEvent ("BorderThicknessBottom");
				RaisePropertyChangedEvent ("BorderThicknessRight");
			}
		}

		public object BorderThicknessTop {
			get { return CellStyle.LookupProperty ("BorderThicknessTop"); }
			set {
				CellStyle.SetProperty ("BorderThicknessTop", value);
				Uncache ();
				RaisePropertyChangedEvent ("BorderThickness");
				RaisePropertyChangedEvent ("BorderThicknessTop");
			}
		}

		public object BorderThicknessBottom {
			get { return CellStyle.LookupProperty ("BorderThicknessBottom"); }
			set {
				CellStyle.SetProperty ("BorderThicknessBottom", value);
				Uncache ();
				RaisePropertyChangedEvent ("BorderThickness");
				RaisePropertyChangedEvent ("BorderThicknessBottom");
			}
		}

		public object BorderThicknessLeft {
			get { return CellStyle.LookupProperty ("BorderThicknessLeft"); }
			set {
				CellStyle.SetProperty ("BorderThicknessLeft", value);
				Uncache ();
				RaisePropertyChangedEvent ("BorderThickness");
				RaisePropertyChangedEvent ("BorderThicknessLeft");
			}
		}

		public object BorderThicknessRight {
			get { return CellStyle.LookupProperty ("BorderThicknessRight"); }
			set {
				CellStyle.SetProperty ("BorderThicknessRight", value);
				Uncache ();
				RaisePropertyChangedEvent ("BorderThickness");
				RaisePropertyChangedEvent ("BorderThicknessRight");
			}
		}

		public object BorderBrush {
			get { return CellStyle.LookupProperty (TableCell.BorderBrushProperty); }
			set {
				CellStyle.SetProperty (TableCell.BorderBrushProperty, value);
				Uncache ();
				RaisePropertyChangedEvent ("BorderBrush");
			}
		}

#endregion

#region Font

		public object FontFamily {
			get { return CellStyle.LookupProperty (TextElement.FontFamilyProperty); }
			set {
				CellStyle.SetProperty (TextElement.FontFamilyProperty, value);
				Uncache ();
				RaisePropertyChangedEvent ("FontFamily");
			}
		}

		public object FontSize {
			get { return CellStyle.LookupProperty (TextElement.FontSizeProperty); }
			set {
				CellStyle.SetProperty (TextElement.FontSizeProperty, value);
				Uncache ();
				RaisePropertyChangedEvent ("FontSize");
			}
		}

		public object FontStyle {
			get { return CellStyle.LookupProperty (TextElement.FontStyleProperty); }
			set {
				CellStyle.SetProperty (TextElement.FontStyleProperty, value);
				Uncache ();
				RaisePropertyChangedEvent ("FontStyle");
			}
		}

		public object FontStretch {
			get { return CellStyle.LookupProperty (TextElement.FontStretchProperty); }
			set {
				CellStyle.SetProperty (TextElement.FontStretchProperty, value);
				Uncache ();
				RaisePropertyChangedEvent ("FontStretch");
			}
		}

		public object FontWeight {
			get { return CellStyle.LookupProperty (TextElement.FontWeightProperty); }
			set {
				CellStyle.SetProperty (TextElement.FontWeightProperty, value);
				Uncache ();
				RaisePropertyChangedEvent ("FontWeight");
			}
		}

		public object Typeface {
			get { return CellStyle.LookupProperty ("Typeface"); }
			set {
				CellStyle.SetProperty ("Typeface", value);
				Uncache ();
				// A typeface change also notifies FontFamily, FontStyle and FontWeight, since
				// bindings on those may show parts of it.
				RaisePropertyChangedEvent ("Typeface");
				RaisePropertyChangedEvent ("FontFamily");
				RaisePropertyChangedEvent ("FontStyle");
				RaisePropertyChangedEvent ("FontWeight");
			}
		}

#endregion

		/// <summary>
		/// Starts from an empty TablePatternGroup element, which gets the default TableCell style.
		/// </summary>
		public TablePatternGroup () : this (new XElement ("TablePatternGroup"))
		{
		}

		public TablePatternGroup (XElement el) : base (el)
		{
			// The child name "TablePatterGroup.Style" matches the one Uncache writes, so a saved
			// style is found again here.
			var elStyle = el.XElement ("TablePatterGroup.Style");
			// If there is no saved style child, or it holds no Style element, a blank Style
			// targeting TableCell is created instead.
			if (elStyle == null || elStyle.XElement ("Style") == null) {
				CellStyle = new Style ();
				CellStyle.TargetType = typeof(TableCell);
			} else {
				// The saved Style element is parsed back from XAML text.
				CellStyle = (Style)XamlReader.Parse (elStyle.XElement ("Style").ToString ());
			}
		}

		protected void Uncache ()
		{
			// Gets or creates the style child, then clears it so only one serialized Style is ever
			// stored.
			var el = Element.AcquireXElement ("TablePatterGroup.Style");
			el.RemoveAll ();
			// XamlWriter.Save turns the current style into XAML text, which is parsed into an
			// XElement and stored under the child.
			var el2 = XElement.Parse (XamlWriter.Save (CellStyle));
			el.Add (el2);
		}
	}
}
