/*
 * Defines a command whose only setup is its text, "Generate and Send Report Now!" passed through
 * Ellipses().
 */
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
  {
  public class ScheduleReportNowCommand
  : Command
    {
    public ScheduleReportNowCommand()
      {
      Text      =  "Generate and Send Report Now!".Ellipses();
      }
    }
  }
