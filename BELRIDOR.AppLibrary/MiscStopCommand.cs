/*
 * A command whose constructor only sets its display label to Stop.
 */
using fdn = BELRIDOR.FoundationLibrary;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class MiscStopCommand : Command
    {
        public MiscStopCommand()
        {
            Text = "Stop";
        }
    }
}
