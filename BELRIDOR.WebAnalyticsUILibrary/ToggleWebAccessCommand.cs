/*
 * Defines a checkable command that shows one label normally and, once checked, a warning that
 * remote reporting is disabled.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary {
    public class ToggleWebAccessCommand : Command {
      public ToggleWebAccessCommand() {
        Text = "Disable Remote Reporting";
        CheckedText = "Remote Reporting is disabled!";
      }
    }
}
