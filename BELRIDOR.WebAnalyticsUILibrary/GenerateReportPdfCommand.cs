/*
 * Report-generation command labelled "PDF" that hands ReportType.Pdf to the GenerateReportCommand
 * base as its argument, with tooltip key Buttons_GenerateReport_Pdf.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class GenerateReportPdfCommand : GenerateReportCommand
    {
        public GenerateReportPdfCommand()
        {
            Text = "PDF";
            Argument = ReportType.Pdf;
            ToolTipId = "Buttons_GenerateReport_Pdf";
        }
    }
}
