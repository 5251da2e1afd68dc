/*
 * Two command classes that only set display text: one to create a project, one for the Project
 * menu.
 */
namespace BELRIDOR.AppLibrary
{
    public class ProjectCreateCommand : Command
    {
        public ProjectCreateCommand()
        {
            Text = "Create Project...";
        }
    }

    public class MenuProjectCommand : MenuCommand
    {
        public MenuProjectCommand()
        {
            Text = "Project";
        }
    }
}
