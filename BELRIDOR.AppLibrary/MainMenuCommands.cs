/*
 * Defines the Window menu command, whose constructor sets only its Text.
 */
namespace BELRIDOR.AppLibrary
{
    public class MenuWindowCommand : MenuCommand
    {
        public MenuWindowCommand( )
        {
            this.Text = "Window";
        }
    }
}
