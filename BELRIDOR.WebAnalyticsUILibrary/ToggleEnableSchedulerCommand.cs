/*
 * Command whose text offers to disable the report scheduler, with a separate text for its checked
 * state saying the scheduler is disabled.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class ToggleEnableSchedulerCommand : Command
	{
		public ToggleEnableSchedulerCommand()
        {
            Text = "Disable Report Scheduler";
            CheckedText = "The Report Scheduler is disabled!";
        }
    }

}
