using System.Windows.Controls;
#if !SILVERLIGHT && !MINIMAL
#endif
using System.Windows;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.WebAnalyticsLibrary;


namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class AdvancedSettingsDialogPage : DialogPageWithCaller<AdvancedSettingsPageContent, AnalyticsEditor>
    {

        #region Methods

        #region IDialogFrame Implementation
        public override bool OnCommand(CommandContext cc)
        {
            return(base.OnCommand(cc));
        }

        #endregion
        #endregion

        #region Constructor - Destructor
        #region AdvancedSettingsDialogPage()
        public AdvancedSettingsDialogPage(AnalyticsEditor ed) : base(ed)
        {
            Title = "Report Information";
            EnableOperations = true;
            EnableAutoUpdateDependentControls = false;

            InitializeComponent();
        }
        #endregion
        #endregion

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

            Content.sync_XmlFile_IncludeExplanations.IsEnabled = Branding.Name != BELRIDOR.FoundationLibrary.Brand.Garsano;
        }

        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();
        }

        #region ValidateInput
        public override bool ValidateInput()
        {
            PropertyBag.Write(ApplicationPropertyName.XmlFile_Background,Content.sync_XmlFile_Backgound.Background.ToHtmlRgbString());

            return(base.ValidateInput());
        }
        #endregion

        #region OnInputChanged
        protected override void OnInputChanged(object c)
        {
            // Save the settings which are used for the next round
            if(c == null || c == Content.sync_XmlFile_Backgound)
                PropertyBag.Write(ApplicationPropertyName.XmlFile_Background,Content.sync_XmlFile_Backgound.Background.ToHtmlRgbString());

            base.OnInputChanged(c);
        }
        #endregion

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();

            Content.sync_XmlFile_ApplyStatistics.IsEnabled = ((WebBaseFile)Caller.AnalyticsFile).ReportSheet == null &&
                Branding.Name != BELRIDOR.FoundationLibrary.Brand.Garsano;
        }

    }
}
