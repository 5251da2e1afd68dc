using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
// This is awkward. We need to combine the DataTable required GridViewColumn name with the ui-displayed header
// Although DataTable doesn't currently concretely require this combination, I think it will in the future.
public class DataGridViewColumn : GridViewColumn
{
    public string Name { get; set; }
    public DataGridViewColumn()
    {
    }
    /// <summary>
    /// The name is also the binding path, so it must match a member of the bound rows.
    /// </summary>
    public DataGridViewColumn(string name, string ui)
    {
        // Name and binding are the same
        DisplayMemberBinding = new Binding(name);
        Name = name;
        Header = ui;
    }
    /// <summary>
    /// For when the binding path differs from the column name.
    /// </summary>
    public DataGridViewColumn(string name, string ui, string binding)
    {
        DisplayMemberBinding = new Binding(binding);
        Name = name;
        Header = ui;
    }
}
}
