/*
 * Declares the Apply Table Pattern command, which sets only its caption.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TableApplyPatternCommand : Command
    {
        public TableApplyPatternCommand() : base()
        {
            Text = "Apply Table Pattern";
        }
    }
}
