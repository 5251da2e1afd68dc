/*
 * Command built like the scheduler toggle, with texts based on the quoted phrase "Unlimited" plus
 * TeldedorCash.TimeName. One text offers to disable it, and the checked text says it is disabled.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class ToggleFreeOfChargeCommand : Command
	{
		public ToggleFreeOfChargeCommand()
        {
            string quote = "Unlimited {0}".Fmt(TeldedorCash.TimeName).Quote();
            Text = "Disable {0}".Fmt(quote);
            CheckedText = "{0} is disabled!".Fmt(quote);
        }
    }

}
