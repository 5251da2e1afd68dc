/*
 * Dialog page that shows the visual tree under an element as a lazily filled tree. Walk adds a
 * root node and loads its direct visual children. Load adds one node per object, with name, type,
 * rounded-down size and visibility for framework elements, or just the type name otherwise. It
 * adds an untagged placeholder child where expanding can find more. OnItemExpanded replaces that
 * placeholder with a DrawingGroup's drawings, or with visual children plus, for two internal text
 * visual types, the Drawing read by reflection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Reflection;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public partial class WalkVisualTreeDialogPage : DialogPage<TreeView>
    {

        public WalkVisualTreeDialogPage()
        {
            InitializeComponent();
            // Initial dialog size 829 by 693, with a 200 by 200 minimum.
            StartupSize = new Size(829, 693);
            this.MinHeight = 200;
            this.MinWidth = 200;
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        void Load(DependencyObject el, TreeViewItem root)
        {
            var item = new CustomTreeViewItem();
            item.Tag = el;
            root.Items.Add(item);
            var f = el as FrameworkElement;
            if (f != null)
            {
                // Sizes are cast to int, so an ActualWidth of 120.7 shows as 120.
                item.Header = "{0} [{1}] \n\tActualWidth = {2} ActualHeight = {3} Visibility = {4} "
                    .Fmt(f.Name, el.GetType().Name, (int)f.ActualWidth, (int)f.ActualHeight, f.Visibility);
            }
            else
            {
                item.Header = el.GetType().Name;
            }
            var fc = el as FrameworkContentElement;
            var drawingGroup = el as DrawingGroup;
            var drawing = el as Drawing;
            // The type is matched by name and GlyphRun read through reflection; its characters are
            // joined, so 'H' and 'i' appear as " [Hi]".
            if (el.GetType().Name == "GlyphRunDrawing")
            {
                PropertyInfo propInfo = el.GetType().GetProperty("GlyphRun");
                var run = (GlyphRun)propInfo.GetValue(el, null);
                
                string s = "";
                foreach (var c in run.Characters)
                {
                    s += c;
                }
                item.Header += " [" + s + "]";
            }
            item.Expanded += OnItemExpanded;
            // DrawingGroup is tested before Drawing because it is one; other drawings become
            // leaves, and these checks keep drawings from reaching VisualTreeHelper below.
            if (drawingGroup != null)
            {
                var item2 = new CustomTreeViewItem();
                item.Items.Add(item2);
            }
            else if (drawing != null)
            {
            }
            else if (VisualTreeHelper.GetChildrenCount(el) > 0
                || el.GetType().FullName == "MS.Internal.PtsHost.LineVisual")
            {
                // Visuals with children, and LineVisual, whose Drawing is fetched on expansion,
                // get a placeholder so they show an expander.
                var item1 = new CustomTreeViewItem();
                item.Items.Add(item1);
            }        
        }

        void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            var item = (TreeViewItem)sender;
            // Expanded bubbles to ancestors' handlers; only a node whose first child is the
            // untagged placeholder is rebuilt, since real children carry their object in Tag.
            var item1 = (TreeViewItem)item.Items[0];
            var el = (DependencyObject)item.Tag;
            if (item1.Tag == null)
            {
                item.Items.Clear();
                var dg = el as DrawingGroup;
                if (dg != null)
                {
                    foreach (Drawing one in dg.Children)
                    {
                        Load(one, item);
                    }
                    // A DrawingGroup contributes only its drawings, never visual children.
                    return;
                }
                else
                {
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(el); i++)
                    {
                        DependencyObject visual = VisualTreeHelper.GetChild(el, i);
                        Load(visual, item);
                    }
                    // workaround for access to LineVisual in another assembly
                    if (el.GetType().FullName == "MS.Internal.PtsHost.LineVisual")
                    {
                        // The Drawing property is read by reflection; a null value adds no child.
                        PropertyInfo propInfo = el.GetType().GetProperty("Drawing");
                        var d = (DependencyObject)propInfo.GetValue(el, null);
                        if (d != null)
                            Load(d, item);
                    }
                    // workaround for access to ParagraphVisual in another assembly
                    if (el.GetType().FullName == "MS.Internal.PtsHost.ParagraphVisual")
                    {
                        // ParagraphVisual only has a placeholder when it has visual children, so
                        // this runs only in that case.
                        PropertyInfo propInfo = el.GetType().GetProperty("Drawing");
                        var d = (DependencyObject)propInfo.GetValue(el, null);
                        if (d != null)
                            Load(d, item);
                    }
                }
            }
        }

        public void Walk(DependencyObject el)
        {
            var item = new CustomTreeViewItem();
            item.Tag = el;
            // Unlike other nodes, the root has no Expanded handler and its children are loaded
            // immediately.
            item.Header = el.ToString();
            Content.Items.Add(item);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(el); i++)
            {
                DependencyObject visual = VisualTreeHelper.GetChild(el, i);
                Load(visual, item);
            }
        }
    }
}
