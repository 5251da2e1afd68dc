/*
 * UIBrush wraps a WPF brush as a dependency object with bindable properties: the brush as
 * Background, a readable Foreground, the red, green, blue and transparency of its solid color or
 * first gradient stop, and a Caption. The constructor derives the channels and Foreground from the
 * brush once, so assigning Background later leaves them unchanged. BrushType and
 * PrimarySystemColor, by contrast, inspect Background each time they are read.
 */
namespace BELRIDOR.AppLibrary {
	using System.Linq;
	using System.Windows;
	using System.Windows.Media;

	/// <summary>A class with brush info.</summary>
	public class UIBrush : DependencyObject {
		public static readonly DependencyProperty ForegroundProperty =
			DependencyProperty.Register("Foreground", typeof(Brush), typeof(UIBrush));
		public Brush Foreground {
			get { return (Brush)GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}
		public static readonly DependencyProperty BackgroundProperty =
			DependencyProperty.Register("Background", typeof(Brush), typeof(UIBrush));
		public Brush Background {
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
		}
		public static readonly DependencyProperty RedProperty =
			DependencyProperty.Register("Red", typeof(double), typeof(UIBrush));
		public double Red {
			get { return (double)GetValue(RedProperty); }
			set { SetValue(RedProperty, value); }
		}
		public static readonly DependencyProperty BlueProperty =
			DependencyProperty.Register("Blue", typeof(double), typeof(UIBrush));
		public double Blue {
			get { return (double)GetValue(BlueProperty); }
			set { SetValue(BlueProperty, value); }
		}
		public static readonly DependencyProperty GreenProperty =
			DependencyProperty.Register("Green", typeof(double), typeof(UIBrush));
		public double Green {
			get { return (double)GetValue(GreenProperty); }
			set { SetValue(GreenProperty, value); }
		}
		public static readonly DependencyProperty TransparencyProperty =
			DependencyProperty.Register("Transparency", typeof(double), typeof(UIBrush));
		public double Transparency {
			get { return (double)GetValue(TransparencyProperty); }
			set { SetValue(TransparencyProperty, value); }
		}
		public static readonly DependencyProperty CaptionProperty =
			DependencyProperty.Register("Caption", typeof(string), typeof(UIBrush));
		public string Caption {
			get { return (string)GetValue(CaptionProperty); }
			set { SetValue(CaptionProperty, value); }
		}
		/// <summary>
		/// Classified by Background's runtime type; a null Background or any other brush kind
		/// yields "(bad)".
		/// </summary>
		public string BrushType {
			get {
				if (Background is SolidColorBrush) return "Solid";
				if (Background is LinearGradientBrush) return "Linear";
				if (Background is RadialGradientBrush) return "Radial";
				return "(bad)";
			}
		}
		public Color PrimarySystemColor {
			get {
				if (Background is SolidColorBrush) return (Background as SolidColorBrush).Color;
				// For either gradient kind the primary color is the first stop's color.
				if (Background is LinearGradientBrush) return (Background as LinearGradientBrush).GradientStops[0].Color;
				if (Background is RadialGradientBrush) return (Background as RadialGradientBrush).GradientStops[0].Color;
				return Colors.Transparent;
			}
		}
		/// <summary>
		/// name can be any object and its ToString becomes the Caption; a null name leaves Caption
		/// unset.
		/// </summary>
		public UIBrush(object name, Brush c) {
			if (name != null) Caption = name.ToString();
			Background = c;
			Foreground = Brushes.Black;
			SolidColorBrush sb = c as SolidColorBrush;
			if (sb != null) {
				Red = sb.Color.R;
				Blue = sb.Color.B;
				Green = sb.Color.G;
				// Transparency inverts alpha: an opaque color (A = 255) gives 0 and a fully
				// transparent one (A = 0) gives 255.
				Transparency = 0xff - sb.Color.A;
				int lightness = sb.Color.GetLightness();
				// Dark colors get white text: a lightness of 100 is below 128, so Foreground
				// switches from black to white.
				if (lightness < 128) {
					Foreground = Brushes.White;
				}
			}
			// A SolidColorBrush is not a GradientBrush, so at most one of the two blocks runs; a
			// gradient with no stops keeps zero channels and black text.
			GradientBrush gb = c as GradientBrush;
			if (gb != null && gb.GradientStops.Count > 0) {
				Color color = gb.GradientStops.First().Color;
				Red = color.R;
				Blue = color.B;
				Green = color.G;
				Transparency = 0xff - color.A;
				int lightness = color.GetLightness();
				if (lightness < 128) {
					Foreground = Brushes.White;
				}
			}
		}
	}
}
