/*
 * Defines toolbar commands for generating reports: a base command labelled Report, and a XAML
 * variant that inherits from it, relabels it and passes the Xaml report type as its argument.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.FoundationLibrary;
using System.Windows;

namespace BELRIDOR.WebAnalyticsUILibrary {
    public class GenerateReportCommand : MiscGenerateCommand {
      public GenerateReportCommand() {
        Text = "Report";
        ToolTipId = "Buttons_GenerateReport";
      }
    }
    
    public class GenerateReportXamlCommand : GenerateReportCommand {
      public GenerateReportXamlCommand() : base() {
        Text = "XAML";
        Argument = ReportType.Xaml;
        ToolTipId = "Buttons_GenerateReport_Xaml";
      }
    }

}
