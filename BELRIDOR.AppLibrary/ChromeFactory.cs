/*
 * ChromePreview shows a sample text panel. On Update it rebuilds that panel, wrapped in chrome
 * taken from a property bag. ChromeFactory reads chrome values attached to a source object through
 * ChromeProperties. Its Generate method then either returns the target as it is or wraps it in a
 * Border with those margin, corner, thickness, brush, padding and style settings. FlowDocuments,
 * Paragraphs, Panels and strings each get their own kind of child inside the Border, and any other
 * target is rejected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary {
	public class ChromePreview : UserControl {
		public UIElement Target { get; set; }

		public ChromeFactory ChromeFactory { get; set; }

		/// <summary>
		/// Builds a small panel holding a sample sentence and keeps it as Target, so there is
		/// something to preview before any chrome is applied.
		/// </summary>
		public ChromePreview ()
		{
			var sp = new StackPanel ();
			sp.Margin = new Thickness (2);
			var tf = new TextBlock ();
			sp.Children.Add (tf);
			Run run = new Run ();
			run.Text = "A fox with red sox";
			tf.Inlines.Add (run);
			Target = sp;
			Content = Target;
		}

		public void Update (FoundationLibrary.PropertyBag bag)
		{
			// Works on a clone, so Target stays unchanged and each Update starts again from the
			// plain sample.
			var cf = new ChromeFactory (Target.Clone<UIElement> ());
			cf.ApplySyncPathGroup (bag, typeof(ChromeProperties));
			Content = cf.Generate ();
		}
	}

	public class ChromeFactory: DependencyObject {
		DependencyObject Source { get; set; }

		public object Target { get; set; }

		public Thickness? ChromeBorderThickness { get; set; }

		public Brush ChromeBorderBrush { get; set; }

		public CornerRadius? ChromeCornerRadius { get; set; }

		public Thickness? ChromeMargin { get; set; }

		public Thickness? ChromePadding { get; set; }

		public Style ChromeStyle { get; set; }

		public Brush ChromeBackground { get; set; }

		/// <summary>
		/// Copies the chrome values attached to the source. ChromeBackground is not read here and
		/// stays null unless a caller sets it.
		/// </summary>
		public ChromeFactory (DependencyObject source)
		{
			Source = source;
			Target = source;
			ChromeBorderThickness = ChromeProperties.GetChromeBorderThickness (Source);
			ChromeBorderBrush = ChromeProperties.GetChromeBorderBrush (Source);
			ChromeCornerRadius = ChromeProperties.GetChromeCornerRadius (Source);
			ChromeMargin = ChromeProperties.GetChromeMargin (Source);
			ChromePadding = ChromeProperties.GetChromePadding (Source);
			ChromeStyle = ChromeProperties.GetChromeStyle (Source);
		}

		public DependencyObject Generate ()
		{
			if (Target == null) {
				Target = Source;
			}
			// background is never set to true in this method, so the early return depends only on
			// ChromeBorderThickness and ChromeStyle.
			bool background = false;

			var fsrc = Source as FlowDocument;
			var ftar = Target as FlowDocument;

			var psrc = Source as Paragraph;
			var ptar = Target as Paragraph;
			var im = Source as Panel;
			var px = Target as Panel;

			var cs = ChromeStyle;
			// With no border thickness and no style there is nothing to draw. The target is
			// returned as it is, and a non-DependencyObject is wrapped in a ContentPresenter.
			if (ChromeBorderThickness == null
			    && cs == null
			    && background == false) {
				if (Target is DependencyObject) {
					return (DependencyObject)Target;
				} else {
					return new ContentPresenter () { Content = Target };
				}
			}

			var ch = new Border ();
			ch.Style = cs;

			if (ChromeMargin != null) {
				ch.Margin = ChromeMargin.Value;
			}
			if (ChromeCornerRadius != null) {
				// A corner radius that is NaN is skipped, so the Border keeps its default corners.
				if (!ChromeCornerRadius.Value.IsNaN ()) {
					ch.CornerRadius = ChromeCornerRadius.Value.Patch ();
				}
			}
			if (ChromeBorderThickness != null) {
				ch.BorderThickness = ChromeBorderThickness.Value.Patch ();
			}
			if (ChromeBorderBrush != null) {
				ch.BorderBrush = ChromeBorderBrush;
			}
			if (ChromePadding != null) {
				ch.Padding = ChromePadding.Value;
			}
			// A FlowDocument is hosted in a scroll viewer, its source background moves onto the
			// Border, and the document itself is made transparent so that background shows
			// through.
			if (ftar != null) {
				if (fsrc != null) {
					ch.Background = fsrc.Background;
				}
				var sv = new FlowDocumentScrollViewer ();
				sv.Document = ftar;
				ch.Child = sv;
				ftar.Background = Brushes.Transparent;
			} else if (ptar != null) {
				if (psrc != null) {
					ch.Background = psrc.Background;
				}
				var tb = new TextBlock ();
				// The inlines are cloned from the source paragraph into a TextBlock rather than
				// moved.
				foreach (var inline in psrc.Inlines) {
					tb.Inlines.Add (inline.Clone<Inline> ());
				}
				ch.Child = tb;
			} else if (px != null) {
				if (im != null) {
					ch.Background = im.Background;
				}
				ch.Child = px;
			} else if (Target is string) {
				var cp = new ContentPresenter ();
				cp.HorizontalAlignment = HorizontalAlignment.Center;
				cp.Content = Target;
				ch.Child = cp;
			} else {
				throw new NotSupportedException ();
			}

			// ChromeBackground is applied last, so it overrides any background copied from the
			// source.
			if (ChromeBackground != null) {
				ch.Background = ChromeBackground;
			}
			return ch;
		}
	}
}
