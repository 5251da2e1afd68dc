using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
  {
  /// <summary>
  /// Shows the about information of the program: its title, version, company and the status of
  /// its licence.
  /// </summary>
  public class AboutPane : Pane
    {
    #region Constructor & Destructor
    public AboutPane()
      {
      Name = PaneNames.AboutPaneName;
      // Fmt fills the {0} with the short program title.
      Title = "About {0}".Fmt(GlobalVariables.ProgramShortTitle);
      StartupSize = new Size(480, 400);
      }
    #endregion

    /// <summary>Construct the about page: the company header, the program information and the copyright notice</summary>
    protected override UIElement CreateContentControl()
      {
      var content = new ScrollViewer();
      content.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

      var container = new DockPanel();
      content.Content = container;

      var head = new CompanyHeader();
      container.Children.Add(head);
      DockPanel.SetDock(head, Dock.Top);

      var notice = new CopyrightNotice();
      container.Children.Add(notice);
      DockPanel.SetDock(notice, Dock.Bottom);

      var info = new TextBlock();
      info.Margin = new Thickness(Pod.DefaultMargin);
      info.TextWrapping = TextWrapping.Wrap;
      info.Inlines.Add(new Bold(new Run(GlobalVariables.ProgramLongTitle)));
      info.Inlines.Add(new LineBreak());
      info.Inlines.Add(new Run("Version {0}".Fmt(GlobalVariables.ProgramVersion)));
      info.Inlines.Add(new LineBreak());
      info.Inlines.Add(new Run(GlobalVariables.Company));
      info.Inlines.Add(new LineBreak());
      info.Inlines.Add(new LineBreak());
      // The licence status enum value is turned into its name and split into UI words by
      // CamelToUIString.
      info.Inlines.Add(new Run("Licence: {0}".Fmt(GlobalVariables.LicenseKeyStatus.ToString().CamelToUIString())));
      // Added last so that it fills the space the DockPanel leaves between the docked header and
      // notice.
      container.Children.Add(info);

      return content;
      }
    }
  }
