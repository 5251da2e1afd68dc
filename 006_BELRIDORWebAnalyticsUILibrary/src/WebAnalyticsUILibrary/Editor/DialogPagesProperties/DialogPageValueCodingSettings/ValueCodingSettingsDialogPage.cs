using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// The colours a report codes its values with (minimum, middle, maximum), grey-scale output
    /// and the resolution of PowerPoint images: report settings (XmlFile) of the editor.
    /// </summary>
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
