namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Submenu that Pane adds to its context menus only when GlobalVariables.IsInDebugMode is set.
    /// </summary>
    public class MenuContextDebugCommand : MenuCommand
    {
        public MenuContextDebugCommand()
        {
            this.Text = "Debug";
        }

        protected override void InitializeComponent()
        {
            new DebugWalkVisualTreeCommand().AddTo(this);
            new DebugWalkVisualTreeWindowCommand().AddTo(this);
            Command.AddSeparator(this);
            new DebugCopyWindowSizeCommand().AddTo(this);
        }
    }
}
