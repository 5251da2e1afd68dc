/*
 * Three project commands that only set display text: open, with the gesture text "Ctrl+Shift+O";
 * save as a template; and save as a ZIP exchange file, which also has a tooltip.
 */
using System.Windows;


namespace BELRIDOR.AppLibrary
{
    public class ProjectOpenCommand : Command
    {
        public ProjectOpenCommand()
        {
            this.Text = "Open Project";
            this.InputGestureText = "Ctrl+Shift+O";
        }
    }

    public class ProjectSaveTemplateCommand : Command
    {
        public ProjectSaveTemplateCommand()
        {
            this.Text = "Save Project Template...";
        }
    }

    public class ProjectSaveExchangeCommand : Command
    {
        public ProjectSaveExchangeCommand()
        {
            this.Text = "Save Project Exchange (ZIP) File...";
            this.ToolTip = "Save Project to an ZIP archive file";
        }
    }
}
