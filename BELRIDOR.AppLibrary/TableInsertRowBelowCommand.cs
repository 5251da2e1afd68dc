/*
 * Declares the Insert Row (Below) command, which sets only its caption.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TableInsertRowBelowCommand : Command
    {
        public TableInsertRowBelowCommand() : base()
        {
            Text = "Insert Row (Below)";
        }
    }
}
