using System.Windows.Controls;
using System.Windows;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class CopyrightNotice : UserControl
    {
        public Border Border { get; set; }
        public TextBlock TextBlock { get; set; }

        public CopyrightNotice()
        {
            DockPanel dockPanel = new DockPanel();
            Content = dockPanel;

            // Sets the attached Dock value on the control itself, which only takes effect when a
            // DockPanel hosts it, pinning the control to the bottom.
            DockPanel.SetDock(this, Dock.Bottom);

            TextBlock = new TextBlock();
            TextBlock.Text = "Warning. This computer program is protected by copyright law and international treaties. Unauthorized reproduction or distribution of this program, or any portion of it, may result in severe civil and criminal penalties, and will be prosecuted to the maximum extent possible under the law.";
            // Wrapping lets the long notice fit the available width instead of running on as one
            // line.
            TextBlock.TextWrapping = TextWrapping.Wrap;

            Border = new Border();
            Border.Padding = new Thickness(Pod.Radius);
            Border.BorderBrush = Pod.DefaultBorderBrush;
            Border.Background = Pod.DefaultBackground;
            Margin = new Thickness(Pod.DefaultMargin, Pod.DefaultMargin, Pod.DefaultMargin, Pod.DefaultMargin);

            Border.CornerRadius = new CornerRadius(Pod.Radius, Pod.Radius, 0, 0);
            Border.BorderThickness = new Thickness(1);
            Border.Child = TextBlock;
            DockPanel.SetDock(Border, Dock.Top);
            dockPanel.Children.Add(Border);

            Content = dockPanel;
        }

    }
}
