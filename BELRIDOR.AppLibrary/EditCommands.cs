namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Menu command for Edit.
    /// </summary>
    public class MenuEditCommand : MenuCommand
    {
        public MenuEditCommand()
        {
            Text = "Edit";
        }
    }

    /// <summary>
    /// Command for Edit/Select All
    /// </summary>
    public class EditSelectAllCommand : Command
    {
        public EditSelectAllCommand()
        {
            Text = "Select All";
            // Shortcut text shown beside the label; this constructor sets only display strings.
            InputGestureText = "Ctrl+A";
        }
    }
}
