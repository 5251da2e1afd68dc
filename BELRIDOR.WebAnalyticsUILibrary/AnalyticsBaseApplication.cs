/*
 * Defines two commands and an abstract base for the TELDEDOR web analytics application. The
 * commands set their label, argument and tooltip id in their constructors. The base constructor
 * fills shared GlobalVariables for titles, registry root and folder, builds news document
 * addresses from server, folder and file parts, and sets the application image. Its overrides add
 * an icon registration after the base file-extension step and return a TeldedorAnalyticsMdiEditor
 * as the editor.
 */
namespace BELRIDOR.WebAnalyticsUILibrary
{
    using BELRIDOR.AppLibrary;
    using BELRIDOR.FoundationLibrary;
    using BELRIDOR.WebAnalyticsLibrary;

    public class TeldedorLoginCommand
        : Command
    {
        public TeldedorLoginCommand()
        {
            Text = "Sign in...";
            CheckedText = "Sign off...";
            IsCheckable = false;
        }
    }

    public class GenerateReportPowerPointCommand
        : GenerateReportCommand
    {
        public GenerateReportPowerPointCommand()
        {
            Text = "PowerPoint";
            // Only the label, report type argument and tooltip id are set here.
            Argument = ReportType.PowerPoint;
            ToolTipId = "Buttons_GenerateReport_PowerPoint";
        }
    }

    public abstract class AnalyticsBaseApplication
        : CustomApplication
    {
        public AnalyticsBaseApplication()
        {
            GlobalVariables.ReleaseStatus = ReleaseStatus.Release;

            var name = "";
            // With the status set to Release just above, this branch is skipped and name stays
            // empty.
            if (GlobalVariables.ReleaseStatus == ReleaseStatus.Beta)
            {
                name = "Beta".Paren();
            }

            GlobalVariables.RegistryRoot = "TELDEDOR";
            GlobalVariables.ProgramFileSystemFolder = "TELDEDOR";
            GlobalVariables.ProgramShortTitle = "TELDEDOR" + name.LeftSpaceIfNotEmpty();
            GlobalVariables.ProgramVersion = "1";
            // Reads ProgramShortTitle, so it must follow that assignment; with version "1" the
            // title ends in " V1".
            GlobalVariables.ProgramTitle = GlobalVariables.ProgramShortTitle + " V" + GlobalVariables.ProgramVersion;
            GlobalVariables.ProgramLongTitle =
                "TELDEDOR - Web Analysis Report Generator" + name.LeftSpaceIfNotEmpty();

            ApplicationNewsServer = "updates.example";
            // Reads ApplicationNewsServer, so the server must be assigned first.
            CompanyNewsDocument = "http://{0}/news/WebAnalysis/News_001.xaml".Fmt(
                args: new object[] {ApplicationNewsServer});

            ApplicationNewsDocumentFolder = "Analytics";
            ApplicationNewsDocumentFile = "News_V1.0.xaml";
            // Placeholders {0}, {1} and {2} take the server, folder and file in that order, so all
            // three must be assigned before this line.
            ApplicationNewsDocumentAddress = "http://{0}/news/{1}/{2}".Fmt(
                args:
                    new object[]
                        {
                            ApplicationNewsServer, ApplicationNewsDocumentFolder,
                            ApplicationNewsDocumentFile
                        });

            ImageLoader.Default.Image_Application128x128 =
                ImageLoader.Default.GetSource(
                    new Url("embedded:BELRIDOR.WebAnalyticsUILibrary/Application/Analytics128x128.png"));
        }

        protected override void InitializeComponent()
        {
        }

        protected override void RegisterFileExtensions1()
        {
            // The base registration runs before the icon installer registers.
            base.RegisterFileExtensions1();
            new WebAnalyticsIconInstaller().Register();
        }

        protected override Editor CreateEditor()
        {
            return new TeldedorAnalyticsMdiEditor();
        }
    }
}
