/*
 * Lets the user choose a font family from a list, then a typeface of that family and a size from
 * fixed choices. LoadFonts rebuilds the family list when the ShowFamily choice changes. Choosing a
 * family writes it into sync_FontFamily and refills the typeface box, while typing in
 * sync_FontFamily selects the matching family in the list. The "FontAdvanced" command opens
 * TextFontAdvancedDialogPage as an extension page.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Documents;
using System;
using System.Collections;

namespace BELRIDOR.AppLibrary {
	public class TextFontBasicDialogPage : DialogPage<TextFontBasicPageContent> {
		protected bool OnFontAdvancedCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				return true;
			}
			RunExtensionPage<TextFontAdvancedDialogPage>();
			return true;
		}

		public TextFontBasicDialogPage() {
			Title = "Font";
			EnableOperations = true;
			EnableScrollViewer = false;
			StartupSize = new Size(400 ,400.0);
			InitializeComponent();
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
			int[] defaultSizes = new int[] {5, 6,  7,  8,  9,  10,  11,  12,  14,  16,  18,  20,  22,  24,  26,  30,  36,  42,  64,  72,  96};
			// The leading default entry carries DependencyProperty.UnsetValue instead of a number.
			ExtensionMethods_ComboBox.AddComboBoxItem(Content.sync_FontSize, "default size".Paren(), DependencyProperty.UnsetValue);
			foreach (int n in defaultSizes) {
				ExtensionMethods_ComboBox.AddComboBoxItem(Content.sync_FontSize, n.ToString(), n);
			}
			ExtensionMethods_ComboBox.AddComboBoxItem(Content.registry_value_ShowFamily, "All Fonts", Show.All);
			ExtensionMethods_ComboBox.AddComboBoxItem(Content.registry_value_ShowFamily, "All Fonts (with preview)", Show.AllWithPreview);
			ExtensionMethods_ComboBox.AddComboBoxItem(Content.registry_value_ShowFamily, "Used Fonts", Show.Used);
			Content.registry_value_ShowFamily.SelectedIndex = 0;
		}

		protected override void InitialLoadFromBag() {
			base.InitialLoadFromBag();
			// The font list is built only while the table has no source, so later loads keep it
			// and just reselect the family from the bag.
			if (Content._mFamilyTable.ItemsSource == null) {
				if (Content.registry_value_ShowFamily.SelectedValue == null) {
					Content.registry_value_ShowFamily.SetControlValue( Show.All);
				}
				LoadFonts();
			}
			if (PropertyBag != null) {
				SelectFamily(PropertyBag["FontFamily"]);
			}
		}

		/// <summary>
		/// Each mode sets a template and a source. "All" shows names in the default font, while the
		/// preview and "Used" modes render each name in its own family. A mode outside the switch
		/// leaves the table as it was.
		/// </summary>
		private void LoadFonts() {
			Show r = (Show)Content.registry_value_ShowFamily.GetControlValue();
			switch (r) {
			case Show.All: {
					Content._mFamilyTable.ItemTemplate = XamlFile.ParseContent<DataTemplate> ("<TextBlock Text='{Binding}' FontSize='12' />");
					Content._mFamilyTable.ItemsSource = Fonts.SystemFontFamilies;
				}
				break;
			case Show.AllWithPreview:
			case Show.OpenTypePreview:
			case Show.TrueTypePreview:
				Content._mFamilyTable.ItemTemplate = XamlFile.ParseContent<DataTemplate> ("<TextBlock Text='{Binding}' FontSize='12' FontFamily='{Binding}' />");
				Content._mFamilyTable.ItemsSource = EnumerateFamilies(r);
				break;
			case Show.Used:
				Content._mFamilyTable.ItemTemplate = XamlFile.ParseContent<DataTemplate> ("<TextBlock Text='{Binding}' FontSize='12' FontFamily='{Binding}' />");
				Content._mFamilyTable.ItemsSource = EnumerateUsedFamilies();
				break;
			}

		}

		/// <summary>
		/// Collects the distinct non-null FontFamily values set on runs in the owner's rich text
		/// document, sorted by their ToString text. An owner that is not a RichTextEditor gives an
		/// empty list.
		/// </summary>
		IEnumerable<FontFamily> EnumerateUsedFamilies() {
			IEnumerable<Run> runs = null;
			var re = Owner as RichTextEditor;
			if (re == null) {
				return new List<FontFamily>();
			}
			runs = re.TextBox.Document.EnumerateRuns();
			Dictionary<FontFamily, FontFamily> visited = new Dictionary<FontFamily, FontFamily>();
			foreach (Run x in runs) {

				if (x.FontFamily != null) {
					visited[x.FontFamily] = x.FontFamily;
				}
			}

			List<FontFamily> result = new List<FontFamily>();
			foreach (FontFamily f in visited.Keys) {
				result.Add(f);
			}
			Comparison<FontFamily> com = delegate(FontFamily a, FontFamily b) {
				return string.Compare(a.ToString(), b.ToString());
			};
			result.Sort(com);
			return result;
		}

		IEnumerable<FontFamily> EnumerateFamilies(Show what) {
			foreach (FontFamily f in Fonts.SystemFontFamilies) {
				yield return f;
			}
		}

		protected override bool OnSelectedItemChanged(object c) {
			if (c == Content.registry_value_ShowFamily) {
				LoadFonts();
				return true;
			}
			else if (c == Content._mFamilyTable) {
				object x = Content._mFamilyTable.GetControlValue();
				Content.sync_FontFamily.SetControlValue(x);
				LoadTypefaces();
				return true;
			}
			return base.OnSelectedItemChanged(c);
		}

		protected override bool OnTextChanged(object c) {
			if (c == Content.sync_FontFamily) {
				SelectFamily(Content.sync_FontFamily.GetControlString());
				return true;
			}
			return base.OnTextChanged(c);
		}

		protected override void OnPreviewKeyUp(System.Windows.Input.KeyEventArgs e) {
			// Return in the family box runs the sync_FontFamily operation only while a family is
			// selected in the list. The key is marked handled, so the base never sees it.
			if (e.Key == Key.Return && (Content.sync_FontFamily.IsKeyboardFocused)&& (Content._mFamilyTable.SelectedValue != null)) {
				e.Handled = true;
				this.RunOperation(Content.sync_FontFamily);
			}
			else {
				base.OnPreviewKeyUp(e);
			}
		}

		/// <summary>
		/// Null or UnsetValue clears the selection. Otherwise a case-insensitive exact match also
		/// reloads typefaces and restores the bag's Typeface. Failing that, the first item whose
		/// name starts with the given text is selected, without touching typefaces; for example,
		/// "Ari" with no family named "Ari" selects the first listed name starting with "Ari".
		/// </summary>
		protected void SelectFamily(object fam) {
			if ((fam == null) || (fam == DependencyProperty.UnsetValue)) {
				Content._mFamilyTable.SetControlValueWithoutTrigger(null);
				return;
			}
			foreach (object n in Content._mFamilyTable.Items) {
				if (Value.EqualNoCaseStringValue(n, fam)) {
					Content._mFamilyTable.SetControlValueWithoutTrigger(n);
					LoadTypefaces();
					Content.sync_Typeface.SetControlValueWithoutTrigger(PropertyBag["Typeface"]);
					return;
				}
			}
			foreach (object n in Content._mFamilyTable.Items) {
				string compareName = Value.GetStringValue(n);
				// Unlike the first pass, this StartsWith is case-sensitive.
				if (compareName.StartsWith(Value.GetStringValue(fam))) {
					Content._mFamilyTable.SetControlValueWithoutTrigger(n);
					return;
				}
			}
		}

		/// <summary>
		/// The typefaces are sorted by TypefaceListItem's own ordering, and an empty
		/// TypefaceListItem goes first even when no family is selected. The refill is bracketed by
		/// Custom.BeginLoad and Custom.EndLoad.
		/// </summary>
		private void LoadTypefaces() {
			FontFamily family = Content._mFamilyTable.SelectedValue as FontFamily;
			var list = new List<TypefaceListItem>();
			if (family != null) {
				ICollection<Typeface> faces = family.GetTypefaces();
				foreach (Typeface t in faces) {
					list.Add(new TypefaceListItem(t));
				}
				list.Sort();
			}
			Custom.BeginLoad(Content.sync_Typeface);
			Content.sync_Typeface.Items.Clear();
			list.Insert(0, new TypefaceListItem());
			foreach (TypefaceListItem i in list) {
				Content.sync_Typeface.Items.Add(i);
			}
			Custom.EndLoad(Content.sync_Typeface);
		}

		public override bool AcceptInput() {
			return base.AcceptInput();
		}

		public override bool ValidateInput() {
			return base.ValidateInput();
		}

		public override bool OnCommand(CommandContext cc) {
			if (cc.IsItemCommand("FontAdvanced")) {
				return OnFontAdvancedCommand(cc);
			}
			return base.OnCommand(cc);
		}

		public enum Show {
			Used,
			All,
			AllWithPreview,
			OpenTypePreview,
			TrueTypePreview,
		}
	}
}
