/*
 * Builds a dark-gray header banner with rounded top corners that holds the application logo image
 * and a stack of text labels. The constructor assembles a fixed tree: an outer DockPanel, a
 * Border, an inner DockPanel, and a horizontal row with the image and a vertical stack of labels.
 * Branding.IsAnalytics changes the content in three places. It blanks the company title, adds a
 * third label and grows the text stack, and adds a right-aligned "Powered by" line under the logo
 * row. Border and Image are exposed as settable properties.
 */
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
    public class CompanyHeader : UserControl
    {
        public Border Border { get; set; }
        public Image Image { get; set; }

        public CompanyHeader()
        {
            DockPanel dockPanel = new DockPanel();
            Content = dockPanel;

            Border = new Border();
            Border.Padding = new Thickness(Pod.Radius);
            Border.BorderBrush = Brushes.DarkGray;
            Border.Background = Brushes.DimGray;
            // The margin goes on the control itself rather than the Border, and it has no bottom
            // part; with the square bottom corners set next, the header's lower edge has no gap
            // and no rounding.
            Margin = new Thickness(Pod.DefaultMargin, Pod.DefaultMargin, Pod.DefaultMargin, 0);

            Border.CornerRadius = new CornerRadius(Pod.Radius, Pod.Radius, 0, 0);
            Border.BorderThickness = new Thickness(1);
            dockPanel.Children.Add(Border);
            System.Windows.Controls.DockPanel.SetDock(Border, Dock.Top);

            DockPanel DockPanel = new DockPanel();
            Border.Child = DockPanel;

            StackPanel StackPanel = new StackPanel();
            StackPanel.VerticalAlignment = VerticalAlignment.Top;
            DockPanel.Children.Add(StackPanel);
            DockPanel.SetDock(StackPanel, Dock.Top);

            StackPanel.Orientation = Orientation.Horizontal;

            // logo application image
            Image = new Image();
            StackPanel.Children.Add(Image);
            Image.Margin = new Thickness(8, 8, 8, 8);
            // Stretch.None shows the image at its own pixel size instead of scaling it to the row.
            Image.Stretch = Stretch.None;
            Image.Source = ImageLoader.Default.Image_Application128x128;
            Image.VerticalAlignment = VerticalAlignment.Center;
            Image.HorizontalAlignment = HorizontalAlignment.Left;

            // text logo
            double logoFontSize = new TextBlock().FontSize;
            FontFamily logoFontFamily = new TextBlock().FontFamily;

            StackPanel textStackPanel = new StackPanel();
            StackPanel.Children.Add(textStackPanel);
            textStackPanel.Orientation = Orientation.Vertical;
            // The fixed height fits two labels; the analytics branch adds 20, giving 84 for three
            // labels.
            textStackPanel.Height = 64;

            string companyName = GlobalVariables.Company;
            // Under analytics branding the title label is left blank, and the company name appears
            // only in the signature line further down.
            if (Branding.IsAnalytics)
            {
                companyName = "";
            }

            Label logoTitle = new Label();
            logoTitle.Content = companyName;
            logoTitle.FontSize = logoFontSize;
            logoTitle.FontFamily = logoFontFamily;
            logoTitle.Foreground = System.Windows.Media.Brushes.White;
            textStackPanel.Children.Add(logoTitle);

            Label logoSubtitle = new Label();
            logoSubtitle.Content = GlobalVariables.ProgramShortTitle;
            logoSubtitle.FontSize = 24;
            logoSubtitle.FontFamily = new System.Windows.Media.FontFamily("Arial");
            logoSubtitle.Foreground = System.Windows.Media.Brushes.White;
            textStackPanel.Children.Add(logoSubtitle);

            if (Branding.IsAnalytics)
            {
                textStackPanel.Height = textStackPanel.Height + 20;

                Label analyticsSubtitle = new Label();
                analyticsSubtitle.Content = "Web Analysis Report Generator";
                analyticsSubtitle.FontSize = logoFontSize;
                analyticsSubtitle.FontFamily = logoFontFamily;
                analyticsSubtitle.Foreground = System.Windows.Media.Brushes.White;
                textStackPanel.Children.Add(analyticsSubtitle);
            }


            // logo signature line
            if (Branding.IsAnalytics)
            {
                StackPanel signatureStackPanel = new StackPanel();
                signatureStackPanel.HorizontalAlignment = HorizontalAlignment.Right;

                // Docked to the top of the inner DockPanel after the logo row, so it appears
                // beneath that row, right-aligned.
                DockPanel.SetDock(signatureStackPanel, Dock.Top);
                DockPanel.Children.Add(signatureStackPanel);

                string copyRightLine = "Powered by {0}".Fmt(GlobalVariables.Company);
                Label signatureLine = new Label();
                signatureLine.HorizontalContentAlignment = HorizontalAlignment.Right;
                signatureLine.Content = copyRightLine;
                signatureLine.FontSize = logoFontSize;
                signatureLine.FontFamily = logoFontFamily;
                signatureLine.Foreground = System.Windows.Media.Brushes.White;
                signatureStackPanel.Children.Add(signatureLine);
            }
        }
    }
}
