/*
 * Defines two commands that only set their display text, a resource editor view that puts two
 * labeled selector combo boxes above a data grid, and DataColumn helpers that read, fill, copy and
 * subtract column values row by row. Each helper works on the column's owning table, matching rows
 * by index. The copy and difference helpers first append empty rows to the target table until it
 * has at least as many rows as the source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Input = System.Windows.Input;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ImageSourceScaleCommand : Command
    {
        public ImageSourceScaleCommand()
            : base()
        {
            Text = "Scale".Ellipses();
            ToolTip = "Scale the image";
        }
    }

    public class TreeNewRootCommand : Command
    {
        public TreeNewRootCommand()
            : base()
        {
            Text = "New Root";
        }
    }

    public class ResourceEditorView : NoteContainer
    {
        public ResourceEditorDataGridView Table { get; private set; }
        public ComboBox TypeSelector { get; private set;  }
        public ComboBox TargetSelector { get; private set; }

        public ResourceEditorView()
        {
            Table = new ResourceEditorDataGridView();
            // The editor grid offers no row rearrange or delete commands.
            Table.EnableRearrangeCommands = false;
            Table.EnableDeleteCommand = false;

            TypeSelector = new ComboBox();
            TargetSelector = new ComboBox();

            Margin = new Thickness(5);

            Grid grid = new System.Windows.Controls.Grid();

            DockPanel split = new DockPanel();
            Bottom.Children.Add(split);
            grid.Margin = new Thickness(0, 0, 0, 8);
            // The selector grid docks to the top, with an 8-unit bottom margin separating it from
            // the table.
            DockPanel.SetDock(grid, Dock.Top);

            DockPanel rightPanel = new DockPanel();
            Label rightLabel = new Label() { Content = "Select Resource Type:" };
            DockPanel.SetDock(rightLabel, Dock.Top);
            rightPanel.Children.Add(rightLabel);
            rightPanel.Children.Add(TypeSelector);
            // The type selector panel is added to the grid before the splitter, and the target
            // selector panel after it.
            grid.AddColumn(rightPanel);

            ExtensionMethods_Grid.AddHSplitter(grid);

            DockPanel leftPanel = new DockPanel();
            Label leftLabel = new Label() { Content = "Select Target Type:" };
            DockPanel.SetDock(leftLabel, Dock.Top);
            leftPanel.Children.Add(leftLabel);
            leftPanel.Children.Add(TargetSelector);
            grid.AddColumn(leftPanel);

            split.Children.Add(grid);
            // The table is the last child, so under DockPanel's default LastChildFill it takes all
            // space below the selector grid.
            split.Children.Add(Table);

            TypeSelector.AddItem("Styles", typeof(Style));
            TypeSelector.AddItem("Table Patterns", typeof(TablePattern));
            TypeSelector.AddItem("Brushes", typeof(Brush));

            TargetSelector.AddItems(new TargetTypeUIValueCollection(false, false, true, true));
        }
    }

    public static class ExtensionMethods_DataColumn
    {
        /// <summary>
        /// Lazily yields converted values and skips DBNull cells, so three rows with a null middle
        /// cell yield two values.
        /// </summary>
        public static IEnumerable<T> GetProperValues<T>(this DataColumn self)
        {
            foreach (DataRow row in self.Table.Rows)
            {
                object value = row[self];

                if (value is DBNull)
                {
                    continue;
                }

                yield return Value.SafeGetValue<T>(value);
            }
        }
        public static void SetAll<T>(this DataColumn self, T value)
        {
            foreach (DataRow row in self.Table.Rows)
            {
                row[self] = value;
            }
        }
        /// <summary>
        /// Both names are looked up in this column's own table.
        /// </summary>
        public static void SetDifference<T>(this DataColumn self, string a, string b)
        {
            SetDifference<T>(self, self.Table.Columns[a], self.Table.Columns[b]);
        }
        /// <summary>
        /// Writes a[i] minus b[i] into this column for each row index i.
        /// </summary>
        public static void SetDifference<T>(this DataColumn self, DataColumn a, DataColumn b)
        {
            // Grows this table only to a's row count; b's count is not considered here.
            for (int i = self.Table.Rows.Count; i < a.Table.Rows.Count; i++)
            {
                self.Table.Rows.Add();
            }

            // Only indices that exist in both a and b are computed, and a row where either cell is
            // DBNull keeps its previous value.
            for (int i = 0; i < a.Table.Rows.Count && i < b.Table.Rows.Count; i++)
            {
                object lv = a.Table.Rows[i][a];
                object rv = b.Table.Rows[i][b];

                if (lv is DBNull || rv is DBNull)
                {
                    continue;
                }

                T l = Value.SafeGetValue<T>(lv);
                T r = Value.SafeGetValue<T>(rv);
                object diff = null;

                // Dispatches on the runtime type of the converted left value: with T as int, a 7
                // and a 3 store a boxed 4.
                if (l is int)
                {
                    diff = ((int)(object)l) - ((int)(object)r);
                }
                else if (l is long)
                {
                    diff = ((long)(object)l) - ((long)(object)r);
                }
                else if (l is double)
                {
                    diff = ((double)(object)l) - ((double)(object)r);
                }
                else if (l is decimal)
                {
                    diff = ((decimal)(object)l) - ((decimal)(object)r);
                }
                else
                {
                    // Any other type, such as float or string, throws.
                    throw new NotImplementedException();
                }

                self.Table.Rows[i][self] = diff;
            }
        }
        /// <summary>
        /// Unlike GetProperValues, DBNull cells are copied too, and raw values are assigned without
        /// conversion.
        /// </summary>
        public static void CopyFrom(this DataColumn self, DataColumn src)
        {
            for (int i = self.Table.Rows.Count; i < src.Table.Rows.Count; i++)
            {
                self.Table.Rows.Add();
            }

            for (int i = 0; i < src.Table.Rows.Count; i++)
            {
                self.Table.Rows[i][self] = src.Table.Rows[i][src];
            }
        }
    }
}
