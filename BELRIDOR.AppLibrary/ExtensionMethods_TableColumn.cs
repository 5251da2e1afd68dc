using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_TableColumn
    {
        /// <summary>
        /// The position of the column in its table, or -1 if it is in none
        /// </summary>
        public static int GetIndex(this TableColumn self)
        {
            // A column removed from its table, or not yet added, has no Table parent.
            Table table = self.Parent as Table;
            if (table == null)
            {
                return -1;
            }
            return table.Columns.IndexOf(self);
        }
    }
}
