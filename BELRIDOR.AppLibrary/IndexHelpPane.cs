using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The Index Tab Help Pane
	/// </summary>
	public class IndexHelpPane : HelpPane
	{
		#region Constructors
		/// <summary>
		/// Create a new IndexHelpPane
		/// </summary>
		public IndexHelpPane()
		{
			this.DesiredDock = PaneDockStyle.Left;
			this.Title = "Help Index";
			this.Name = PaneNames.HelpIndexPaneName;
			this.EnableAutoFocus = false;
			this.ContextHelpId = "Help_Index_Window";
		}

		#region Property InnerDock
		private DockPanel InnerDock
		{
			get;
			set;
		}
		#endregion

		#region Property InputField
		private ComboBox InputField
		{
			get;
			set;
		}
		#endregion
		#region Property ListView
		public ListView ListView
		{
			get;
			set;
		}
		#endregion

		#region Property SelectedItem
		public IndexListViewItem SelectedItem
		{
			get
			{
				return ListView.SelectedItem as IndexListViewItem;
			}
		}
		#endregion

		#endregion

		#region Methods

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
			InnerDock = new DockPanel();

			Label l1 = new Label();
			l1.Content = "Search for:";
			DockPanel.SetDock(l1, Dock.Top);
			InnerDock.Children.Add(l1);

			InputField = new ComboBox();
			InputField.IsEditable = true;
			InputField.Name = "registry_items_IndexSearch";
			DockPanel.SetDock(InputField, Dock.Top);
			InnerDock.Children.Add(InputField);

			ListView = new ListView();
			InnerDock.Children.Add(ListView);

			this.AddHandler(Selector.SelectionChangedEvent, new RoutedEventHandler(OnSelectedItemChanged));
			this.AddHandler(TextBoxBase.TextChangedEvent, new RoutedEventHandler(OnInputChanged));
			this.AddHandler(UIElement.PreviewKeyDownEvent, new RoutedEventHandler(OnPreviewKeyDownEvent));

			return InnerDock;
		}


		/// <summary>
		/// Load the help system into this pane.
		/// This is called by the PaneHelp object after the underlying system has been loaded.
		/// </summary>
		protected override void LoadHelpSystem()
		{
			if (!LoadedHelpSystem.HasIndex)
			{
				NoteText = "This help system does not contain an Index".Paren();
				ShowNote = true;
				return;
			}
			ShowNote = false;
			ListView.Items.Clear();
			LoadedHelpSystem.LoadIndex(this);
		}

		/// <summary>
		/// Fire the selected item - by navigating to the associated help topic
		/// </summary>
		private void FireItemSelected()
		{
			IndexListViewItem selectedItem = (IndexListViewItem)ListView.SelectedItem;
			if (selectedItem == null)
			{
				return;
			}
			InputField.Text = (string)selectedItem.Content;

			// Tell the world that we've got a new Index search term
			ApplicationTracker.Default.TrackHelpTopicIndexTerm(selectedItem.LongTerm);

			if (selectedItem.Links.Count > 0)
			{
				this.OpenTopic(selectedItem.Links[0]);
				if (selectedItem.Links.Count > 1)
				{
					// Load index results window with all the topics
					new HelpPaneOpenIndexResultsPaneCommand().ExecuteOn(this);
				}
				IndexResultsHelpPane resultsPane = this.RootPane.FindPane<IndexResultsHelpPane>();
				if (resultsPane != null)
				{
					resultsPane.LoadItems(selectedItem);
				}
			}
		}

		private void OnInputChanged(object sender, RoutedEventArgs e)
		{
			if (WithinLoading > 0)
			{
				return;
			}
			try
			{
				++WithinLoading;
				string sourceText = InputField.Text;
				foreach (IndexListViewItem item in ListView.Items)
				{
					if (item.Content.ToString().StartsWith(sourceText))
					{
						ListView.SelectedItem = item;
						ListView.ScrollIntoView(item);
						break;
					}
				}
			}
			finally
			{
				--WithinLoading;
			}
		}

		private void OnPreviewKeyDownEvent(object obj, RoutedEventArgs re)
		{
			KeyEventArgs e = (KeyEventArgs)re;
			if (e.Key == Key.Enter)
			{
				try
				{
					++WithinLoading;
					this.FireItemSelected();
					// Move focus to List 
					ListView.Focus();
				}
				finally
				{
					--WithinLoading;
				}
				e.Handled = true;
				return;
			}
			if (e.OriginalSource is TextBox)
			{
				ListView.HandleKeyEvents(e);
			}
		}

		/// <summary>
		/// React to selection changed events and select the new topic
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectedItemChanged(object sender, RoutedEventArgs e)
		{
			if (WithinLoading > 0)
			{
				return;
			}

			ListView lv = (ListView)e.OriginalSource;
			try
			{
				++WithinLoading;
				this.FireItemSelected();
			}
			finally
			{
				--WithinLoading;
			}
		}
		#endregion
	}
}
