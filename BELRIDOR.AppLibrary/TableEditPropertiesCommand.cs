/*
 * Command that sets its display text to "Table Properties" when constructed.
 */
namespace BELRIDOR.AppLibrary
{
    public class TableEditPropertiesCommand : Command
    {
        public TableEditPropertiesCommand()
        {
            this.Text = "Table Properties";
        }
    }
}
