/*
 * Builds an .xlsx workbook in a MemoryStream. Create sets up the workbook, a fixed stylesheet and
 * a first sheet, and AddSheet or SelectSheetNamed choose the current SheetState that AddRow and
 * AddRowWithSpan append to. Column widths and merged ranges are only collected per sheet, and
 * FinishSheet turns them into worksheet XML when Clear runs. Clear then saves the package and
 * copies the stream to the url given to Create, so nothing reaches that url before disposal. Every
 * other call needs Create first, as they use _mDocument and _mCurrent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace BELRIDOR.OpenOfficeLibrary
{
    /// <summary>
    /// Writes an Excel workbook (.xlsx) row by row: sheets, column widths and rows of values.
    /// The file is written when the writer is disposed.
    /// </summary>
    public class ExcelWriter : DisposableController
    {
        // Cell formats of the workbook's stylesheet
        const uint DateStyle = 1;
        /// <summary>
        /// These are indexes into the CellFormats list built in Create: index 1 applies built-in
        /// number format 14 (date) and index 2 format 22 (date and time), so reordering that list
        /// changes how DateTime cells show.
        /// </summary>
        const uint DateTimeStyle = 2;

        /// <summary>
        /// Per-sheet writing state; Widths and Merges are held here until FinishSheet writes them.
        /// </summary>
        class SheetState
        {
            public Sheet Sheet;
            public WorksheetPart Part;
            public SheetData Data;
            /// <summary>
            /// The index of the last row written, which also gives the next row's index: rows are
            /// numbered from 1 with no gaps.
            /// </summary>
            public uint RowCount;
            public string[] Widths = new string[0];
            public readonly List<string> Merges = new List<string>();
        }

        SpreadsheetDocument _mDocument;
        MemoryStream _mStream;
        IUrl _mUrl;
        readonly List<SheetState> _mSheets = new List<SheetState>();
        /// <summary>
        /// The sheet that SetColumns, AddRow and SetCurrentSheetName act on; it is set by the
        /// AddSheet call at the end of Create.
        /// </summary>
        SheetState _mCurrent;

        public ExcelWriter()
        {
        }

        /// <summary>
        /// Starts a workbook, to be written at url, with one empty sheet.
        /// </summary>
        public void Create(IUrl url)
        {
            _mUrl = url;
            _mStream = new MemoryStream();
            // The package is built over a memory stream rather than the url, and Clear hands the
            // finished bytes to FileSystem.
            _mDocument = SpreadsheetDocument.Create(_mStream, SpreadsheetDocumentType.Workbook);
            var workbook = _mDocument.AddWorkbookPart();
            workbook.Workbook = new Workbook(new Sheets());

            var styles = workbook.AddNewPart<WorkbookStylesPart>();
            styles.Stylesheet = new Stylesheet(
                new Fonts(new Font(new FontSize { Val = 11 }, new FontName { Val = "Calibri" })) { Count = 1 },
                new Fills(
                    new Fill(new PatternFill { PatternType = PatternValues.None }),
                    new Fill(new PatternFill { PatternType = PatternValues.Gray125 })) { Count = 2 },
                new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder())) { Count = 1 },
                new CellStyleFormats(new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 }) { Count = 1 },
                new CellFormats(
                    new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0 },
                    new CellFormat { NumberFormatId = 14, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, ApplyNumberFormat = true },
                    new CellFormat { NumberFormatId = 22, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, ApplyNumberFormat = true }) { Count = 3 });

            // Ending with a sheet means _mCurrent is set, so rows can be added right after Create.
            AddSheet("Sheet1");
        }

        /// <summary>
        /// Adds a sheet after the others and makes it the current one.
        /// </summary>
        public void AddSheet(string name)
        {
            var part = _mDocument.WorkbookPart.AddNewPart<WorksheetPart>();
            var data = new SheetData();
            part.Worksheet = new Worksheet(data);

            var sheets = _mDocument.WorkbookPart.Workbook.Sheets;
            // One more than the highest id in use keeps SheetIds unique; the first sheet gets 1.
            uint id = _mSheets.Count == 0 ? 1 : _mSheets.Max(p => p.Sheet.SheetId.Value) + 1;
            var sheet = new Sheet { Id = _mDocument.WorkbookPart.GetIdOfPart(part), SheetId = id, Name = "" };
            sheets.Append(sheet);

            _mCurrent = new SheetState { Sheet = sheet, Part = part, Data = data };
            _mSheets.Add(_mCurrent);
            // The new sheet is already current and listed, so the uniqueness check skips it and
            // compares only with the others.
            SetCurrentSheetName(name);
        }

        /// <summary>
        /// Names the current sheet. The name is made one Excel takes: at most 31 characters,
        /// none of : \ / ? * [ ], and unlike the other sheets' names.
        /// </summary>
        public void SetCurrentSheetName(string name)
        {
            var clean = ToSheetName(name);
            var unique = clean;
            // Tries " (2)", " (3)" and so on until no other sheet has the name, ignoring case: a
            // second "Data" becomes "Data (2)". The base is cut so that name plus suffix stays
            // within 31 characters; a 31-character name keeps 27 before " (2)".
            for (int i = 2; _mSheets.Any(p => p != _mCurrent && string.Equals(p.Sheet.Name.Value, unique, StringComparison.OrdinalIgnoreCase)); i++)
            {
                var suffix = " (" + i + ")";
                unique = clean.Substring(0, Math.Min(clean.Length, 31 - suffix.Length)) + suffix;
            }
            _mCurrent.Sheet.Name = unique;
        }

        /// <summary>
        /// Makes the sheet of that name the current one; adds it when there is none.
        /// </summary>
        public void SelectSheetNamed(string name)
        {
            var clean = ToSheetName(name);
            // The stored names were cleaned the same way, so the comparison matches a name asked
            // for with characters that Excel refuses. AddSheet gets the raw name and cleans it
            // itself.
            var sheet = _mSheets.FirstOrDefault(p => string.Equals(p.Sheet.Name.Value, clean, StringComparison.OrdinalIgnoreCase));
            if (sheet == null)
                AddSheet(name);
            else
                _mCurrent = sheet;
        }

        /// <summary>
        /// Sets the widths of the current sheet's first columns: lengths such as "200px", or
        /// "auto" for a width that fits the column's longest text.
        /// </summary>
        public void SetColumns(params string[] widths)
        {
            // A null list clears the widths, and FinishSheet then writes no Columns element.
            _mCurrent.Widths = widths ?? new string[0];
        }

        /// <summary>
        /// Adds a row with the values from the first column on.
        /// </summary>
        public void AddRow(params object[] values)
        {
            // "1:1" puts the first value in column A with no merge.
            AddRowWithSpan("1:1", (IEnumerable<object>)values);
        }

        /// <summary>
        /// Adds a row. span is "first:last" (columns counted from 1): the first value is put in
        /// column first and spans the columns up to last; the next values follow it.
        /// </summary>
        public void AddRowWithSpan(string span, params object[] values)
        {
            AddRowWithSpan(span, (IEnumerable<object>)values);
        }

        public void AddRowWithSpan(string span, IEnumerable<object> values)
        {
            // "2:4" gives first 2 and last 4; "3" alone gives first = last = 3 and no merge. A
            // non-numeric part makes int.Parse throw.
            var parts = span.Split(':');
            int first = int.Parse(parts[0], CultureInfo.InvariantCulture);
            int last = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : first;

            // Incremented before use, so the first row is row 1.
            uint rowIndex = ++_mCurrent.RowCount;
            var row = new Row { RowIndex = rowIndex };
            _mCurrent.Data.Append(row);

            int column = first;
            bool isFirst = true;
            // A null or DBNull value gets no cell but still uses up a column, leaving a gap.
            foreach (var value in values ?? new object[0])
            {
                var cell = ToCell(value);
                if (cell != null)
                {
                    cell.CellReference = ColumnName(column) + rowIndex;
                    row.Append(cell);
                }
                // With span "2:4" and values a, b: a goes to B1, B1:D1 is merged, column becomes 4
                // and then 5, so b lands in E1. The merge is recorded even when the first value is
                // null.
                if (isFirst && last > first)
                {
                    _mCurrent.Merges.Add(ColumnName(first) + rowIndex + ":" + ColumnName(last) + rowIndex);
                    column = last;
                }
                isFirst = false;
                column++;
            }
        }

        protected override void Clear()
        {
            if (_mDocument != null)
            {
                // Sheets are finished before the workbook is saved. The package must be disposed
                // before the stream holds the whole file, which is why the stream is rewound and
                // written only after Dispose.
                foreach (var sheet in _mSheets)
                    FinishSheet(sheet);
                _mDocument.WorkbookPart.Workbook.Save();
                _mDocument.Dispose();
                _mDocument = null;

                _mStream.Position = 0;
                FileSystem.Default.WriteUrl(_mStream, _mUrl);
                _mStream.Dispose();
            }
            base.Clear();
        }

        void FinishSheet(SheetState sheet)
        {
            var worksheet = sheet.Part.Worksheet;
            if (sheet.Widths.Length > 0)
            {
                var columns = new Columns();
                for (int i = 0; i < sheet.Widths.Length; i++)
                {
                    var width = new FoundationLibrary.Value(sheet.Widths[i]);
                    double chars;
                    // "auto", or a value with no unit, fits the column: the longest text plus 2
                    // characters, but at least 8.43.
                    bool fit = width.Unit == Unit.Auto || width.Unit == Unit.Null;
                    if (fit)
                        chars = Math.Max(8.43, LongestText(sheet, i + 1) + 2);
                    else
                        chars = Math.Max(0, Math.Truncate((width.GetPixelValue() - 5) / 7 * 100 + 0.5) / 100);
                    uint n = (uint)(i + 1);
                    var col = new Column { Min = n, Max = n, Width = chars, CustomWidth = true };
                    if (fit)
                        col.BestFit = true;
                    columns.Append(col);
                }
                // Columns goes before SheetData and MergeCells after it, as the worksheet schema
                // orders its elements.
                worksheet.InsertBefore(columns, sheet.Data);
            }
            if (sheet.Merges.Count > 0)
            {
                var merges = new MergeCells { Count = (uint)sheet.Merges.Count };
                foreach (var range in sheet.Merges)
                    merges.Append(new MergeCell { Reference = range });
                worksheet.InsertAfter(merges, sheet.Data);
            }
            worksheet.Save();
        }

        /// <summary>
        /// Finds a column's cells by stripping the digits from each reference, and measures the
        /// stored text, so a date counts the digits of its serial number and a boolean counts 1. It
        /// scans every cell of the sheet once for each column.
        /// </summary>
        static int LongestText(SheetState sheet, int column)
        {
            var name = ColumnName(column);
            int longest = 0;
            foreach (var cell in sheet.Data.Descendants<Cell>())
                if (cell.CellReference.Value.TrimEnd("0123456789".ToCharArray()) == name)
                    longest = Math.Max(longest, cell.InnerText.Length);
            return longest;
        }

        static Cell ToCell(object value)
        {
            if (value == null || value is DBNull)
                return null;

            // Booleans are stored as 1 or 0, the text that ExcelReader.ToValue turns back into a
            // bool.
            if (value is bool)
                return new Cell { DataType = CellValues.Boolean, CellValue = new CellValue((bool)value ? "1" : "0") };

            if (value is DateTime)
            {
                // A date is stored as its OLE Automation number; a time of exactly midnight picks
                // the date-only style.
                var date = (DateTime)value;
                return new Cell
                {
                    CellValue = new CellValue(date.ToOADate().ToString("R", CultureInfo.InvariantCulture)),
                    StyleIndex = date.TimeOfDay == TimeSpan.Zero ? DateStyle : DateTimeStyle,
                };
            }

            if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal)
            {
                var number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // Excel has no NaN or infinity: those stay text
                if (!double.IsNaN(number) && !double.IsInfinity(number))
                {
                    // A decimal keeps its own invariant text, which skips the round trip through
                    // double; the other types are written with "R", which round-trips.
                    var text = value is decimal ? ((decimal)value).ToString(CultureInfo.InvariantCulture) : number.ToString("R", CultureInfo.InvariantCulture);
                    return new Cell { DataType = CellValues.Number, CellValue = new CellValue(text) };
                }
            }

            // Anything else, including NaN and infinity, becomes an inline string. Preserve keeps
            // its leading and trailing spaces.
            var s = Convert.ToString(value, CultureInfo.InvariantCulture);
            return new Cell
            {
                DataType = CellValues.InlineString,
                InlineString = new InlineString(new Text(s) { Space = SpaceProcessingModeValues.Preserve }),
            };
        }

        internal static string ColumnName(int column)
        {
            var name = "";
            // Column numbers from 1 in base 26 with no zero digit: 1 gives A, 26 gives Z, and 27
            // gives AA. For 28, (27 % 26) = 1 gives B, then column = 27 / 26 = 1 gives A, so the
            // result is "AB". Zero or a negative number gives "".
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        static string ToSheetName(string name)
        {
            // Drops control characters and : \ / ? * [ ], trims spaces and apostrophes at the
            // ends, and cuts to 31 characters. "Q1/Q2 [draft]" becomes "Q1Q2 draft"; a null or
            // emptied name becomes "Sheet".
            var chars = (name ?? "").Where(c => !char.IsControl(c) && ":\\/?*[]".IndexOf(c) < 0).ToArray();
            var clean = new string(chars).Trim().Trim('\'');
            if (clean.Length > 31)
                clean = clean.Substring(0, 31).TrimEnd();
            return clean.Length == 0 ? "Sheet" : clean;
        }
    }
}
