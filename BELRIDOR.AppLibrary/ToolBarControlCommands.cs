/*
 * Defines one toolbar command whose constructor sets only its "Insert Control..." text.
 */
namespace BELRIDOR.AppLibrary
{
    public class ControlInsertCommand : Command
    {
        public ControlInsertCommand()
        {
            this.Text = "Insert Control...";
        }
    }
}
