using System;
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;


namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The Index Results Help Pane - a container of Data Grid View that holds the results from an Index search.
	/// </summary>
	public class IndexResultsHelpPane : HelpPane
	{
		public DataGridView DataGridView
		{
			get;
			set;
		}

		private IndexListViewItem LastLoadedItem
		{
			get;
			set;
		}

		public IndexResultsHelpPane()
		{
			DesiredDock = PaneDockStyle.Bottom;
			DefaultTitle = "Index Results";
			Title = DefaultTitle;
			this.Name = PaneNames.HelpIndexResultsPaneName;
			EnableAutoFocus = false;
			this.ContextHelpId = "Help_IndexResults_Window";
		}

		/// <summary>
		/// Initialize the component
		/// </summary>
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		/// <summary>
		/// Initialize the toolbar
		/// </summary>
		/// <param name="item"></param>
		protected override void InitializeToolBar(CustomToolBar item)
		{
			base.InitializeToolBar(item);
		}

		/// <summary>
		/// Create the Content Control
		/// </summary>
		protected override UIElement CreateContentControl()
		{
			DataGridView = new DataGridView();
			DataGridView.AddColumn("TitleOrNameWithoutExtension", "Topic");
			// The handler is added on the pane rather than the grid, so the routed event reaches
			// it from the grid. OnSelectedItemChanged relies on OriginalSource being that grid.
			this.AddHandler(DataGridView.SelectionChangedEvent, new RoutedEventHandler(OnSelectedItemChanged));
			return DataGridView;
		}

		/// <summary>
		/// The Pane has been loaded and docked - enable pane event handling
		/// </summary>
		protected override void OnPaneLoadedAndDocked1()
		{
			// Each check shows a note and stops. LoadItems therefore runs only when the help
			// system has an index and the Index pane has a selected entry.
			HelpSystem hs = RootHelpSystem;
			if (hs == null)
			{
				NoteText = HelpPane._smNoHelpSystem;
				ShowNote = true;
				return;
			}
			if (!hs.HasIndex)
			{
				NoteText = "This help system does not contain an Index".Paren();
				ShowNote = true;
				return;
			}
			IndexHelpPane ih = RootPane.FindPane<IndexHelpPane>();
			if (ih == null || ih.SelectedItem == null)
			{
				NoteText = "There is no selected Index Entry".Paren();
				ShowNote = true;
				return;
			}
			LoadItems(ih.SelectedItem);
		}

		/// <summary>
		/// The extra part of the title for this pane.  Called from ComputeTitle on the base line
		/// </summary>
		/// <returns></returns>
		protected override string ComputeTitle1()
		{
			if (LastLoadedItem == null)
			{
				return DefaultTitle;
			}
			string retValue = DefaultTitle + " - " + LastLoadedItem.LongTerm.Quote();
			// No links adds no count. One link reads "1 topic found" and three read "3 topics
			// found".
			if (LastLoadedItem.Links.Count == 1)
			{
				retValue += " - 1 topic found";
			}
			else if (LastLoadedItem.Links.Count > 1)
			{
				retValue = retValue + " - " + "{0} topics found".Fmt(LastLoadedItem.Links.Count);
			}
			return retValue;
		}

		public void LoadItems(IndexListViewItem item)
		{
			// Loading the same entry again is skipped, so the grid and caption change only for a
			// different entry.
			if (LastLoadedItem == item)
			{
				return;
			}
			LastLoadedItem = item;
			// LastLoadedItem is set first so that ComputeTitle describes the new entry.
			Caption = ComputeTitle();
			// Although this code is like the IndexListViewItem code, we need separate Lists of Links to show, not all in one Grid.
			DataGridView.Items.Clear();
			// The grid is already cleared, so an entry with no links shows only the note.
			if (item.Links.Count == 0)
			{
				NoteText = "Selected Index Entry has no associated topics".Paren();
				ShowNote = true;
				return;
			}
			ShowNote = false;
			foreach (IUrl url in item.Links)
			{
				DataGridViewRow row = DataGridView.AddRow();
				row.Tag = url;
				row.Content = url;
			}
		}

		private void OnSelectedItemChanged(object sender, RoutedEventArgs e)
		{
			DataGridView dataGridView = (DataGridView)e.OriginalSource;
			// A change to no selection opens nothing.
			if (dataGridView.SelectedItem == null)
			{
				return;
			}
			// Tag holds the IUrl stored by LoadItems.
			IUrl url = (dataGridView.SelectedItem as DataGridViewRow).Tag as IUrl;
			this.OpenTopic(url);
		}
	}
}
