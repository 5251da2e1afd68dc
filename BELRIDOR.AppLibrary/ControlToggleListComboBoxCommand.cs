/*
 * Command with two texts: one for converting to a combo box, and one set as CheckedText.
 */
namespace BELRIDOR.AppLibrary
{
    public class ControlToggleListComboBoxCommand : Command
    {
        public ControlToggleListComboBoxCommand()
        {
            Text = "Convert to Combo Box";
            CheckedText = "Convert to List Box";
        }
    }
}
