/*
 * Button whose content is a "Select Color..." label above a preview strip painted with the current
 * color. Clicking it opens PickColorDialogPage in a modal Dialog. On confirmation, the button
 * stores the chosen color and raises Pane.SyncValueChangedEvent for the enclosing pane.
 * SelectedColor and SyncValue read and write the same field, and both setters rebuild the content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Return color or null for button
	/// </summary>
	public class ColorPickButton : Button, IValueHolder
	{
		/// <summary>
		/// Held as object so SyncValue can store any value; SelectedColor then yields null when the
		/// stored object is not a Color.
		/// </summary>
		private Object _mSelectedColor;
		public Color? SelectedColor {
			get { return _mSelectedColor as Color?; }
			set {
				_mSelectedColor = value;
				Reconfigure();
			}
		}			
		public string PreviewText { get; set; }
		public bool IsReadOnly { get; set; }

		/// <summary>
		/// The content is not built here; it first appears when SelectedColor or SyncValue is set,
		/// since only those setters call Reconfigure.
		/// </summary>
		public ColorPickButton() {
			Margin = new Thickness(0, 5, 0, 5);
			HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
		}

		/// <summary>
		/// Replaces the whole content on each call; with no color, the preview strip keeps its
		/// default background.
		/// </summary>
		protected void Reconfigure() {
			var sp = new StackPanel() { MinWidth = 100 };
			var s1 = "Select Color...";
			var tb1 = new TextBlock(new Run(s1)) { TextAlignment = System.Windows.TextAlignment.Center, Margin = new Thickness(5), HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
			sp.Children.Add(tb1);
			var tb2 = new TextBlock(new Run(("preview").Paren())) { TextAlignment = System.Windows.TextAlignment.Center, Margin = new Thickness(5), HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
			sp.Children.Add(tb2);
			if (SelectedColor != null) {
				tb2.Background = new SolidColorBrush((Color)SelectedColor);
			}
			Content = sp;
		}

		protected override void OnClick() {
			base.OnClick();
			var pagec = new PickColorDialogPage();
			pagec.SelectedColor = SelectedColor;	// Allow uninitialized
			pagec.InitializeComponent();
			var dlg = new Dialog(pagec);
			bool? rslt = dlg.Run(this);
			if (rslt.IsTrue()) {
				// The setter rebuilds the preview before the change event goes out, so listeners
				// see the updated button.
				SelectedColor = pagec.ColorTable.SelectedSystemColor;
				RaiseSyncValueChangedEvent();
			} else {
				// Leave unchanged
			}
		}

		/// <summary>
		/// Returns the raised args so a caller can inspect them after routing.
		/// </summary>
		public RoutedEventArgs RaiseSyncValueChangedEvent() {
			var e = new RoutedEventArgs(Pane.SyncValueChangedEvent, this);
			this.RaiseEvent(e);
			return e;
		}

		public object SyncValue {
			get { return _mSelectedColor; }
			set {
				_mSelectedColor = value;
				Reconfigure();
			}
		}
	}
}
