/*
 * Builds the control's content in code: after the XAML loads, it creates a grid with Name and Path
 * columns, exposes it through Table and adds it to _mDock.
 */
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows.Shapes;
using Microsoft.Win32;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
    public partial class ManageWindowsContent : UserControl {
        public DataGridView Table;
        public ManageWindowsContent() {
            InitializeComponent();
            Table = new DataGridView();

            Table.AddColumn("Name", "Name", "Name");
            Table.AddColumn("Path", "Path", "Path");

            _mDock.Children.Add(Table);
        }
    }
}
