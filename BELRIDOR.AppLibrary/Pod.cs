/*
 * A fixed-minimum card with a gray header bar and a silver body. The header holds a label and a
 * small button, and the body hosts a NoteContainer. Header and BodyContent read and write the
 * label's content and the note container's Container. The constructor builds the whole tree: an
 * outer DockPanel with the header border docked on top and the body border filling the rest.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
    public class Pod : UserControl
    {
        public static double DefaultMargin { get { return 16; } }
        public static double Radius { get { return 8; } }
        public static Brush DefaultBorderBrush { get { return Brushes.Gray; } }
        public static Brush DefaultBackground { get { return Brushes.Silver; } }
        public static Brush HeaderBackground { get { return Brushes.Silver; } }

        public NoteContainer NoteContainer { get; private set; }
        protected Label HeaderLabel { get; private set; }
        public UIElement BodyContent { get { return this.NoteContainer.Container; } set { this.NoteContainer.Container = value; } }
        public Object Header { get { return HeaderLabel.Content; } set { HeaderLabel.Content = value; } }

        public Pod() : base()
        {
            this.MinHeight = 200;
            this.MinWidth = 350;
            // A margin of 16 on the left and top only, so pods placed side by side or stacked are
            // 16 apart.
            this.Margin = new Thickness(DefaultMargin, DefaultMargin, 0, 0);
            DockPanel dp = new DockPanel();
            this.Content = dp;
            Border iBorder = new Border();
            iBorder.Focusable = false;
            iBorder.BorderThickness = new Thickness(1);
            iBorder.BorderBrush = DefaultBorderBrush;
            iBorder.Background = HeaderBackground;
            // Only the top corners are rounded, by Radius 8, so the header looks like a tab above
            // the body.
            iBorder.CornerRadius = new CornerRadius(Radius, Radius, 0, 0);
            DockPanel.SetDock(iBorder, Dock.Top);
            // An 8-unit gap below the header separates it from the body border.
            iBorder.Margin = new Thickness(0, 0, 0, Radius);
            dp.Children.Add(iBorder);
            DockPanel xDp = new DockPanel();
            iBorder.Child = xDp;
            this.HeaderLabel = new Label();
            // The label is added before the button, and the button is the inner DockPanel's last
            // child.
            xDp.Children.Add(this.HeaderLabel);
            DualImageSmallButton xButton = new DualImageSmallButton();
            DockPanel.SetDock(xButton, Dock.Right);
            xDp.Children.Add(xButton);
            Border iBorder2 = new Border();
            iBorder2.CornerRadius = new CornerRadius(0, 0, 0, 0);
            iBorder2.BorderThickness = new Thickness(1);
            iBorder2.BorderBrush = DefaultBorderBrush;
            iBorder2.Background = DefaultBackground;
            // The body border is the last child of the outer DockPanel. With the default
            // LastChildFill it takes all space below the header.
            dp.Children.Add(iBorder2);
            this.NoteContainer = new NoteContainer();
            ScrollViewer sv = new ScrollViewer();
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            iBorder2.Child = NoteContainer;
        }
    }
}
