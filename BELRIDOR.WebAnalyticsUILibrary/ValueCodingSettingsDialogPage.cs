/*
 * Dialog page for the AnalyticsEditor's value coding settings. Its PowerPoint image DPI control
 * lists the choices in a DpiUIValueCollection.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class ValueCodingSettingsDialogPage : DialogPageWithCaller<ValueCodingSettingsPageContent, AnalyticsEditor>
	{
		public ValueCodingSettingsDialogPage(AnalyticsEditor ed) : base(ed)
		{
			Title = "Value Coding";
			EnableOperations = true;
			EnableAutoUpdateDependentControls = false;
			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
			Content.sync_XmlFile_PowerPointImageDpi.ItemsSource = new DpiUIValueCollection();
		}
	}
}
