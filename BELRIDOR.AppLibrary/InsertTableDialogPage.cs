using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Dialog page for inserting a table: its size, header and footer rows, cell spacing,
	/// table pattern and table style.
	/// </summary>
	public class InsertTableDialogPage : DialogPage<InsertTablePageContent>
	{
		/// <summary>
		/// The table patterns to choose from
		/// </summary>
		public TablePatternListDataGridView Table { get; internal set; }

		/// <summary>
		/// The table styles to choose from
		/// </summary>
		public StyleListDataGridView StyleTable { get; internal set; }

		public InsertTableDialogPage()
		{
			this.Title = "Insert Table";
			this.DialogTitle = this.Title;
			this.EnableScrollViewer = false;
			this.InitializeComponent();
		}

		/// <summary>
		/// The size boxes keep the values typed before; the first time they hold 3 by 3 without spacing.
		/// </summary>
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();

			Content.registry_all_RowCount.IsEditable = true;
			Content.registry_all_ColumnCount.IsEditable = true;
			Content.registry_all_CellSpacing.IsEditable = true;
			Custom.SetDefaultValue(Content.registry_all_RowCount, 3);
			Custom.SetDefaultValue(Content.registry_all_ColumnCount, 3);
			Custom.SetDefaultValue(Content.registry_all_CellSpacing, 0);

			Table = new TablePatternListDataGridView();
			StyleTable = new StyleListDataGridView();
			Content._mBottom.AddColumn(Table);
			Content._mBottom.AddColumn(StyleTable);
		}
	}
}
