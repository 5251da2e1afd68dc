/*
 * Replaces a StackPanel in its parent with a Grid that lays out the same children as resizable
 * columns or rows. MorphIntoSplitter swaps the grid into the panel's slot in a parent Panel or
 * ContentControl and copies the name. It then moves the children across, inserting a splitter of
 * width 5 between neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Text;
using System.Windows.Media.Effects;
using System.Windows.Ink;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_StackPanel
    {
        static public void MorphIntoSplitter(this StackPanel self)
        {
            Grid splitter = new Grid();

            #region replace self in parent

            if (self.Parent != null)
            {
                Panel parentPanel = self.Parent as Panel;
                if (parentPanel != null)
                {
                    // The grid takes the panel's exact index, so sibling order is kept.
                    int selfIndex = parentPanel.Children.IndexOf(self);
                    parentPanel.Children.Remove(self);
                    parentPanel.Children.Insert(selfIndex, splitter);
                }
            }

            if (self.Parent != null)
            {
                ContentControl parentContent = self.Parent as ContentControl;
                if (parentContent != null)
                {
                    parentContent.Content = splitter;
                }
            }
            #endregion

            splitter.Name = self.Name;

            // Children are copied out and cleared from the panel first, because an element can
            // have only one logical parent. Children that are not FrameworkElements are dropped.
            FrameworkElement[] children = (from x in self.Children.OfType<FrameworkElement>() select x).ToArray();
            self.Children.Clear();
            if (self.Orientation == Orientation.Horizontal)
            {
                foreach (FrameworkElement child in children)
                {
                    // A splitter precedes every child except the first. For example, three
                    // children give column, splitter, column, splitter, column.
                    if (splitter.Children.Count > 0)
                    {
                        splitter.AddHSplitter(5);
                    }
                    splitter.AddColumn(child);
                }
            }
            else
            {
                foreach (FrameworkElement child in children)
                {
                    if (splitter.Children.Count > 0)
                    {
                        splitter.AddVSplitter(5);
                    }
                    splitter.AddRow(child);
                }
            }
        }
    }
}
