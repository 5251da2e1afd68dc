/*
 * Edits a list of MetricFilter items in a grid, exposes them as a FilterBuilder through Source,
 * and offers toolbar commands to add, edit, delete and reorder them unless read-only. Each filter
 * added through AddFilter has its property changes forwarded as sync-value change events, except
 * while a load is in progress.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class UIFilterExtendedDataGridView : ExtendedDataGridView<MetricFilter>, IPropertiesPaneSource, ICommandResponder
	{
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is EditNewCommand)
				return OnEditNewCommand(cc);
			return base.OnCommand(cc);
		}

		/// <summary>
		/// During a command update pass this only reports the command as enabled; otherwise it adds
		/// a default filter (ga:visitCount greater than 1) and selects it.
		/// </summary>
		protected bool OnEditNewCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
				return true;
			}

			var md = new MetricFilter(LogOp.None, "ga:visitCount", Op.GREATER_THAN, 1);
			AddFilter(md);
			SelectedItem = md;
			return true;
		}

		public BELRIDOR.WebAnalyticsLibrary.FilterBuilder Source
		{
			get
			{
				// A new builder is filled from the current Items on each read.
				var f = new BELRIDOR.WebAnalyticsLibrary.FilterBuilder("");

				foreach (var x in Items)
					f.AddFilter(x);

				return f;
			}

			set
			{
				// The table is detached while the collection is cleared and refilled, then rebound
				// to the refilled collection.
				Table.ItemsSource = null;
				LocalCollection.Clear();

				foreach (var x in value.Filters)
					AddFilter(x);

				Table.ItemsSource = LocalCollection;
			}
		}

		void f_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Changes made while the in-load count for this control is nonzero are not reported.
			if (Custom.GetInLoad(this) == 0)
				RaiseSyncValueChangedEvent();

		}

		public UIFilterExtendedDataGridView(bool readOnly)
		{
			// Read-only turns off rearranging, sync-value operations, the properties pane and the
			// editing buttons.
			this.EnableRearrangeCommands = !readOnly;
			this.EnableSyncValueOperations = !readOnly;

			HasProperties = !readOnly;

			Table.AddColumn("UILogicOperator", "", 40);
			Table.AddColumn("UILeft", "Left", 80);
			Table.AddColumn("UIOperator", "Op", 40);
			Table.AddColumn("UnescapedRight", "Right", 80);

			ToolBar = new CustomToolBar();
			Command.AddLabel(ToolBar, "Filters");

			if (!readOnly)
			{
				Command.AddSeparator(ToolBar);
				new EditNewCommand().AddTo(ToolBar, this);
				new EditPropertiesCommand().AddTo(ToolBar, this);
				new EditDeleteCommand().AddTo(ToolBar, this);
				Command.AddSeparator(ToolBar);
				new EditMoveUpCommand().AddTo(ToolBar, this);
				new EditMoveDownCommand().AddTo(ToolBar, this);
			}
		}

		void AddFilter(MetricFilter f)
		{
			// Removing first means that adding the same filter again leaves it with a single
			// handler instead of raising duplicate events.
			f.PropertyChanged -= f_PropertyChanged;
			f.PropertyChanged += f_PropertyChanged;
			LocalCollection.Add(f);
		}

		public void LoadSelectionPropertyPages(BELRIDOR.AppLibrary.PropertiesPane pane)
		{
			pane.PropertyBag = new BELRIDOR.FoundationLibrary.PropertyBag(Table.SelectedItems);
			pane.AddPage<FilterBasicDialogPage>().IsEnabled = true;
		}
	}
}
