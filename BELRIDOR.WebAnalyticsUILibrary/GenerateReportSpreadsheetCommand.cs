/*
 * Variant of GenerateReportCommand labeled "Excel". Its Argument selects ReportType.Spreadsheet,
 * and its tooltip is looked up through ToolTipId.
 */
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class GenerateReportSpreadsheetCommand : GenerateReportCommand
	{
		public GenerateReportSpreadsheetCommand()
        {
            Text = "Excel";
            Argument = ReportType.Spreadsheet;
            ToolTipId = "Buttons_GenerateReport_Spreadsheet";
        }
    }

}
