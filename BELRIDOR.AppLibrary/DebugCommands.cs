/*
 * Menu and checkable command types for debug features, each setting only its display text and
 * flags in its constructor.
 */
namespace BELRIDOR.AppLibrary
{
    public class MenuDebugCommand : MenuCommand
    {
        public MenuDebugCommand()
        {
            this.Text = "Debug";
        }
    }

    public class DebugCommand : Command
    {
        public DebugCommand(string arg, string text)
        {
            // The argument is stored as Modifier, and IsCheckable lets each instance be toggled on
            // or off independently.
            this.Modifier = arg;
            this.Text = text;
            this.IsCheckable = true;
        }
    }

    public class DebugWalkVisualTreeWindowCommand : Command
    {
        public DebugWalkVisualTreeWindowCommand()
        {
            this.Text = "Walk Window Visual Tree";
        }
    }
}
