using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace BELRIDOR.OpenOfficeLibrary
{
    /// <summary>
    /// Reads values and tables out of an Excel workbook (.xlsx), such as a spreadsheet report
    /// written with its round-trip information (see ExcelWriter and SpreadsheetReportWriter).
    /// </summary>
    public class ExcelReader : DisposableController
    {
        const string BeginTable = "BeginTable: ";
        const string EndTable = "EndTable";

        SpreadsheetDocument _mDocument;
        MemoryStream _mStream;
        string[] _mSharedStrings;

        public ExcelReader()
        {
        }

        /// <summary>
        /// Opens the workbook at url (a file, or any url FileSystem reads, such as embedded:).
        /// </summary>
        public void OpenReadOnly(IUrl url)
        {
            _mStream = FileSystem.Default.MapFile(url);
            _mDocument = SpreadsheetDocument.Open(_mStream, false);
            var sst = _mDocument.WorkbookPart.SharedStringTablePart;
            _mSharedStrings = sst != null ? sst.SharedStringTable.Elements<SharedStringItem>().Select(p => p.InnerText).ToArray() : new string[0];
        }

        /// <summary>
        /// In the sheet of that name, the text of the cell right of the cell whose text is label;
        /// null when the sheet or the label is missing.
        /// </summary>
        public string LookupTabularValue(string sheetname, string label)
        {
            var rows = ReadSheet(sheetname);
            if (rows == null)
                return null;
            foreach (var row in rows.Values)
                for (int i = 0; i < row.Count; i++)
                    if (row[i] != null && row[i].Trim() == label.Trim())
                        return i + 1 < row.Count ? row[i + 1] ?? "" : "";
            return null;
        }

        /// <summary>
        /// The table written under "BeginTable: name" in any sheet; null when there is none.
        /// </summary>
        public DataTable LookupTable(string name, out XDocument doc)
        {
            foreach (var sheet in _mDocument.WorkbookPart.Workbook.Sheets.Elements<Sheet>())
            {
                var table = LookupTable(sheet.Name, name, out doc);
                if (table != null)
                    return table;
            }
            doc = null;
            return null;
        }

        /// <summary>
        /// The table written under "BeginTable: name" in the sheet of that name; null when there is
        /// none. The rows after the marker hold the table's information (doc), the columns' types,
        /// the columns' names, then the data rows up to "EndTable".
        /// </summary>
        public DataTable LookupTable(string sheetname, string name, out XDocument doc)
        {
            doc = null;
            var rows = ReadSheet(sheetname);
            if (rows == null)
                return null;

            var marker = rows.FirstOrDefault(p => First(p.Value) == BeginTable + name);
            if (marker.Value == null)
                return null;

            uint index = marker.Key;
            Func<List<string>> next = () =>
            {
                List<string> row;
                return rows.TryGetValue(++index, out row) ? row : new List<string>();
            };

            doc = XDocument.Parse(First(next()));
            var types = next();
            var names = next();

            var table = new DataTable(name);
            for (int i = 0; i < names.Count; i++)
            {
                var type = i < types.Count && types[i] != null ? Type.GetType(types[i]) : null;
                table.Columns.Add(names[i], type ?? typeof(string));
            }

            uint lastRow = rows.Keys.Max();
            for (var row = next(); First(row) != EndTable && index <= lastRow; row = next())
            {
                var values = new object[table.Columns.Count];
                for (int i = 0; i < values.Length; i++)
                    values[i] = ToValue(i < row.Count ? row[i] : null, table.Columns[i].DataType);
                table.Rows.Add(values);
            }
            return table;
        }

        protected override void Clear()
        {
            if (_mDocument != null)
            {
                _mDocument.Dispose();
                _mDocument = null;
                _mStream.Dispose();
            }
            base.Clear();
        }

        static string First(List<string> row)
        {
            return row.Count > 0 ? row[0] : null;
        }

        static object ToValue(string text, Type type)
        {
            if (string.IsNullOrEmpty(text))
                return type == typeof(string) && text != null ? (object)text : DBNull.Value;
            if (type == typeof(string))
                return text;

            double number;
            bool isNumber = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            if (type == typeof(DateTime) && isNumber)
                return DateTime.FromOADate(number);
            if (type == typeof(bool) && (text == "1" || text == "0"))
                return text == "1";
            if (isNumber && (type.IsPrimitive || type == typeof(decimal)))
                return Convert.ChangeType(type == typeof(decimal) ? (object)decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) : number, type, CultureInfo.InvariantCulture);
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        /// <summary>
        /// The sheet's cells as text, by row number; each row's list indexed by column (A = 0),
        /// null for a cell that is missing. Null when there is no sheet of that name.
        /// </summary>
        SortedDictionary<uint, List<string>> ReadSheet(string sheetname)
        {
            var sheet = _mDocument.WorkbookPart.Workbook.Sheets.Elements<Sheet>()
                .FirstOrDefault(p => string.Equals(p.Name, sheetname, StringComparison.OrdinalIgnoreCase));
            if (sheet == null)
                return null;

            var part = (WorksheetPart)_mDocument.WorkbookPart.GetPartById(sheet.Id);
            var rows = new SortedDictionary<uint, List<string>>();
            uint rowIndex = 0;
            foreach (var row in part.Worksheet.Descendants<Row>())
            {
                rowIndex = row.RowIndex != null ? row.RowIndex.Value : rowIndex + 1;
                var cells = new List<string>();
                foreach (var cell in row.Elements<Cell>())
                {
                    int column = cell.CellReference != null ? ColumnIndex(cell.CellReference.Value) : cells.Count;
                    while (cells.Count < column)
                        cells.Add(null);
                    cells.Add(CellText(cell));
                }
                rows[rowIndex] = cells;
            }
            return rows;
        }

        string CellText(Cell cell)
        {
            if (cell.DataType != null && cell.DataType.Value == CellValues.InlineString)
                return cell.InlineString != null ? cell.InlineString.InnerText : "";
            var value = cell.CellValue != null ? cell.CellValue.Text : null;
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString && value != null)
                return _mSharedStrings[int.Parse(value, CultureInfo.InvariantCulture)];
            return value;
        }

        static int ColumnIndex(string reference)
        {
            int column = 0;
            foreach (var c in reference.TakeWhile(char.IsLetter))
                column = column * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
            return column - 1;
        }
    }
}
