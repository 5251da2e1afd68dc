/*
 * Shows one pane container beside an empty, resizable area inside a grid, with a 5-pixel splitter
 * between them. DockChild clears any previous child and detaches the container from its current
 * panel. It then builds three columns for left or right docking, or three rows for top or bottom.
 * The container keeps its current pixel size, and the far side takes the remaining space as a star
 * track. Passing null just leaves the panel empty.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Collections.Generic;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class PinnedTabTargetPanel : DockPanel
	{
		private Panel _mChild;
		private Grid _mGrid;
		private PaneDock _mPaneDock;

		public Grid Grid { get { return _mGrid; } }

		static PinnedTabTargetPanel()
		{
		}

		public PinnedTabTargetPanel(PaneDock dock)
      : base()
		{
			_mPaneDock = dock;
			LastChildFill = true;
			_mGrid = new Grid();
		}

		public void DockChild(PaneContainer pc, Dock dock)
		{
			Children.Clear();
			this.Grid.Children.Clear();
			_mChild = pc;
			// A null container leaves the panel empty, with the previous child already cleared and
			// forgotten.
			if (pc == null)
			{
				return;
			}

			// A WPF element can have only one parent, so it is removed from its old panel before
			// being added to the grid.
			if (pc.Parent is Panel)
			{
				((Panel)pc.Parent).Children.Remove(pc);
			}

			this.Children.Add(this.Grid);
			this.Grid.Children.Add(pc);
			this.Grid.RowDefinitions.Clear();
			this.Grid.ColumnDefinitions.Clear();
			var barWidth = 5; 
			// Left gives the columns [pane at ActualWidth px, splitter 5 px, star]. Right gives
			// [star, splitter, pane], with the pane moved to column 2. For a pane 200 px wide
			// docked left, the splitter covers x = 200 to 205.
			if (dock == Dock.Left || dock == Dock.Right)
			{
				if (dock == Dock.Left)
				{
					ColumnDefinition firstColumn = new ColumnDefinition();
					firstColumn.Width = new GridLength(pc.ActualWidth, GridUnitType.Pixel);
					this.Grid.ColumnDefinitions.Add(firstColumn);
					Grid.SetColumn(pc, 0);
				}
				else
				{
					ColumnDefinition pcColumn = new ColumnDefinition();
					pcColumn.Width = new GridLength(100, GridUnitType.Star);
					this.Grid.ColumnDefinitions.Add(pcColumn);
				}

				ColumnDefinition splitterColumn = new ColumnDefinition();
				splitterColumn.Width = new GridLength(barWidth, GridUnitType.Pixel);
				this.Grid.ColumnDefinitions.Add(splitterColumn);
				// Stretched both ways in a 5-pixel column, the splitter is taller than it is wide,
				// so it resizes columns. In the row branch it is wider than it is tall, so it
				// resizes rows.
				GridSplitter splitter = new GridSplitter();
				splitter.Width = barWidth;
				splitter.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
				splitter.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
				this.Grid.Children.Add(splitter);
				Grid.SetColumn(splitter, 1);


				if (dock == Dock.Left)
				{
					ColumnDefinition lastColumn = new ColumnDefinition();
					lastColumn.Width = new GridLength(100, GridUnitType.Star);
					this.Grid.ColumnDefinitions.Add(lastColumn);
				}
				else
				{
					ColumnDefinition firstColumn = new ColumnDefinition();
					firstColumn.Width = new GridLength(pc.ActualWidth, GridUnitType.Pixel);
					this.Grid.ColumnDefinitions.Add(firstColumn);
					Grid.SetColumn(pc, 2);
				}
			}
			else
				if (dock == Dock.Top || dock == Dock.Bottom)
				{
					if (dock == Dock.Top)
					{
					RowDefinition firstRow = new RowDefinition();
					firstRow.Height = new GridLength(pc.ActualHeight, GridUnitType.Pixel);
					this.Grid.RowDefinitions.Add(firstRow);
					Grid.SetRow(pc, 0);
					}
					else
					{
						RowDefinition pcRow = new RowDefinition();
						pcRow.Height = new GridLength(100, GridUnitType.Star);
						this.Grid.RowDefinitions.Add(pcRow);
					}
				RowDefinition splitterRow = new RowDefinition();
				splitterRow.Height = new GridLength(barWidth, GridUnitType.Pixel);
				this.Grid.RowDefinitions.Add(splitterRow);
					GridSplitter splitter = new GridSplitter();
					splitter.Height = barWidth;
					splitter.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
					splitter.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
					this.Grid.Children.Add(splitter);
					Grid.SetRow(splitter, 1);


					if (dock == Dock.Top)
					{
						RowDefinition lastRow = new RowDefinition();
						lastRow.Height = new GridLength(100, GridUnitType.Star);
						this.Grid.RowDefinitions.Add(lastRow);
					}
					else
					{
						RowDefinition firstRow = new RowDefinition();
						firstRow.Height = new GridLength(pc.ActualHeight, GridUnitType.Pixel);
						this.Grid.RowDefinitions.Add(firstRow);
						Grid.SetRow(pc, 2);
					}
				}
			pc.SelectPrimary();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

		}

	}
}
