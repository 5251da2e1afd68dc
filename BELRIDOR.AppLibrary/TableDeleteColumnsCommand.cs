/*
 * Command that sets its display text to "Delete Column(s)" when constructed.
 */
namespace BELRIDOR.AppLibrary
{
    public class TableDeleteColumnsCommand : Command
    {
        public TableDeleteColumnsCommand()
        {
            this.Text = "Delete Column(s)";
        }
    }
}
