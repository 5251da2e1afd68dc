/*
 * Fills the weight, style and stretch combo boxes of the advanced font page with named WPF values,
 * and takes the capitals list from FontCapitalsUIValueCollection. Each of the three boxes starts
 * with a MultiplePropertyValue.Default entry, labelled with that value's ToString text, ahead of
 * the concrete values. Beyond this setup, every override defers to DialogPage.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	public class TextFontAdvancedDialogPage : DialogPage<TextFontAdvancedPageContent> {
		public override bool OnCommand(CommandContext cc) {
			return base.OnCommand(cc);
		}

		public TextFontAdvancedDialogPage() {
			Title = "Advanced Font";
			EnableOperations = true;
			InitializeComponent();
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
			// The default entry is added first in each box, and the entries after it stay in the
			// order added, which is alphabetical by label rather than by weight.
			Content.sync_FontWeight.AddComboBoxItem(MultiplePropertyValue.Default.ToString(), MultiplePropertyValue.Default);
			Content.sync_FontWeight.AddComboBoxItem("Black", FontWeights.Black);
			Content.sync_FontWeight.AddComboBoxItem("Bold", FontWeights.Bold);
			// Several FontWeights share a numeric weight: DemiBold and SemiBold, Black and Heavy,
			// ExtraBlack and UltraBlack, ExtraBold and UltraBold, ExtraLight and UltraLight, and
			// Normal and Regular. So different labels here carry equal values.
			Content.sync_FontWeight.AddComboBoxItem("Demi-bold", FontWeights.DemiBold);
			Content.sync_FontWeight.AddComboBoxItem("Extra-black", FontWeights.ExtraBlack);
			Content.sync_FontWeight.AddComboBoxItem("Extra-bold", FontWeights.ExtraBold);
			Content.sync_FontWeight.AddComboBoxItem("Extra-light", FontWeights.ExtraLight);
			Content.sync_FontWeight.AddComboBoxItem("Heavy", FontWeights.Heavy);
			Content.sync_FontWeight.AddComboBoxItem("Light", FontWeights.Light);
			Content.sync_FontWeight.AddComboBoxItem("Medium", FontWeights.Medium);
			Content.sync_FontWeight.AddComboBoxItem("Normal", FontWeights.Normal);
			Content.sync_FontWeight.AddComboBoxItem("Regular", FontWeights.Regular);
			Content.sync_FontWeight.AddComboBoxItem("Semi-bold", FontWeights.SemiBold);
			Content.sync_FontWeight.AddComboBoxItem("Thin", FontWeights.Thin);
			Content.sync_FontWeight.AddComboBoxItem("Ultra-black", FontWeights.UltraBlack);
			Content.sync_FontWeight.AddComboBoxItem("Ultra-bold", FontWeights.UltraBold);
			Content.sync_FontWeight.AddComboBoxItem("Ultra-light", FontWeights.UltraLight);
			Content.sync_FontStyle.AddComboBoxItem(MultiplePropertyValue.Default.ToString(), MultiplePropertyValue.Default);
			Content.sync_FontStyle.AddComboBoxItem("Normal", FontStyles.Normal);
			Content.sync_FontStyle.AddComboBoxItem("Italic", FontStyles.Italic);
			Content.sync_FontStyle.AddComboBoxItem("Oblique", FontStyles.Oblique);
			Content.sync_FontStretch.AddComboBoxItem(MultiplePropertyValue.Default.ToString(), MultiplePropertyValue.Default);
			// Among FontStretches, Medium and Normal are equal values, and the list is
			// alphabetical rather than ordered by stretch.
			Content.sync_FontStretch.AddComboBoxItem("Condensed", FontStretches.Condensed);
			Content.sync_FontStretch.AddComboBoxItem("Expanded", FontStretches.Expanded);
			Content.sync_FontStretch.AddComboBoxItem("Extra-condensed", FontStretches.ExtraCondensed);
			Content.sync_FontStretch.AddComboBoxItem("Extra-expanded", FontStretches.ExtraExpanded);
			Content.sync_FontStretch.AddComboBoxItem("Medium", FontStretches.Medium);
			Content.sync_FontStretch.AddComboBoxItem("Normal", FontStretches.Normal);
			Content.sync_FontStretch.AddComboBoxItem("Semi-condensed", FontStretches.SemiCondensed);
			Content.sync_FontStretch.AddComboBoxItem("Semi-expanded", FontStretches.SemiExpanded);
			Content.sync_FontStretch.AddComboBoxItem("Ultra-condensed", FontStretches.UltraCondensed);
			Content.sync_FontStretch.AddComboBoxItem("Ultra-expanded", FontStretches.UltraExpanded);
			// Unlike the three boxes above, capitals come from a prepared collection set as
			// ItemsSource instead of being added item by item.
			Content.sync_TypographyCapitals.ItemsSource = new FontCapitalsUIValueCollection(true, false);
		}

		protected override void InitialLoadFromBag() {
			base.InitialLoadFromBag();
		}

		protected override bool OnSelectedItemChanged(object c) {
			return base.OnSelectedItemChanged(c);
		}

		protected override bool OnTextChanged(object c) {
			return base.OnTextChanged(c);
		}
	}
}
