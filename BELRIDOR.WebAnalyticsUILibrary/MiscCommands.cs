/*
 * Declares the application's menu commands. Each constructor sets display text and, for some
 * commands, a tooltip, an argument or checkability. No class here adds methods. Their behaviour
 * beyond these settings comes from the base command classes they derive from.
 */
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    // FileNew

    #region FileNew commands

    public class FileNewReportCommand : FileNewDefaultCommand
    {
        public FileNewReportCommand()
        {
            Text = "New Report Template";
        }
    }

    #endregion

    // Options

    #region Options commands

    public class ToggleAutoLoginCommand : Command
    {
        public ToggleAutoLoginCommand()
        {
            // Text offers the action in its unchecked state. CheckedText reports the result, so
            // "checked" here means auto-login is disabled.
            Text = "Disable Auto-Login on launch";
            CheckedText = "Auto-Login on launch is disabled!";
        }
    }

    #endregion

    // Pane

    #region Pane commands

    public class PaneOpenGeneratedReportsPaneCommand : PaneOpenPaneCommand
    {
        public PaneOpenGeneratedReportsPaneCommand()
        {
            // The argument names the pane to open. It must equal the Name that
            // GeneratedReportsPane assigns itself, or this command will not match that pane.
            Argument = WebAnalyticsPaneNames.GeneratedReportsPaneName;
            Text = "Generated Reports";
            ToolTip = "Open the \"Generated Reports\" pane";
        }
    }

    #endregion

    // Wizards

    #region Wizards commands

    public class TeldedorPurchaseTimeCommand : Command
    {
        public TeldedorPurchaseTimeCommand()
        {
            Text = "Purchase Time";
            // Like LoginCommand, this is a plain action that never shows a checked state.
            IsCheckable = false;
        }
    }

    public class TeldedorManageAccountCommand : Command
    {
        public TeldedorManageAccountCommand()
        {
            Text = "Manage Account...";
            IsCheckable = false;
        }
    }

    #endregion

    // Misc

    #region Misc commands

    public class ExecuteQueryCommand : MiscGenerateCommand
    {
        public ExecuteQueryCommand()
        {
            Text = "Execute Query";
        }
    }

    public class GenerateReportWordCommand : GenerateReportCommand
    {
        public GenerateReportWordCommand()
        {
            Text = "Word";
            // The Word report type passed as Argument is the only setting besides the text and
            // tooltip id that distinguishes this command from GenerateReportCommand.
            Argument = WebAnalyticsLibrary.ReportType.Word;
            ToolTipId = "Buttons_GenerateReport_Word";
        }
    }

    public class BatchTestCommand : Command
    {
        public BatchTestCommand()
        {
            Text = "Run Batch Test...";
        }
    }

    public class BatchDownloadCommand : Command
    {
        public BatchDownloadCommand()
        {
            Text = "Run Batch Download...";
        }
    }

    #endregion
}
