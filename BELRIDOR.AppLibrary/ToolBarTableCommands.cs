/*
 * Defines the table command for deleting rows; its constructor sets only the Text.
 */
namespace BELRIDOR.AppLibrary
{
    public class TableDeleteRowsCommand : Command
    {
        public TableDeleteRowsCommand()
        {
            this.Text = "Delete Row(s)";
        }
    }
}
