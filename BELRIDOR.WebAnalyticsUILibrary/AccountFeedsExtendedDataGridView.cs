/*
 * Shows account feed entries as a borderless, gray-text grid with three read-only text columns:
 * Name (headed "Website"), DaysLeft and UIExpirationDate. The constructor does all the work: it
 * restyles the inherited note pane and border, builds one column-header style and applies it to
 * the whole grid and to each column, and sets the note text shown in place of rows.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
  {
  public class AccountFeedsExtendedDataGridView 
  : ExtendedDataGridView<TeldedorAccountFeedEntry>
    {
    public AccountFeedsExtendedDataGridView()
      {
      NoteContainer.PaneNote.Background   = SystemColors.ControlBrush;
      Border.Background                   = Brushes.Transparent;
      Border.BorderThickness              = new Thickness(0);
      // Setting the inherited TextBlock foreground on the grid itself makes gray the default for
      // any text inside it that sets no color of its own.
      this.SetValue                       (TextBlock.ForegroundProperty, Brushes.Gray);

      // One Style object is shared by the grid default and all three columns, so a change here
      // restyles every header.
      var g                               = new Style(typeof(GridViewColumnHeader));
      g.SetProperty                       (Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
      g.SetProperty                       (Control.BorderBrushProperty,                Brushes.Transparent);
      g.SetProperty                       (TextBlock.ForegroundProperty,               Brushes.Gray);
      g.SetProperty                       (Panel.BackgroundProperty,                   Brushes.Transparent);
      Table.GridView.ColumnHeaderContainerStyle = g;


      var c                               = Table.AddXmlDataTemplateColumn("Name", "Website",
                                              "<TextBlock MinWidth='120' FontWeight='Bold' Foreground='Gray' Text='{Binding Name}' />"
                                              );
      // In WPF a column's own HeaderContainerStyle takes precedence over the GridView's
      // ColumnHeaderContainerStyle, so setting it here keeps this header on the same style.
      c.HeaderContainerStyle   = g;

      // Each cell template is a XAML string bound to a property of the row entry; the header text
      // is the second argument.
      var d                               = Table.AddXmlDataTemplateColumn("DaysLeft", "Days Left",
                                              "<TextBlock MinWidth='100'  FontWeight='Bold' Foreground='Gray' Text='{Binding DaysLeft}' />"
                                              );
      d.HeaderContainerStyle   = g;

      var e                               = Table.AddXmlDataTemplateColumn("UIExpirationDate", "Expiration Date",
                                              "<TextBlock MinWidth='180' FontWeight='Bold' Foreground='Gray' Text='{Binding UIExpirationDate}' />"
                                              );
      e.HeaderContainerStyle   = g;

      NoteText                            = "you are not logged in or there are no available websites"    .Paren();
      }
    }
  }
