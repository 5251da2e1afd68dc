/*
 * Builds a WPF Table from the settings on this object. These cover the column count, body, header
 * and footer row counts, per-part styles and cell text. The table pattern is set before any rows
 * exist and applied again once all the row groups are built.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;


namespace BELRIDOR.AppLibrary
{
    public class TextTableFactory
    {



        // Table Proporties
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        public int HeaderRowCount { get; set; }
        public int FooterRowCount { get; set; }
        public TablePattern TablePattern { get; set; }
        // Table Styles

        public Style TableStyle { get; set; }
        public Style TableRowStyle { get; set; }
        public Style CellStyle { get; set; }
        public Style HeaderStyle { get; set; }
        public Style FooterStyle { get; set; }

        // Table Flags
        public Boolean EnableFooter { get; set; }
        public Boolean EnableHeader { get; set; }

        // Table Spacing
        public Double CellSpacing { get; set; }

        public String BodyCellText { get; set; }
        public String HeaderCellText { get; set; }
        public String FooterCellText { get; set; }


        /// <summary>
        /// With these defaults, Generate gives a single body group of 3 rows by 3 columns, 9 cells,
        /// because the header and footer are both turned off.
        /// </summary>
        public TextTableFactory()
        {

            RowCount = 3;
            ColumnCount = 3;
            HeaderRowCount = 1;
            FooterRowCount = 1;
            EnableFooter = false;
            EnableHeader = false;
            CellSpacing = 0;

        }

        public Table Generate()
        {

            Table result = new Table();
            result.Style = this.TableStyle;
            result.SetTablePattern(this.TablePattern);

            // Only NaN leaves the table's own CellSpacing in place; the default of 0 is set
            // explicitly.
            if (!(CellSpacing.IsNaN()))
            {
                result.CellSpacing = CellSpacing;
            }

            int ci = 0;
            for (; ci < ColumnCount; ci++)
            {
                TableColumn col = new TableColumn();

                result.Columns.Add(col);
            }

            // The header group is added before the body group, and the footer group after it, so
            // the row groups keep header, body, footer order. Header cells use HeaderStyle, while
            // the rows use the shared TableRowStyle.
            if (EnableHeader == true)
            {
                TableRowGroup hrows = new TableRowGroup();
                result.RowGroups.Add(hrows);
                for (int i = 0; i < HeaderRowCount; i++)
                {
                    TableRow row = new TableRow();
                    row.Style = this.TableRowStyle;
                    hrows.Rows.Add(row);

                    for (int j = 0; j < ColumnCount; j++)
                    {
                        TableCell cell = new TableCell();
                        cell.Style = this.HeaderStyle;
                        row.Cells.Add(cell);
                        Paragraph paragraph = new Paragraph();
                        cell.Blocks.Add(paragraph);
                        // Each cell holds one Paragraph with one Run, so all header cells show the
                        // same HeaderCellText.
                        Run run = new Run(HeaderCellText);
                        paragraph.Inlines.Add(run);

                    }
                }
            }

            TableRowGroup crows = new TableRowGroup();
            result.RowGroups.Add(crows);
            // The body group is always added, even when RowCount is 0 and it holds no rows.
            for (int i = 0; i < RowCount; i++)
            {
                TableRow row = new TableRow();
                row.Style = this.TableRowStyle;
                crows.Rows.Add(row);

                for (int j = 0; j < ColumnCount; j++)
                {
                    TableCell cell = new TableCell();
                    cell.Style = this.CellStyle;
                    row.Cells.Add(cell);
                    Paragraph paragraph = new Paragraph();
                    cell.Blocks.Add(paragraph);
                    Run run = new Run(BodyCellText);
                    paragraph.Inlines.Add(run);

                }
            }

            // With one footer row and 3 columns, this adds 3 cells styled with FooterStyle, each
            // showing FooterCellText.
            if (EnableFooter == true)
            {
                TableRowGroup frows = new TableRowGroup();
                result.RowGroups.Add(frows);
                for (int i = 0; i < FooterRowCount; i++)
                {
                    TableRow row = new TableRow();
                    row.Style = this.TableRowStyle;
                    frows.Rows.Add(row);

                    for (int j = 0; j < ColumnCount; j++)
                    {
                        TableCell cell = new TableCell();
                        cell.Style = this.FooterStyle;
                        row.Cells.Add(cell);
                        Paragraph paragraph = new Paragraph();
                        cell.Blocks.Add(paragraph);
                        Run run = new Run(FooterCellText);
                        paragraph.Inlines.Add(run);

                    }
                }
            }

            // ApplyPattern runs last so it sees every row and cell; with a null pattern this step
            // is skipped.
            if (this.TablePattern != null)
                this.TablePattern.ApplyPattern(result);

            return result;
        }
    }
}
