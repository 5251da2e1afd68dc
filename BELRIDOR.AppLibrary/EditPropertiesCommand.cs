/*
 * Binds the standard WPF ApplicationCommands.Properties routed command to an item captioned
 * Properties, with F4 as its shortcut text.
 */
using System.Windows.Input;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class EditPropertiesCommand : Command
    {
        public EditPropertiesCommand()
            : base(ApplicationCommands.Properties)
        {
            Text = "Properties";
            InputGestureText = "F4";
        }
    }
}
