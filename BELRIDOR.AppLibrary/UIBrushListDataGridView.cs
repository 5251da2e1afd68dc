/*
 * A data grid that lists brushes as UIBrush rows and exposes the selection as a UIBrush, its
 * background brush or its system color. LoadTable records the requested BrushList and dispatches
 * to a loader. Each loader clears Items and refills it by reflecting over the static Brushes or
 * SystemColors properties, or from the FlowDocument in TextDocument. TextDocument must be set
 * before the custom and in-use lists can show anything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Reflection;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class UIBrushListDataGridView : DataGridView
    {
        /// <summary>
        /// Null until LoadTable runs; it is stored even for values no loader handles.
        /// </summary>
        public BrushList? LoadedList { get; internal set; }

        public Color? SelectedSystemColor
        {
            // Null when nothing is selected, otherwise read from the selected UIBrush.
            get { return SelectedItem == null ? (Color?)null : (SelectedValue as UIBrush).PrimarySystemColor; }
        }

        public UIBrush SelectedColor
        {
            get { return SelectedItem == null ? null : (SelectedValue as UIBrush); }
            set { SelectedItem = value; }
        }

        public Brush SelectedBrush
        {
            get { return SelectedColor == null ? null : SelectedColor.Background; }
            set
            {
                // Brush has no == overload, so this matches only the identical brush instance;
                // when none matches the selection is cleared.
                foreach (UIBrush item in this.Items)
                {
                    if (item.Background == value)
                    {
                        SelectedColor = item;
                        return;
                    }
                }
                this.SelectedItem = null;
            }
        }

        public FlowDocument TextDocument { get; set; }

        public UIBrushListDataGridView()
        {
        }

        #region Initialization
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            AddTemplatedColumn("Brush", "Brush", "DataGridColorTemplate");
            AddColumn("BrushType", "Type");
            AddColumn("Red", "Red");
            AddColumn("Green", "Green");
            AddColumn("Blue", "Blue");
            AddColumn("Transparency", "Transparency");
        }
        #endregion

        #region Loading

        public void LoadTable(BrushList list)
        {
            LoadedList = list;
            switch (list)
            {
                // Unhandled values leave the previous rows in place, since only the loaders clear
                // Items.
                default:
                    break;

                case BrushList.Named:
                    LoadNamed();
                    break;

                case BrushList.NamedLinearHorizontal:
                    LoadNamedLinear(0);
                    break;

                case BrushList.NamedLinearVertical:
                    LoadNamedLinear(90);
                    break;

                case BrushList.NamedRadial:
                    LoadNamedRadial();
                    break;

                case BrushList.System:
                    LoadSystemBrushes();
                    break;

                case BrushList.UserDefined:
                    LoadCustom();
                    break;

                case BrushList.IsUse:
                    LoadUsed();
                    break;

            }
        }

        public void LoadNamed()
        {
            this.Items.Clear();
            // Only SolidColorBrush-typed public static properties of Brushes are listed, each
            // under its property name.
            foreach (var p in typeof(Brushes).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                if (p.PropertyType == typeof(SolidColorBrush))
                {
                    var name = p.Name;
                    // For a static property the target argument of GetValue is ignored.
                    var b = (Brush)p.GetValue(typeof(Brushes), null);
                    this.Items.Add(new UIBrush(name, b));
                }
            }
        }

        public void LoadNamedLinear(double angle)
        {
            this.Items.Clear();
            foreach (var p in typeof(Brushes).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                if (p.PropertyType == typeof(SolidColorBrush))
                {
                    var name = p.Name;
                    var b = (SolidColorBrush)p.GetValue(typeof(Brushes), null);
                    var c1 = (Color)b.Color;
                    // The second stop is a lighter variant computed through HLS with
                    // ToLighter(0.5); the gradient runs from the named color to it at the given
                    // angle, 0 for horizontal and 90 for vertical.
                    var c2 = (Color)c1.ToHLS().ToLighter(0.5).ToColor();
                    LinearGradientBrush bb = new LinearGradientBrush(c1, c2, angle);
                    this.Items.Add(new UIBrush(name, bb));
                }
            }
        }

        public void LoadNamedRadial()
        {
            this.Items.Clear();
            foreach (var p in typeof(Brushes).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                if (p.PropertyType == typeof(SolidColorBrush))
                {
                    var name = p.Name;
                    var b = (SolidColorBrush)p.GetValue(typeof(Brushes), null);
                    var c1 = b.Color;
                    var c2 = c1.ToHLS().ToLighter(0.5).ToColor();
                    // The lighter color is the start color at the center and the named color the
                    // end color at the edge.
                    RadialGradientBrush bb = new RadialGradientBrush(c2, c1);
                    this.Items.Add(new UIBrush(name, bb));
                }
            }
        }

        public void LoadSystemBrushes()
        {
            this.Items.Clear();
            foreach (var p in typeof(SystemColors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                // SystemColors also exposes Color and resource-key properties; the subclass test
                // keeps only the brush-typed ones.
                if (p.PropertyType.IsSubclassOf(typeof(Brush)))
                {
                    var name = p.Name;
                    var b = (Brush)p.GetValue(typeof(Brushes), null);
                    this.Items.Add(new UIBrush(name, b));
                }
            }
        }

        public void LoadCustom()
        {
            this.Items.Clear();

            if (TextDocument == null)
            {
                return;
            }

            // Resources without a name are skipped.
            foreach (var r in TextDocument.EnumerateResources<Brush>())
            {
                var name = TextDocument.LookupResourceName(r);
                if (name != null)
                {
                    this.Items.Add(new UIBrush(name, r));
                }
            }
        }


        public void LoadUsed()
        {
            this.Items.Clear();

            // Used as a set; brushes compare by instance, so one brush used by several elements is
            // listed once.
            var used = new Dictionary<Brush, Brush>();

            if (TextDocument != null)
            {
                // Both background and foreground of every text element are collected.
                foreach (var elem in TextDocument.EnumerateTextElements<TextElement>())
                {
                    if (elem.Background != null)
                        used[elem.Background] = elem.Background;
                    if (elem.Foreground != null)
                        used[elem.Foreground] = elem.Foreground;
                }

                foreach (var brush in used.Keys)
                {
                    // The row is added even when no name is found.
                    var name = FindBrushName(brush);
                    this.Items.Add(new UIBrush(name, brush));
                }
            }
        }

        /// <summary>
        /// Tries the Brushes properties, then the SystemColors brushes, then the document's
        /// resource names; the first instance match wins. Returns "" when nothing matches and no
        /// document is set.
        /// </summary>
        public object FindBrushName(Brush brush)
        {
            foreach (var p in typeof(Brushes).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                if (p.PropertyType.IsSubclassOf(typeof(Brush)))
                {
                    var name = p.Name;
                    var b = (Brush)p.GetValue(typeof(Brushes), null);
                    if (b.Equals(brush))
                        return name;
                }
            }

            foreach (var p in typeof(SystemColors).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                if (p.PropertyType.IsSubclassOf(typeof(Brush)))
                {
                    var name = p.Name;
                    var b = (Brush)p.GetValue(typeof(Brushes), null);
                    if (b.Equals(brush))
                        return name;
                }
            }

            if (TextDocument == null)
            {
                return "";
            }

            // Returns whatever LookupResourceName gives, which LoadCustom treats as possibly null.
            return TextDocument.LookupResourceName(brush);
        }

        #endregion
    }
}
