/*
 * Offers six control types as radio buttons, each next to a live sample control. The checked
 * button's type is kept in _mSelectedType, so CreateControl() can build a fresh control of that
 * type. Samples are named after their type, and OnTextChanged uses those names to copy the caption
 * typed into registry_Text onto them. OnInputChanged shows the caption editors only for the types
 * that display a caption.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System;

namespace BELRIDOR.AppLibrary {
	public class InsertControlDialogPage : DialogPage<InsertControlPageContent> {
		public override bool OnCommand(CommandContext cc) {
			return base.OnCommand(cc);
		}

		public InsertControlDialogPage() {
			InitializeComponent();
			Title = "Insert Control";
			DialogTitle = Title;
			StartupSize = new Size(400, 500.0);
		}

		/// <summary>
		/// Builds one row with the radio button on the left and a sample of the type in its Tag on
		/// the right. Tag must already hold a Type because CreateControl reads it at once, and the
		/// name given here is what OnTextChanged looks up later. All buttons share the group
		/// "Controls", so checking one unchecks the others.
		/// </summary>
		void AddControl(System.Windows.Controls.RadioButton b, string name) {
			b.Checked += b_Checked;
			b.GroupName = "Controls";

			StackPanel panel = new StackPanel{ Margin = new Thickness(0, 16, 0, 0), Orientation = Orientation.Horizontal};
			StackPanel stackLeft = new StackPanel { Margin = new Thickness(0, 0, 16, 0) };
			panel.Children.Add(stackLeft);
			stackLeft.MinWidth = 150;
			stackLeft.Children.Add(b);

			StackPanel stackRight = new StackPanel();
			panel.Children.Add(stackRight);
			stackRight.MinWidth = 150;
			System.Windows.Controls.Control ctrl = CreateControl((Type)b.Tag);
			ctrl.Name = name;
			stackRight.Children.Add(ctrl);

			Content._mBody.Children.Add(panel);
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
		}

		public override void LoadFromBackend() {
			System.Windows.Controls.RadioButton rb1 = new System.Windows.Controls.RadioButton();
			rb1.Content = "Text Input (Text Box)";
			rb1.Tag = typeof(System.Windows.Controls.TextBox);
			AddControl(rb1, "TextBox");
			// Checked only after AddControl has attached b_Checked, so the handler runs and
			// _mSelectedType starts as TextBox.
			rb1.IsChecked = true;

			System.Windows.Controls.RadioButton rb2 = new System.Windows.Controls.RadioButton();
			rb2.Content = "Check Box";
			rb2.Tag = typeof(System.Windows.Controls.CheckBox);
			AddControl(rb2, "CheckBox");

			System.Windows.Controls.RadioButton rb3 = new System.Windows.Controls.RadioButton();
			rb3.Content = "Radio Button";
			rb3.Tag = typeof(System.Windows.Controls.RadioButton);
			AddControl(rb3, "RadioButton");

			System.Windows.Controls.RadioButton rb4 = new System.Windows.Controls.RadioButton();
			rb4.Content = "Combo Box (Drop Down)";
			rb4.Tag = typeof(System.Windows.Controls.ComboBox);
			AddControl(rb4, "ComboBox");

			System.Windows.Controls.RadioButton rb5 = new System.Windows.Controls.RadioButton();
			rb5.Content = "List Box";
			rb5.Tag = typeof(System.Windows.Controls.ListBox);
			AddControl(rb5, "ListBox");

			System.Windows.Controls.RadioButton rb6 = new System.Windows.Controls.RadioButton();
			rb6.Content = "Button";
			rb6.Tag = typeof(System.Windows.Controls.Button);
			AddControl(rb6, "Button");

			base.LoadFromBackend();
		}

		/// <summary>
		/// Set only by b_Checked, and null before any button is checked.
		/// </summary>
		Type _mSelectedType;
		private void b_Checked(object sender, RoutedEventArgs e) {
			// Because of the "as" cast, a Tag that is not a Type gives null, which CreateControl
			// turns into the "Unknown selection" fallback.
			_mSelectedType = ((RadioButton)sender).Tag as System.Type;
		}

		protected override void LoadSettings1() {
			base.LoadSettings1();
		}

		protected override void SaveSettings1() {
			base.SaveSettings1();
		}

		public System.Windows.Controls.Control CreateControl() {
			return CreateControl(_mSelectedType);
		}

		/// <summary>
		/// The caption is the registry_Text string, or "My control" when IsNull holds for it.
		/// Button, CheckBox and RadioButton take the caption as Content and TextBox takes it as
		/// Text. ListBox and ComboBox ignore it and get two fixed items with the first selected.
		/// Any other type, null included, yields a check box labelled "Unknown selection".
		/// </summary>
		public System.Windows.Controls.Control CreateControl(System.Type t) {
			string text = Content.registry_Text.GetControlString();
			if (text.IsNull()) {
				text = "My control";
			}
			if (t == typeof(System.Windows.Controls.Button)) {
				return new System.Windows.Controls.Button { Content = text };
			}
			else if (t == typeof(System.Windows.Controls.CheckBox)) {
				return new System.Windows.Controls.CheckBox { Content = text };
			}
			else if (t == typeof(System.Windows.Controls.RadioButton)) {
				return new System.Windows.Controls.RadioButton { Content = text };
			}
			else if (t == typeof(System.Windows.Controls.TextBox)) {
				return new System.Windows.Controls.TextBox { Text = text };
			}
			else if (t == typeof(System.Windows.Controls.ListBox)) {
				System.Windows.Controls.ListBox lb = new System.Windows.Controls.ListBox();
				System.Windows.Controls.ListBoxItem i1 = new System.Windows.Controls.ListBoxItem();
				i1.Content = "My item 1";
				lb.Items.Add(i1);
				System.Windows.Controls.ListBoxItem i2 = new System.Windows.Controls.ListBoxItem();
				i2.Content = "My item 2";
				lb.Items.Add(i2);
				lb.SelectedItem = lb.Items[0];
				return lb;
			}
			else if (t == typeof(System.Windows.Controls.ComboBox)) {
				System.Windows.Controls.ComboBox cb = new System.Windows.Controls.ComboBox();
				System.Windows.Controls.ComboBoxItem i1 = new System.Windows.Controls.ComboBoxItem();
				i1.Content = "My item 1";
				cb.Items.Add(i1);
				System.Windows.Controls.ComboBoxItem i2 = new System.Windows.Controls.ComboBoxItem();
				i2.Content = "My item 2";
				cb.Items.Add(i2);
				cb.SelectedItem = cb.Items[0];
				return cb;
			}
			return new System.Windows.Controls.CheckBox { Content = "Unknown selection" };

		}

		/// <summary>
		/// Only the four caption-showing samples are updated. Each cast assumes the name given in
		/// LoadFromBackend resolves to a control of the matching type.
		/// </summary>
		protected override bool OnTextChanged(object c) {
			if (c == Content.registry_Text) {
				string text = Content.registry_Text.GetControlString();

				System.Windows.Controls.RadioButton rb = (System.Windows.Controls.RadioButton)Content.LookupVisualDecendentByName("RadioButton");
				rb.Content = text;

				System.Windows.Controls.CheckBox cb = (System.Windows.Controls.CheckBox)this.LookupVisualDecendentByName("CheckBox");
				cb.Content = text;

				System.Windows.Controls.Button b = (System.Windows.Controls.Button)this.LookupVisualDecendentByName("Button");
				b.Content = text;

				System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)this.LookupVisualDecendentByName("TextBox");
				tb.Text = text;

				return true;
			}
			return base.OnTextChanged(c);
		}

		protected override void OnInputChanged(object c) {
			base.OnInputChanged(c);
			// These are the same four types whose samples take the caption, so choosing ListBox or
			// ComboBox collapses the caption editors.
			bool nameisokay = _mSelectedType == typeof(System.Windows.Controls.Button) ||
				_mSelectedType == typeof(System.Windows.Controls.CheckBox) ||
				_mSelectedType == typeof(System.Windows.Controls.TextBox) ||
				_mSelectedType == typeof(System.Windows.Controls.RadioButton);
			if (nameisokay) {
				Content._mTextControls.Visibility = Visibility.Visible;
			}
			else {
				Content._mTextControls.Visibility = Visibility.Collapsed;
			}
		}

		public override bool AcceptInput() {
			return base.AcceptInput();
		}

		public override bool ValidateInput() {
			return base.ValidateInput();
		}

	}
}
