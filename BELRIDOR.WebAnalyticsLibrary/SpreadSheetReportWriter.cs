/*
 * Writes a report into a spreadsheet through ExcelWriter while still building the document that
 * the XamlReportWriter base keeps. OpenTemplate must run first; it creates the workbook at
 * TargetUrl. The other writing methods then call into that writer, and Save disposes it and copies
 * the file when the target differs. Headings and paragraphs become rows spanning 1:10, and tables
 * become a header row plus one row per data row. Charts are ignored. After a title is set, each
 * NewSlide adds a sheet named Untitled, which SetTitle then renames from the last block's text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class SpreadsheetReportWriter : XamlReportWriter
    {
        /// <summary>
        /// When true, each table is preceded by a BeginTable row, an info row and a column-type
        /// row, and followed by an EndTable row and a blank row.
        /// </summary>
        public bool WriteRoundtripInfo { get; set; }
        private ExcelWriter _mExcelWriter;

        public SpreadsheetReportWriter()
        {
        }

        /// <summary>
        /// Disposes any open writer before the base clears its own state.
        /// </summary>
        protected override void Clear()
        {
            if (_mExcelWriter != null)
                _mExcelWriter.Dispose();
            base.Clear();
        }

        public void OpenTemplate()
        {
            // Must run before any Add or Set method, because they use _mExcelWriter without a null
            // check.
            _mExcelWriter = new ExcelWriter();
            _mExcelWriter.Create(TargetUrl);
        }

        /// <summary>
        /// Charts add nothing to the spreadsheet.
        /// </summary>
        public override void AddChart(CustomChart chart)
        {
        }

        public override void AddTable(ReportTable datatable, int footerCount)
        {
            HasSlideBody = true;
            // Column widths are set only for the first table since the last NewSlide; later tables
            // on the same sheet keep those widths.
            if (!HasTable) {
                var widths = new List<string>();
                foreach (DataColumn col in datatable.Columns) {
                    string width = null;
                    // A width comes from the table's own map, then from DefaultColumnWidth, then
                    // falls back to "auto". Example: no map entry and no default gives "auto".
                    datatable.ColumnWidths.TryGetValue(col.ColumnName, out width);
                    if (width.IsNull())
                        width = datatable.DefaultColumnWidth;
                    if (width.IsNull())
                        width = "auto";
                    widths.Add(width);
                }
                _mExcelWriter.SetColumns(widths.ToArray());
            }

            HasTable = true;

            if (WriteRoundtripInfo) {
                _mExcelWriter.AddRowWithSpan("1:1", "BeginTable: {0}".Fmt(datatable.LongTableName));
                _mExcelWriter.AddRowWithSpan("1:1", datatable.ToInfo().ToString());
                _mExcelWriter.AddRowWithSpan("1:1", datatable.RawColumns.Select(p => p.DataType).Cast<object>());
            }
            // Widths above come from Columns, while headers and cells come from RawColumns; each
            // data row writes its values in RawColumns order.
            _mExcelWriter.AddRowWithSpan("1:1", datatable.RawColumns.Select(p => p.ColumnName).Cast<object>());
            foreach (DataRow row in datatable.Rows)
                _mExcelWriter.AddRowWithSpan("1:1", datatable.RawColumns.Select((p) => row[p]));

            if (WriteRoundtripInfo) {
                _mExcelWriter.AddRowWithSpan("1:1", "EndTable");
                _mExcelWriter.AddRowWithSpan("1:1", "");
            }
        }

        public override void AddTabularParagraph(string text, string text2)
        {
            // Each text goes through the base and is read back from the last block, so the two
            // cells hold the block text rather than the raw arguments.
            base.AddParagraph(text);
            var tl = CurrentSection.LastBlock.GetText();
            base.AddParagraph(text2);
            var tr = CurrentSection.LastBlock.GetText();
            _mExcelWriter.AddRow(new object[] { tl, tr });
        }

        public override void SetTitle()
        {
            // Takes the last block of the current section as the title. If the section has none,
            // the sheet keeps its name and NewSlide will not add a sheet.
            LastTitle = CurrentSection.LastOrDefault();
            if (LastTitle != null) {
                var text = LastTitle.GetText();
                _mExcelWriter.SetCurrentSheetName(text);
            }
        }

        public override void SelectSectionNamed(string name)
        {
            _mExcelWriter.SelectSheetNamed(name);
        }

        public override void SetSectionName(string name)
        {
            _mExcelWriter.SetCurrentSheetName(name);
        }

        public override void SetSubTitle()
        {
            HasSlideSubtitle = true;
        }

        public override void SetBody()
        {
            HasSlideBody = true;
        }

        public override void ContinueSlide()
        {
            // Two empty rows separate the continued content. The body and subtitle flags reset,
            // but HasTable stays set, so column widths are not set again.
            _mExcelWriter.AddRow(new object[0]);
            _mExcelWriter.AddRow(new object[0]);
            HasSlideBody = false;
            HasSlideSubtitle = false;
        }

        public override void NewSlide()
        {
            // Until a title exists, no new sheet is started and content keeps going to the current
            // one.
            if (LastTitle == null)
                return;
            HasNotes = false;
            HasTable = false;
            HasSlideBody = false;
            HasSlideSubtitle = false;
            _mExcelWriter.AddSheet("Untitled");
        }

        public override void AddHeading(int level, string text)
        {
            base.AddHeading(level, text);
            var title = CurrentSection.LastBlock.GetText();
            // The heading row spans 1:10, and an empty 1:1 row follows it.
            _mExcelWriter.AddRowWithSpan("1:10", title);
            _mExcelWriter.AddRowWithSpan("1:1");
        }

        public override void CloseSection()
        {
            base.CloseSection();
        }

        public override void AddParagraph(string text)
        {
            base.AddParagraph(text);
            _mExcelWriter.AddRowWithSpan("1:10", text);
        }

        public override void SetColumns(params string[] widths)
        {
            _mExcelWriter.SetColumns(widths);
        }

        public override void SetFooter(Section text)
        {
            // The footer is only stored; nothing is written to the sheet.
            LastFooter = text;
        }

        public override void Save(IUrl url)
        {
            // Afterwards the writer is null, so OpenTemplate must run again before any further
            // writing. A url equal to TargetUrl skips the copy.
            _mExcelWriter.Dispose();
            _mExcelWriter = null;
            if (!url.Equals(TargetUrl))
                FileSystem.Default.CopyFile(TargetUrl, url);
        }
    }
}
