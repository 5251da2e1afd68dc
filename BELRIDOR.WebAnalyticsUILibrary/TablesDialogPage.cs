/*
 * Shows the caller's LastTables in one grid and the rows of the selected table in another.
 * Selection changes rebuild the second grid's columns from the chosen table's DataTable columns.
 */
using System;
using System.Data;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class TablesDialogPage : DialogPageWithCaller<TablesPageContent, AnalyticsEditor>
	{
		public ExtendedDataGridView<ReportTable> TableList { get; private set; }

		public ExtendedDataGridView<DataRow> Table { get; private set; }

		public TablesDialogPage(AnalyticsEditor ed) : base(ed)
		{
			Title = "Tables";
			EnableOperations = true;
			EnableAutoUpdateDependentControls = false;
			EnableScrollViewer = false;
			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();

			TableList = new ExtendedDataGridView<ReportTable>();
			TableList.Table.AddColumn("TableName", "Table name", 180);
			TableList.EnableEmptyNote = true;
			// Shown while LastTables has no entries.
			TableList.NoteText = "generate a report to see its tables".Paren();
			TableList.Table.SelectionChanged += TableList_SelectionChanged;
			TableList.Table.ItemsSource = Caller.LastTables;
			Content._mTableList.Children.Add(TableList);

			Table = new ExtendedDataGridView<DataRow>();
			Content._mTable.Children.Add(Table);
		}

		void TableList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Old columns are removed first so a new table's columns don't add to the previous
			// one's.
			Table.Table.ResetColumns();
			ReportTable t = TableList.SelectedItem;
			if (t == null)
			{
				Table.Table.ItemsSource = null;
				return;
			}

			foreach (DataColumn c in t.DataTable.Columns)
			{
				// The binding path is the column name passed through Bracket; the header is the
				// plain name.
				Table.Table.AddColumn(c.ColumnName.Bracket(), c.ColumnName);
			}
			Table.Table.ItemsSource = t.DataRows;
		}
	}
}
