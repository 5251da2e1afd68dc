/*
 * Shows lists of complex items as a ListView whose view is a GridView, with columns that are plain
 * text, templates from application resources, right-aligned number cells parsed from XAML, or any
 * XAML template. Rows are added straight into Items, and when Tag holds an IUrl it can be
 * collected again by GetUrlList. Copied, cut and drag-source items are kept in three lists. Each
 * list setter first clears the attached flag on the items it held, then sets the flag on the new
 * items. A drag starts once the pointer moves far enough from the preview-mouse-down point and
 * PrepareDrag handlers supply data. Checkbox state changes inside cells raise
 * IsSelectedColumnChanged, but only after the first render and outside command updates and loads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;
using System.Windows.Xps.Packaging;
using System.Windows.Data;
using System.Collections.Generic;
using System.Windows.Markup;
using System.IO.Packaging;
using System.Collections;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// Base class for defining lists of complex items (versus simple items
	/// as occur in simple list boxes. Complex items may use columns of strings
	/// or completely free-formed templates as each list item.
	/// </summary>
	///
	public class DataGridView : ListView
		{
		/// <summary>
		/// Moves the IsDragTarget flag: the previous target is unflagged before the new one is
		/// flagged, and assigning null only clears it.
		/// </summary>
		public DependencyObject DragTarget
			{
			get { return _mDragTarget; }
			set 
				{
				if (_mDragTarget != null)
					{
					 Custom.SetIsDragTarget(_mDragTarget, false);
					}
				_mDragTarget = value;
				if (_mDragTarget != null)
					{
					Custom.SetIsDragTarget(_mDragTarget, true);
					}
				}
			}
		DependencyObject _mDragTarget;

		public event EventHandler IsSelectedColumnChanged;
		public event EventHandler ItemsChanged;
		public GridView GridView { get { return _mGridView; } }
		GridView _mGridView;
		/// <summary>
		/// On double-click this takes precedence over DoubleClickCommand.
		/// </summary>
		public Control DoubleClickTarget { get; set; }
		public Command DoubleClickCommand { get; set; }

		/// <summary>
		/// The handlers pass false for handledEventsToo, so checkbox events already marked handled
		/// never reach OnCheckedEvent.
		/// </summary>
		public DataGridView()
			{
			this.InitializeComponent();
			this.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(OnCheckedEvent), false);
			this.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(OnCheckedEvent), false);
			this.AddHandler(CheckBox.IndeterminateEvent, new RoutedEventHandler(OnCheckedEvent), false);
			}
		/// <summary>
		/// Called from the constructor, so an override runs before the derived constructor's body.
		/// Stretching item content lets cell templates use the full column width.
		/// </summary>
		protected virtual void InitializeComponent()
			{
			_mGridView = new GridView();
			_mGridView.AllowsColumnReorder = true;
			this.ItemContainerStyle = new Style();
			this.ItemContainerStyle.TargetType = typeof(ListViewItem);
			var s = new Setter();
			this.ItemContainerStyle.Setters.Add(s);
			s.Property = Control.HorizontalContentAlignmentProperty;
			s.Value = HorizontalAlignment.Stretch;
			this.View = _mGridView;
			}
		
		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
			{
			base.OnMouseDoubleClick(e);

			// If DoubleClickTarget is set it is invoked like a click through its automation Invoke
			// pattern, and the return skips DoubleClickCommand.
			if (!e.Handled)
				{
				if (DoubleClickTarget != null)
					{
					var peer = UIElementAutomationPeer.CreatePeerForElement(DoubleClickTarget);
					var pattern = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
					pattern.Invoke();
					return;
					}

				if (DoubleClickCommand != null)
					{
					DoubleClickCommand.ExecuteOn(this);
					}
				}
			}

		/// <summary>
		/// Back the CopiedNodes, CutNodes and DragSource properties; the getters expose these live
		/// lists.
		/// </summary>
		List<Object> _mCopiedNodes = new List<object>();
		List<Object> _mCutNodes = new List<object>();
		List<Object> _mDragSource = new List<object>();

		public void SortOn(string path)
			{ SortOn(path, ListSortDirection.Ascending); }
		/// <summary>
		/// Replaces any existing sort with a single key. GetDefaultView returns null when
		/// ItemsSource is null, so lists filled through AddRow or LoadList are left unsorted.
		/// </summary>
		public void SortOn(string path, ListSortDirection direction)
			{
			var dataView = CollectionViewSource.GetDefaultView(this.ItemsSource);

			if (dataView != null)
				{
				dataView.SortDescriptions.Clear();
				var s = new SortDescription(path, direction);
				dataView.SortDescriptions.Add(s);
				}
			}
		public void ResetColumns()
			{
			_mGridView.Columns.Clear();
			}

		/// <summary>
		/// A null width leaves the GridViewColumn's default automatic width.
		/// </summary>
		public DataGridViewColumn AddColumn(string name, string ui, int? width)
			{
			DataGridViewColumn col = new DataGridViewColumn(name, ui);
			if (width.HasValue)
				{
				col.Width = width.Value;
				}
			_mGridView.Columns.Add(col);

			return col;
			}
		public DataGridViewColumn AddColumn(string name, string ui)
			{
			return AddColumn(name, ui, (int?)null);
			}
		public DataGridViewColumn AddColumn(string name, string ui, string binding)
			{
			DataGridViewColumn col = new DataGridViewColumn(name, ui, binding);
			_mGridView.Columns.Add(col);
			return col;
			}

		/// <summary>
		/// Items cannot be changed while ItemsSource is in use, so this only works on lists without
		/// an ItemsSource. Tag keeps the content so that GetUrlList can find IUrl rows.
		/// </summary>
		public DataGridViewRow AddRow(object content)
			{
			DataGridViewRow row = new DataGridViewRow();
			this.Items.Add(row);
			row.Content = content;
			row.Tag = content;
			return row;
			}
		public DataGridViewRow AddRow()
			{
			DataGridViewRow row = new DataGridViewRow();
			this.Items.Add(row);
			return row;
			}

		public DataGridViewColumn AddTemplatedColumn(string name, string ui, string cellTemplate)
			{
			return AddTemplatedColumn(name, ui, cellTemplate, 150);
			}

		public DataGridViewColumn AddIsSelectedColumn()
			{
			// A 30-wide checkbox column with an empty header; its checkbox events reach
			// OnCheckedEvent.
			return AddTemplatedColumn("IsSelected", "", "DataGridCheckBoxTemplate", 30);
			}

		public DataGridViewColumn AddUrlColumn(string ui)
			{
			return AddTemplatedColumn("Name", ui, "DataGridIconTemplate");
			}

		/// <summary>
		/// DisplayMemberBinding is cleared because GridViewColumn uses it in preference to
		/// CellTemplate. FindResource throws when the key is not found.
		/// </summary>
		public DataGridViewColumn AddTemplatedColumn(string name, string ui, string cellTemplate, double? width)
			{
			DataGridViewColumn col = new DataGridViewColumn(name, ui);
			col.DisplayMemberBinding = null;
			if (width != null)
				col.Width = width.Value;

			DataTemplate foundTemplate = (DataTemplate)Application.Current.FindResource(cellTemplate);
			col.CellTemplate = foundTemplate;
			_mGridView.Columns.Add(col);

			return col;
			}
		public DataGridViewColumn AddNumberColumn(string name, string ui)
			{
			return AddNumberColumn(name, ui, null);
			}
		public DataGridViewColumn AddNumberColumn(string name, string ui, double? width)
			{
			DataGridViewColumn col = new DataGridViewColumn(name, ui);


			col.DisplayMemberBinding = null;

			// The name is pasted in unescaped, so it must be a valid binding path; for example
			// "Size" yields Text='{Binding Path=Size, Mode=OneWay}'.
			string xml = @"<TextBlock Text='{Binding Path=$PATH$, Mode=OneWay}' TextAlignment='Right'/>".Replace("$PATH$", name);

			DataTemplate foundTemplate = XamlFile.ParseContent<DataTemplate>(xml);

			col.CellTemplate = foundTemplate;
			_mGridView.Columns.Add(col);

			return col;
			}

		public DataGridViewColumn AddXmlDataTemplateColumn(string name, string ui, string xmlForTemplate)
			{
			DataGridViewColumn col = new DataGridViewColumn(name, ui);
			col.DisplayMemberBinding = null;

			DataTemplate foundTemplate =
				XamlFile.ParseContent<DataTemplate>(xmlForTemplate);
			col.CellTemplate = foundTemplate;
			_mGridView.Columns.Add(col);

			return col;
			}

		#region Definition Transfers
		/// <summary>
		/// Every entry in Items must be a ListViewItem or the foreach cast throws. Rows from
		/// LoadList have no Tag and contribute nothing.
		/// </summary>
		public IUrlList GetUrlList()
			{
			IUrlList urls = new IUrlList();

			foreach (ListViewItem row in this.Items)
				{
				if (row.Tag is IUrl)
					{
					urls.Add(row.Tag as IUrl);
					}
				}

			return urls;
			}
		/// <summary>
		/// Rows get Content only and no Tag, so GetUrlList returns nothing for this list.
		/// </summary>
		public void LoadList(IEnumerable x)
			{
			this.Items.Clear();

			foreach (object off in x)
				{
				DataGridViewRow row = this.AddRow();
				row.Content = off;
				}
			}

		#region Table Mode operations ******************************************

		/// <summary>
		/// Shows each URL's UI string while Tag keeps the IUrl itself for GetUrlList.
		/// </summary>
		public void LoadUIStringList(IUrlList urls)
			{
			this.Items.Clear();

			foreach (IUrl u in urls)
				{
				var row = AddRow();
				row.Content = u.ToUIString();
				row.Tag = u;
				}
			}

		#endregion

		#endregion

		#region Clipboard
		/// <summary>
		/// Copied and cut marks exclude each other; the drag-source mark is independent of both.
		/// </summary>
		public void MarkCopied()
			{
			CutNodes = null;
			// The lazy Cast is enumerated by the setter's AddRange, so the selection is
			// snapshotted at this call.
			CopiedNodes = this.SelectedItems.Cast<object>();
			}
		public void MarkCut()
			{
			CopiedNodes = null;
			CutNodes = this.SelectedItems.Cast<object>();
			}
		public void MarkDragSource()
			{
			DragSource = this.SelectedItems.Cast<object>();
			}

		/// <summary>
		/// Items that are not DependencyObjects are stored but get no flag. Assigning null unflags
		/// and empties the list.
		/// </summary>
		public IEnumerable<Object> CopiedNodes
			{
			get { return this._mCopiedNodes; }
			set
				{
				foreach (Object node in this._mCopiedNodes)
					{
					var d = node as DependencyObject;
					if (d != null)
						{
						Custom.SetIsCopied(d, false);
						}
					}

				_mCopiedNodes.Clear();
				if (value != null)
					{
					_mCopiedNodes.AddRange(value);

					foreach (Object node in this._mCopiedNodes)
						{
						var d = node as DependencyObject;
						if (d != null)
							{
							Custom.SetIsCopied(d, true);
							}
						}
					}
				}
			}
		public IEnumerable<Object> CutNodes
			{
			get { return this._mCutNodes; }
			set
				{
				foreach (Object node in this._mCutNodes)
					{
					var d = node as DependencyObject;
					if (d != null)
						{
						Custom.SetIsCut(d, false);
						}
					}

				_mCutNodes.Clear();
				if (value != null)
					{
					_mCutNodes.AddRange(value);

					foreach (Object node in this._mCutNodes)
						{
						var d = node as DependencyObject;
						if (d != null)
							{
							Custom.SetIsCut(d, true);
							}
						}
					}
				}
			}
		public IEnumerable<Object> DragSource
			{
			get { return this._mDragSource; }
			set
				{
				foreach (Object node in this._mDragSource)
					{
					var d = node as DependencyObject;
					if (d != null)
						{
						Custom.SetIsDragSource(d, false);
						}
					}

				_mDragSource.Clear();
				if (value != null)
					{
					_mDragSource.AddRange(value);

					foreach (Object node in this._mDragSource)
						{
						var d = node as DependencyObject;
						if (d != null)
							{
							Custom.SetIsDragSource(d, true);
							}
						}
					}
				}
			}

		public bool EnableDragSource { get; set; }
		public bool IsDragging { get; protected set; }

		/// <summary>
		/// Null means Copy, Move and Link are all allowed.
		/// </summary>
		public Nullable<DragDropEffects> AllowedDraggedEffects;
		public event RoutedEventHandler PrepareDrag
			{
			add { this.AddHandler(Events.PrepareDragEvent, value); }
			remove { this.RemoveHandler(Events.PrepareDragEvent, value); }
			}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
			{
			base.OnGiveFeedback(e);
			}

		/// <summary>
		/// Recorded in the tunnelling preview handler, so it is set even when a child handles the
		/// press.
		/// </summary>
		Point MouseDownPosition { get; set; }
		protected override void OnMouseMove(MouseEventArgs e)
			{
			base.OnMouseMove(e);

			if (EnableDragSource)
				{
				// A Thumb source, such as a column resize grip, is excluded so that resizing does
				// not start a drag.
				if (this.SelectedItem != null
					&& !(e.OriginalSource is Thumb)
					&& !this.IsDragging
					&& e.LeftButton == MouseButtonState.Pressed)
					{
					var currentPos = e.GetPosition(this);
					var l = currentPos.GetDistance(MouseDownPosition);

					// The distance from the press point must exceed 5 units; a move of exactly 5
					// does nothing.
					if (l > 5)
						{
						var allowedEffects = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;
						if (this.AllowedDraggedEffects != null) allowedEffects = this.AllowedDraggedEffects.Value;
						PrepareDragEventRoutedEventArgs p = Events.RaisePrepareEvent(this);

						// A drag starts only when PrepareDrag handlers put Data on the args.
						if (p.Data != null)
							{
							DragSource = this.SelectedItems.Cast<object>();

							try
								{
								// DoDragDrop blocks until the drop ends. IsDragging stops mouse
								// moves during that loop from starting another drag, and finally
								// clears the flag and the drag marks whatever the outcome.
								this.IsDragging = true;
								DragDrop.DoDragDrop(this, p.Data, allowedEffects);
								}
							catch (Exception)
								{ }
							finally
								{
								this.IsDragging = false;
								DragSource = null; // forget who the dragged source was
								}
							}
						}
					}
				}
			}
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
			{
			base.OnPreviewMouseDown(e);
			this.MouseDownPosition = e.GetPosition(this);
			}
		#endregion

		public void RemoveSelected()
			{
			// Copies the selection first, because removing items changes SelectedItems during
			// enumeration.
			List<object> items = new List<object>();
			foreach (var x in this.SelectedItems)
				{
				items.Add(x);
				}

			// Bound lists are changed through their source IList; unbound lists through Items.
			if (this.ItemsSource is IList)
				{
				var collection = this.ItemsSource as IList;
				foreach (object x in items)
					{
					collection.Remove(x);
					}
				}
			else
				{
				foreach (object x in items)
					{
					this.Items.Remove(x);
					}
				}
			}

		/// <summary>
		/// Set on the first render so that checkbox events raised while rows are built are ignored.
		/// </summary>
		bool _mHasRendered;
		protected override void OnRender(DrawingContext drawingContext)
			{
			_mHasRendered = true;
			base.OnRender(drawingContext);
			}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
			{
			base.OnItemsChanged(e);

			if (ItemsChanged != null)
				{
				// Forwards the collection-change args as the EventArgs.
				ItemsChanged(this, e);
				}
			}
		void OnCheckedEvent(object sender, RoutedEventArgs e)
			{
			// Before the first render the event is ignored but left unhandled, so it keeps
			// bubbling.
			if (!_mHasRendered) return;

			// During a command update pass or a load, the event is marked handled so it stops here
			// and no change is reported.
			if (BELRIDOR.AppLibrary.Command.InUpdate > 0)
				{
				e.Handled = true;
				return;
				}
			if (Custom.GetInLoad(this) > 0)
				{
				e.Handled = true;
				return;
				}

			RaiseSelectedColumnChanged();
			}
		/// <summary>
		/// Also callable directly; it sends plain EventArgs.
		/// </summary>
		public void RaiseSelectedColumnChanged()
			{
			if (IsSelectedColumnChanged != null)
				{
				IsSelectedColumnChanged(this, new System.EventArgs());
				}
			}
		}
	}
