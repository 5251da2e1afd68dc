/*
 * Bottom-docked pane that collects find-in-files results into a grid of UIUrl rows. Clear must run
 * before the first Add, because it creates the collection that Add appends to and binds that
 * collection to the grid. Each Add bumps either the match counter or the problem counter and
 * refreshes the UI. ComputeTitle1 turns those counters and the started and aborted flags into the
 * pane title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class FindResultsPane : Pane
	{
		bool _mAborted;

		public override IUrl SelectedUrl
		{
			get
			{
				if (this.ResultsView.SelectedItem == null) return null;
				return this.ResultsView.SelectedItem.Url;
			}
		}
		public override LogEntry SelectedException
		{
			get
			{
				if (this.ResultsView.SelectedItem == null) return null;
				return this.ResultsView.SelectedItem.Exception;
			}
		}
		ExtendedDataGridView<UIUrl> ResultsView { get; set; }
		ObservableCollection<UIUrl> Results { get; set; }
		int Count { get; set; }
		int ExceptionCount { get; set; }
		bool Started { get; set;}
		public bool Aborted
		{
			get
			{
				return _mAborted;
			}
			set
			{
				_mAborted = value;
				// Refreshes the UI on every assignment, including the reset done in Clear.
				UpdateUI();
			}
		}
		public FindResultsPane()
		{
			this.DesiredDock = PaneDockStyle.Bottom;
			Title = "Find Results";
			Name = PaneNames.FindResultsPaneName;
			EnableAutoFocus = false;
			EnableToolBar = true;
		}
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}
		protected override void InitializeToolBar(CustomToolBar menu)
		{
			new EditFindInFilesStopCommand().AddTo(menu, this);
			new EditFindInFilesCommand().AddTo(menu, this);
			new MiscOpenExceptionCommand().AddTo(menu, this);
		}
		public override void BuildContextMenu(ContextMenu menu)
		{
			new EditOpenCommand().AddTo(menu, this);
			new MiscOpenExceptionCommand().AddTo(menu, this);
		}
		protected override UIElement CreateContentControl()
		{
			ResultsView = new ExtendedDataGridView<UIUrl>();
			ResultsView.Table.AddUrlColumn("Topic");
			ResultsView.Table.AddColumn("UIType", "Type");
			ResultsView.Table.AddColumn("ExceptionMessage", "Exception");
			ResultsView.Table.AddColumn("Folder", "Folder");
			ResultsView.Table.AddColumn("Extension", "Extension");

			// Double-clicking a row opens the selected result, the same as the context-menu open
			// command.
			ResultsView.Table.MouseDoubleClick += (sender, e) =>
			{
				new EditOpenCommand().ExecuteOn(this);
			};
			return ResultsView;
		}

		protected override string ComputeTitle1()
		{
			// Title precedence is aborted first, then counts, then "No matching files" once a
			// search has started, else the base title; 3 matches and 1 problem give "Find Results
			// (3 matching file(s)) (1 file(s) with problems)".
			if (Aborted) return "{0} {1}".Fmt(Title, "Aborted".Paren());
			if (Count > 0 || ExceptionCount>0)
			{
				var s = "{0} ({1} matching file(s))".Fmt(Title, Count);
				if (ExceptionCount > 0) s += " ({0} file(s) with problems)".Fmt(ExceptionCount);
				return s;
			}
			if (Started) return "{0} {1}".Fmt(Title, "No matching files".Paren());
			return base.ComputeTitle1();
		}

		public virtual void Add(UIUrl url)
		{
			Results.Add(url);
			// Rows that carry an exception count as problems, not as matches.
			if (url.Exception != null)
				ExceptionCount++;
			else
				Count++;
			UpdateUI();
		}
		public virtual void Clear()
		{
			Started = true;
			Count = 0;
			ExceptionCount = 0;
			Aborted = false;
			Results = new ObservableCollection<UIUrl>();
			ResultsView.Table.ItemsSource = Results;
		}
	}
}
