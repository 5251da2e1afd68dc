/*
 * Shows a query as three side-by-side panes for dimensions, metrics and filters, separated by
 * splitters, and exposes it as a query string through Query and SyncValue. Setting Query parses
 * the string into a QueryBuilder that is kept as the base. Reading Query copies that base and
 * replaces its dimensions, metrics and filters with the panes' current state. A change to the
 * selected dimensions or metrics raises SyncValueChangedEvent, but only when the control has a
 * sync path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class QueryView :
		UserControl,
		IValueHolder
	{
		/// <summary>
		/// Holds the last query assigned through Query and starts as a builder parsed from an empty
		/// string.
		/// </summary>
		QueryBuilder _mQueryBuilder = new QueryBuilder("");

		public UIDimensionExtendedDataGridView Dimensions { get; private set; }
		public UIMetricExtendedDataGridView Metrics { get; private set; }
		public UIFilterExtendedDataGridView Filters { get; private set; }
		public bool IsReadOnly { get; set; }
		public Grid Grid { get; private set; }
		public ScrollViewer ScrollViewer { get; private set; }

		public string Query
		{
			get
			{
				// Rebuilding from the stored string keeps the parts of the last assigned query
				// that the panes do not edit.
				return new QueryBuilder(_mQueryBuilder.ToString())
				{
					Dimensions = new BELRIDOR.FoundationLibrary.StringList(Dimensions.GetSelected()),
					Metrics = new BELRIDOR.FoundationLibrary.StringList(Metrics.GetSelected()),
					Filters = Filters.Source
				}.ToString();
			}
			set
			{
				_mQueryBuilder = new QueryBuilder(value);

				// Read-only panes call LoadFromFile with the query's lists, while editable panes
				// call SetSelected with them; the filters are assigned the same way in both cases.
				if (IsReadOnly)
				{
					Dimensions.LoadFromFile(_mQueryBuilder.Dimensions);
					Metrics.LoadFromFile(_mQueryBuilder.Metrics);
					Filters.Source = _mQueryBuilder.Filters;
				}
				else
				{
					Dimensions.SetSelected(_mQueryBuilder.Dimensions);
					Metrics.SetSelected(_mQueryBuilder.Metrics);
					Filters.Source = _mQueryBuilder.Filters;
				}
			}
		}
		
		public object SyncValue
		{
			get { return Query; }
			// A non-string value becomes null through the as cast before it reaches Query.
			set { Query = value as string; }
		}

		/// <summary>
		/// The parameterless constructor gives an editable view.
		/// </summary>
		public QueryView()
			: this(false)
		{ }

		public QueryView(bool readOnly)
		{
			IsReadOnly = readOnly;
			Dimensions = new UIDimensionExtendedDataGridView(readOnly);
			Metrics = new UIMetricExtendedDataGridView(readOnly);
			Filters = new UIFilterExtendedDataGridView(readOnly);

			// Both tables share one handler, so a selection change in either pane is reported the
			// same way.
			Dimensions.Table.IsSelectedColumnChanged += new EventHandler(Table_IsSelectedColumnChanged);
			Metrics.Table.IsSelectedColumnChanged += new EventHandler(Table_IsSelectedColumnChanged);

			Filters.LocalCollection.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(LocalCollection_CollectionChanged);

			Grid = new Grid();
			Grid.AddColumn(Dimensions, 1);
			Grid.AddHSplitter();
			Grid.AddColumn(Metrics, 1);
			Grid.AddHSplitter();
			Grid.AddColumn(Filters, 1);
			Content = Grid;
		}

		void LocalCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
		}

		void Table_IsSelectedColumnChanged(object sender, System.EventArgs e)
		{
			// Without a sync path, selection changes are not reported.
			if (this.GetSyncPath() != null)
				RaiseSyncValueChangedEvent();
		}

		public RoutedEventArgs RaiseSyncValueChangedEvent()
		{
			// The event is raised with this control as its source.
			var ea = new RoutedEventArgs(AppLibrary.Pane.SyncValueChangedEvent, this);
			RaiseEvent(ea);
			return ea;
		}
	}
}
