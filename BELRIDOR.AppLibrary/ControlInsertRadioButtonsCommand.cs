/*
 * Command carrying the menu text for inserting radio buttons.
 */
namespace BELRIDOR.AppLibrary
{
    public class ControlInsertRadioButtonsCommand : Command
    {
        public ControlInsertRadioButtonsCommand()
        {
            Text = "Insert Radio Buttons...";
        }
    }
}
