/*
 * Extension methods that add a column or row to a Grid and place a child in it. Star overloads
 * with a weight of 1 move a child's fixed size into the star weight and then clear the child's
 * size. A child 200 wide added with AddColumn(child) therefore gets a 200* column and a NaN width,
 * so it stretches in proportion. Each child's index is the definition count before the new
 * definition is added. Splitter helpers give the splitter its own pixel-sized column or row.
 */
using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Xml.Schema;
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_Grid
    {
        public static ColumnDefinition AddColumn(this Grid self, FrameworkElement child, int star)
        {
            ColumnDefinition definition = new ColumnDefinition();
            definition.Width = new GridLength((double)star, GridUnitType.Star);
            // Runs only when the child carries a width and the weight is 1. Any other weight keeps
            // both the weight and the child's width.
            if (false == ExtensionMethods_double.IsNaN(child.Width) && star == 1)
            {
                double temp = child.Width;
                child.Width = Double.NaN;
                // The cast truncates, so a width of 150.7 gives a 150* column.
                definition.Width = new GridLength((int)temp, GridUnitType.Star);
            }
            // With two columns already defined, the child goes to column 2, and adding the
            // definition makes that index valid.
            Grid.SetColumn(child, self.ColumnDefinitions.Count);
            self.ColumnDefinitions.Add(definition);
            self.Children.Add(child);
            return definition;
        }

        /// <summary>
        /// A null child still adds the column, which leaves an empty slot.
        /// </summary>
        public static ColumnDefinition AddColumn(this Grid self, FrameworkElement child, GridLength width)
        {
            ColumnDefinition definition = new ColumnDefinition();
            definition.Width = width;
            self.ColumnDefinitions.Add(definition);
            if (child != null)
            {
                Grid.SetColumn(child, self.ColumnDefinitions.Count - 1);
                self.Children.Add(child);
            }
            return definition;
        }

        /// <summary>
        /// The splitter's column is fixed to its own width in pixels, 5 by default.
        /// </summary>
        public static GridSplitter AddHSplitter(this Grid self, int width = 5)
        {
            GridSplitter splitter = new GridSplitter();
            splitter.Width = width;
            splitter.VerticalAlignment = VerticalAlignment.Stretch;
            splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
            self.Children.Add(splitter);
            Grid.SetColumn(splitter, self.ColumnDefinitions.Count);
            ColumnDefinition cd = new ColumnDefinition();
            cd.Width = new GridLength(splitter.Width, GridUnitType.Pixel);
            self.ColumnDefinitions.Add(cd);
            return splitter;
        }
        
        public static ColumnDefinition AddColumn(this Grid self, FrameworkElement child)
        {
            return AddColumn(self, child, 1);
        }

        /// <summary>
        /// Follows the same rules as the star AddColumn, using Height and rows.
        /// </summary>
        public static RowDefinition AddRow(this Grid self, FrameworkElement child, int star)
        {
            RowDefinition definition = new RowDefinition();
            definition.Height = new GridLength((double)star, GridUnitType.Star);
            if (false == ExtensionMethods_double.IsNaN(child.Height) && star == 1)
            {
                double temp = child.Height;
                child.Height = Double.NaN;
                definition.Height = new GridLength((int)temp, GridUnitType.Star);
            }
            Grid.SetRow(child, self.RowDefinitions.Count);
            self.RowDefinitions.Add(definition);
            self.Children.Add(child);
            return definition;
        }

        public static RowDefinition AddAutoRow(this Grid self, FrameworkElement child)
        {
            // The 1.0 is ignored for Auto sizing; the row fits its content.
            return AddRow(self, child, new GridLength(1.0, GridUnitType.Auto));
        }

        public static RowDefinition AddRow(this Grid self, FrameworkElement child, GridLength height)
        {
            RowDefinition definition = new RowDefinition();
            definition.Height = height;
            self.RowDefinitions.Add(definition);
            if (child != null)
            {
                Grid.SetRow(child, self.RowDefinitions.Count - 1);
                self.Children.Add(child);
            }
            return definition;
        }

        public static RowDefinition AddRow(this Grid self, FrameworkElement child)
        {
            return AddRow(self, child, 1);
        }

        /// <summary>
        /// Children take columns 0, 1, 2 and so on of a new Auto row, but no columns are defined
        /// here. Grid places an index past the last column in the last column. An empty call adds
        /// an empty Auto row.
        /// </summary>
        public static RowDefinition AddRowOfElements(this Grid self, params FrameworkElement [] children)
        {
            RowDefinition definition = new RowDefinition();
            definition.Height = new GridLength(1.0, GridUnitType.Auto);
            int col = 0;
            foreach (FrameworkElement child in children)
            {
                Grid.SetRow(child, self.RowDefinitions.Count);
                Grid.SetColumn(child, col++);
                self.Children.Add(child);
            }
            self.RowDefinitions.Add(definition);
            return definition;
        }

        /// <summary>
        /// A row splitter whose row is fixed to its height in pixels, 5 by default.
        /// </summary>
        public static GridSplitter AddVSplitter(this Grid self, int height = 5)
        {
            GridSplitter splitter = new GridSplitter();
            splitter.Height = height;
            splitter.VerticalAlignment = VerticalAlignment.Stretch;
            splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
            self.Children.Add(splitter);
            Grid.SetRow(splitter, self.RowDefinitions.Count);
            RowDefinition cd = new RowDefinition();
            cd.Height = new GridLength(splitter.Height, GridUnitType.Pixel);
            self.RowDefinitions.Add(cd);
            return splitter;
        }

        public static void DistributeColumns(this Grid self)
        {
        }
    }
}
