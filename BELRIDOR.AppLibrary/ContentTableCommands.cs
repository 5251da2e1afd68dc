/*
 * Declares the insert-table command. Its constructor sets only the display text.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TableInsertCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TableInsertCommand()
        {
            Text = "Insert Table...";
        }
    }
}
