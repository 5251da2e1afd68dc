/*
 * Sets up a grid of bank statement entries with two columns, Feed at width 250 and Amount at width
 * 100, whose headers are both left-aligned.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using Microsoft.Win32;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

using Style = System.Windows.Style;

namespace BELRIDOR.WebAnalyticsUILibrary
{
  public class BankStatementExtendedDataGridView: ExtendedDataGridView<TeldedorBankStatementEntry>
  {
    public BankStatementExtendedDataGridView()
    {
      DataGridViewColumn dgvc1 = Table.AddColumn("Feed", "Feed", 250);
      // Each column gets its own new GridViewColumnHeader style that carries the left alignment,
      // so the two columns share no style object.
      dgvc1.HeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
      dgvc1.HeaderContainerStyle.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
      DataGridViewColumn dgvc2 = Table.AddColumn("Amount", "Amount", 100);
      dgvc2.HeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
      dgvc2.HeaderContainerStyle.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
    }// ctor
  }// BankStatementExtendedDataGridView
}// WebAnalyticsUILibrary
