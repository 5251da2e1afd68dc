/*
 * User control holding a two-column Name/Path table that is added to the _mDock panel from its
 * XAML.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
public partial class CloseWindowsPageContent : UserControl
{
	public DataGridView Table;

	public CloseWindowsPageContent()
	{
		InitializeComponent();
		// Created after InitializeComponent, because _mDock is set only once the XAML has loaded.
		Table = new DataGridView();

		Table.AddColumn("Name", "Name", "Name");
		Table.AddColumn("Path", "Path", "Path");

		_mDock.Children.Add(Table);
	}
}
}
