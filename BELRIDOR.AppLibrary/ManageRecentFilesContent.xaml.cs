/*
 * Code-behind that adds a three-column table of recent files (name, folder, extension) to the XAML
 * dock panel. The table is created after InitializeComponent because _mDock exists only once the
 * XAML has loaded.
 */
using System;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for ManageRecentFilesContent.xaml
    /// </summary>
    public partial class ManageRecentFilesContent
    {
        #region Public Members

        public DataGridView Table;

        public ManageRecentFilesContent()
        {
            this.InitializeComponent();

            Table = new DataGridView();
            Table.AddColumn("File", "Recent File", "Name");
            Table.AddColumn("Folder", "Folder", "FileSystemFolderPathWithTrailingSlash");
            Table.AddColumn("Type", "Extension", "Extension");

            _mDock.Children.Add(Table);
        }

        #endregion Public Members
    }
}
