/*
 * A command for inserting a matrix. The constructor only sets its display text.
 */
using gfd = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ControlInsertMatrixCommand : Command
    {
        public ControlInsertMatrixCommand()
        {
            Text = "Insert Matrix...";
        }
    }
}
