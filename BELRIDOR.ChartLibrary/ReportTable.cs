/*
 * Wraps a System.Data DataTable with report layout metadata: per-column headers, widths,
 * alignments, decimal counts, number formats, spans and total functions, plus name lists that give
 * columns the roles of labels, totals, grand total, data series or difference columns. Rows split
 * into proper data rows followed by a trailing block of FooterCount footer rows, and the footer
 * builders write aggregates of the proper rows into the last row. Cell styles live in a dictionary
 * keyed by column name and row position. Layout metadata round-trips through ToInfo and LoadInfo,
 * which ends with PatchRenamedColumns; row data is saved and loaded separately as XML or binary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.ChartLibrary
{
  /// <summary>
  /// Several methods (Sort, the load methods, the DataTable setter) replace the private DataTable
  /// outright, and Rows and Columns read it on every access, so DataRow or DataColumn references
  /// held across those calls point at the old table.
  /// </summary>
  public class ReportTable
  {

    /// <summary>
    /// Only the name is set; the role lists and dictionaries start empty, and DefaultNumberFormat
    /// starts as "N".
    /// </summary>
    public ReportTable(string name)
    {
      TableName = name;
    }

    /// <summary>
    /// Only columns and rows are read from the document here; layout metadata such as labels,
    /// totals and headers keeps its defaults until LoadInfo is given the matching info document.
    /// </summary>
    public ReportTable(XDocument doc)
    {
      _mDataTable.FromDocument(doc);
    }

    /// <summary>
    /// AddColumns copies a's metadata and column schema first, so the rows of a and then of b are
    /// imported into a's columns; b may be null. FooterCount is not copied, so footer rows of a or
    /// b count as proper data rows of the new table.
    /// </summary>
    public ReportTable(ReportTable a, ReportTable b)
    {
      AddColumns(a);
      a.Rows.Cast<DataRow>().ToList().ForEach(p => ImportRow(p));
      if (b != null)
        b.Rows.Cast<DataRow>().ToList().ForEach(p => ImportRow(p));
    }

    /// <summary>
    /// Copies rows and the metadata AddColumns handles; FooterCount, CellStyles, DifferenceColumns,
    /// RowSectionHeaders, MinValue and MaxValue are left at defaults, and DataSerieTitles is the
    /// same dictionary object as the source's.
    /// </summary>
    public ReportTable SomewhatClone()
    {
      return new ReportTable(this, null);
    }

    /// <summary>
    /// DataTable.ImportRow copies the row's values into this table's columns of the same name;
    /// columns the source row lacks are left empty.
    /// </summary>
    public void ImportRow(DataRow row)
    {
      _mDataTable.ImportRow(row);
    }

    /// <summary>
    /// Imports every row of b, footers included, after this table's existing rows while FooterCount
    /// stays the same. With one footer here and three rows in b, the old footer moves into the
    /// proper range and b's last row becomes FooterRow.
    /// </summary>
    public void Append(ReportTable b)
    {
      foreach (var row in b.DataRows)
        ImportRow(row);
    }

    /// <summary>
    /// Like Append but skips b's footer rows, since ProperDataRows stops before them.
    /// </summary>
    public void AppendProperDataRows(ReportTable b)
    {
      foreach (var row in b.ProperDataRows)
        ImportRow(row);
    }

    /// <summary>
    /// Adds copies of the proper data rows of the tables (a table without columns takes those of the rows).
    /// </summary>
    public void AddRows(params ReportTable[] tables)
    {
      // Null entries are skipped; only each table's proper rows are added.
      foreach (var t in tables)
        if (t != null)
          AddRows(t.ProperDataRows);
    }

    public void AddRows(IEnumerable<DataRow> rows)
    {
      foreach (var row in rows)
      {
        // Checked per row but only acts while the table has no columns: the first row's source
        // schema (names and types) is copied, and later rows import into that schema by name.
        if (Columns.Count == 0)
          foreach (DataColumn c in row.Table.Columns)
            Columns.Add(c.ColumnName, c.DataType);
        ImportRow(row);
      }
    }

    public T GetBottomRightTotal<T>()
    {
      // Needs a footer row and at least one totals column: it reads the footer cell under the last
      // name in TotalsColumns.
      return FooterRow.Field<T>(TotalsColumn);
    }

    /// <summary>
    /// Lazy: styles are fetched as the sequence is enumerated, and AcquireCellStyle stores a new
    /// empty style in CellStyles for any cell that had none.
    /// </summary>
    public IEnumerable<CellStyle> EnumerateDataColumnCellStyles(DataRow row)
    {
      foreach (DataColumn col in DataColumns)
        yield return AcquireCellStyle(col, row);
    }

    public IEnumerable<CellStyle> EnumerateDataColumnCellStyles(DataColumn col)
    {
      // Covers every row, footer rows included, in row order.
      foreach (DataRow row in DataRows)
        yield return AcquireCellStyle(col, row);
    }

    public IEnumerable<CellStyle> EnumerateProperDataCellStyles()
    {
      // Column-major order: all proper rows of the first data column, then all of the next,
      // creating missing styles as it goes.
      foreach (DataColumn col in DataColumns)
      {
        foreach (DataRow row in ProperDataRows)
          yield return AcquireCellStyle(col, row);
      }
    }

    /// <summary>
    /// Values come in the same column-major order as EnumerateProperDataCellStyles, which creates
    /// any missing styles while enumerating.
    /// </summary>
    public IEnumerable<T> EnumerateProperDataCellProperties<T>(string name)
    {
      foreach (var c in EnumerateProperDataCellStyles())
        yield return c.Property<T>(name);
    }

    public IEnumerable<T> EnumerateDataColumnCellProperties<T>(DataRow row, string name)
    {
      foreach (var p in EnumerateDataColumnCellStyles(row))
        yield return p.Property<T>(name);
    }

    public IEnumerable<T> EnumerateDataColumnCellProperties<T>(DataColumn col, string name)
    {
      foreach (var p in EnumerateDataColumnCellStyles(col))
        yield return p.Property<T>(name);
    }

    public DataColumn AcquireDataColumn<T>(string name, string header)
    {
      // An existing column is returned as is, even if its type differs from T, and header is then
      // ignored; a new one goes through AddDataColumn and so joins DataSeries unless
      // FreezeDataSeries is set.
      return Columns.Contains(name) ? Columns[name] : AddDataColumn(typeof(T), name, header, null);
    }

    public DataColumn AcquireDataColumn<T>(string name)
    {
      return Columns.Contains(name) ? Columns[name] : AddDataColumn(typeof(T), name, null, null);
    }

    public DataColumn AcquireColumn<T>(string name)
    {
      // Adds a bare column with no role or metadata, unlike the AcquireDataColumn overloads.
      return Columns.Contains(name) ? Columns[name] : Columns.Add(name, typeof(T));
    }

    public DataColumn AcquireTotalsColumn<T>(string name)
    {
      // A new column goes through AddTotalsColumn, so it joins TotalsColumns and becomes
      // GrandTotalColumn when none is set.
      return Columns.Contains(name) ? Columns[name] : this.AddTotalsColumn<T>(name);
    }

    public DataRow GetLabelRow(string name)
    {
      // Returns the first row, footers included, whose LabelsColumn cell matches name under
      // Value.EqualStringValue; null when none matches.
      return DataRows.FirstOrDefault(p => Value.EqualStringValue(p[LabelsColumn], name));
    }

    public DataRow AcquireLabelRow(string name)
    {
      var row = GetLabelRow(name);
      // Rows.Add(name) writes name into the first column, which need not be LabelsColumn, and
      // appends the row after any footer rows.
      if (row == null)
        row = Rows.Add(name);
      return row;
    }

    public double AverageProper(string colname)
    {
      // Enumerable.Average throws InvalidOperationException when there are no proper rows.
      return ProperDataRows.Average(p => p.Get<double>(colname));
    }

    public int SumInt(string colname)
    {
      // Sums over DataRows, so any footer rows are included.
      return DataRows.Sum(p => p.Get<int>(colname));
    }

    public double SumDouble(string colname)
    {
      return DataRows.Sum(p => p.Get<double>(colname));
    }

    public int SumProperInt()
    {
      // Adds up the proper-row sum of every data column; labels, totals, the grand total and
      // string-typed columns are left out by DataColumns.
      return DataColumns.Sum(p => SumProperInt(p.ColumnName));
    }

    public double SumProperDouble()
    {
      return DataColumns.Sum(p => SumProperDouble(p.ColumnName));
    }

    public int SumProperInt(string colname)
    {
      return ProperDataRows.Sum(p => p.Get<int>(colname));
    }

    public double SumProperDouble(string colname)
    {
      return ProperDataRows.Sum(p => p.Get<double>(colname));
    }

    public double MaxProperDouble(string colname)
    {
      // Enumerable.Max throws on an empty sequence, so the table needs at least one proper row.
      return ProperDataRows.Max(p => p.Get<double>(colname));
    }

    public double MaxProperDouble(IEnumerable<string> colnames)
    {
      // Takes each column's maximum over the proper rows, then the largest of those; throws when
      // colnames is empty or there are no proper rows.
      return colnames.Select(c => ProperDataRows.Max(p => p.Get<double>(c))).Max();
    }

    public double MinProperDouble(IEnumerable<string> colnames)
    {
      return colnames.Select(c => ProperDataRows.Min(p => p.Get<double>(c))).Min();
    }

    public double MaxProperDouble()
    {
      return MaxProperDouble(DataColumns.Select(p => p.ColumnName));
    }

    public double MinProperDouble()
    {
      return MinProperDouble(DataColumns.Select(p => p.ColumnName));
    }

    public int GetMaxDataColumnWidth()
    {
      // Each data column's width falls back to DefaultColumnWidth; the largest pixel value is
      // truncated to int. Max throws when there are no data columns.
      return (int)DataColumns.Select(p => GetColumnWidth(p.ColumnName, DefaultColumnWidth).GetPixelValue()).Max();
    }

    public string GetColumnWidthSource(string col)
    {
      // Lookup order: the column's own entry, then DefaultColumnWidth, else null.
      string width = null;
      if (ColumnWidths.TryGetValue(col, out width))
        return width;
      if (DefaultColumnWidth != null)
        return DefaultColumnWidth;
      return null;
    }

    public Value GetColumnWidth(string col, string def)
    {
      // Same order as GetColumnWidthSource, then def, then "0", so a Value is always returned.
      string width = null;
      if (ColumnWidths.TryGetValue(col, out width))
        return new Value(width);
      if (DefaultColumnWidth != null)
        return new Value(DefaultColumnWidth);
      if (def == null)
        return new Value("0");
      return new Value(def);
    }

    public TotalFunction GetColumnTotalRowFunction(string col)
    {
      // Row-wise function, used by SetGrandTotalColumn to combine the data cells across a row; Sum
      // when the column has no entry.
      TotalFunction totalFun = TotalFunction.Sum;
      if (ColumnTotalRowFunctions.TryGetValue(col, out totalFun))
        return totalFun;
      return TotalFunction.Sum;
    }

    public TotalFunction GetColumnTotalFunction(string col)
    {
      // Column-wise function, used by SetGrandTotalRow to combine a column down the proper rows
      // into the footer; Sum when unset.
      TotalFunction totalFun = TotalFunction.Sum;
      if (ColumnTotalFunctions.TryGetValue(col, out totalFun))
        return totalFun;
      return TotalFunction.Sum;
    }

    public TextAlignment GetColumnHeaderAlignment(string col)
    {
      // Left is only the out placeholder. Fallback order: explicit entry,
      // DefaultColumnHeaderAlignment, then type: non-string columns Right, string columns Center.
      // col must name an existing column once both lookups miss.
      TextAlignment alignment = TextAlignment.Left;
      if (ColumnHeaderAlignments.TryGetValue(col, out alignment))
        return alignment;
      if (DefaultColumnHeaderAlignment != null)
        return DefaultColumnHeaderAlignment.Value;
      if (Columns[col].DataType != typeof(string))
        return TextAlignment.Right;
      return TextAlignment.Center;

    }

    public TextAlignment GetColumnAlignment(string col)
    {
      // Fallback order: explicit entry, DefaultColumnAlignment, then type. Unlike headers, string
      // and other non-numeric columns fall back to Left here. DefaultColumnAlignment is neither
      // written by ToInfo nor read by LoadInfo.
      TextAlignment alignment = TextAlignment.Left;
      if (ColumnAlignments.TryGetValue(col, out alignment))
        return alignment;
      if (DefaultColumnAlignment != null)
        return DefaultColumnAlignment.Value;

      var dataCol = Columns[col];
      // Only int, float, double and decimal types (as matched by the Is extension) align right.
      if (dataCol.DataType.Is(typeof(int)) || dataCol.DataType.Is(typeof(float)) || dataCol.DataType.Is(typeof(double)) || dataCol.DataType.Is(typeof(decimal)))
        return TextAlignment.Right;
      return TextAlignment.Left;
    }

    public int GetColumnSpan(string col)
    {
      // Defaults to 1; ComputeDifferenceTable stores 2 for each value column and 0 for the Diff
      // column after it.
      int spanCount = 0;
      if (ColumnSpans.TryGetValue(col, out spanCount))
        return spanCount;
      return 1;
    }

    public int? GetColumnDecimalCount(string col, int? def)
    {
      int decCnt = 0;
      // Order: the column's own count, then DefaultDecimalCount, then def.
      if (ColumnDecimalCounts.TryGetValue(col, out decCnt))
        return decCnt;
      var hmm = DefaultDecimalCount;
      if (hmm != null)
        return DefaultDecimalCount.Value;
      return def;
    }

    public string GetColumnHeader(DataColumn col)
    {
      string header = null;
      // A stored empty header, as ComputeDifferenceTable sets for Diff columns, is returned as
      // empty rather than falling back to the column name.
      if (ColumnHeaders.TryGetValue(col.ColumnName, out header))
        return header;
      return col.ColumnName;
    }

    public string GetColumnNumberFormat(string col, string def)
    {
      // Order: the column's own format, then DefaultNumberFormat. Since that default starts as
      // "N", this returns "N" unless the default was set to null.
      string name = null;
      if (ColumnNumberFormats.TryGetValue(col, out name))
        return name;
      if (DefaultNumberFormat != null)
        return DefaultNumberFormat;
      return name;
    }

    public ValueFormat? GetValueFormat(DataColumn col, DataRow row)
    {
      // A ValueFormat set on the cell's style takes precedence over the column's entry;
      // GetCellStyle only looks up and never creates a style.
      var cell = GetCellStyle(col, row);
      if (cell != null && cell.ValueFormat != null)
        return cell.ValueFormat;
      ValueFormat vf;
      if (ColumnFormats.TryGetValue(col.ColumnName, out vf))
        return vf;
      return null;
    }

    public void Sort(string sort)
    {
      // A table with no columns is left untouched.
      if (Columns.Count == 0)
        return;

      // sort uses DataView.Sort syntax, such as "Sales DESC, Name ASC".
      var view = new DataView(_mDataTable);
      view.Sort = sort;

      // ToTable builds a new DataTable, so footer rows are sorted along with data rows while
      // FooterCount stays the same, and CellStyles, keyed by row position, stay with the old
      // positions rather than following their rows.
      _mDataTable = view.ToTable();
    }

    public string ToCSV()
    {
      return _mDataTable.ToCSV();
    }

    public IUrl Dump()
    {
      // The file is named after TableName, or "Table" when TableName.IsNull() holds; the url of
      // the written CSV file is returned.
      var file = FileSystem.Default.GenerateTemporary(TableName.IsNull() ? "Table" : TableName.ToFileName(), "csv");
      FileSystem.Default.WriteUrl(ToCSV(), file);
      return file;
    }

    public void DumpXml()
    {
    }

    public void AddDataColumns(ReportTable table)
    {
      // Each data column of table is added with its definition and metadata;
      // DataColumnCollection.Add throws DuplicateNameException if this table already has one of
      // those names.
      foreach (var col in table.DataColumns)
        AddColumnDefinitionFrom(table, col.ColumnName);
    }

    public void LoadInfo(XDocument doc)
    {
      var e = doc.Root;
      // A missing InfoVersion reads as 0; any higher value is rejected.
      int version = e.GetInt("InfoVersion", 0);
      if (version > 0)
        throw new Exception("ReportTable XML version created with newer version of product, can't load it!");

      // The column names as they stood when ToInfo ran; PatchRenamedColumns at the end compares
      // them to the current columns, so row data must be loaded before this call.
      OriginalColumns = e.GetElementStringList("OriginalColumns", StringParseMethod.Column);

      // Calls that pass the current value keep it when the element is absent; the dictionary and
      // nullable reads replace the current value outright.
      FooterCount = e.GetElementInt("FooterCount", FooterCount);
      TotalRowLabelColumn = e.GetElementString("TotalRowLabelColumn", TotalRowLabelColumn);
      LabelsColumn = e.GetElementString("LabelsColumn", LabelsColumn);
      LabelsColumns = e.GetElementStringList("LabelsColumns", LabelsColumns.ParseMethod);
      // Info that has only LabelsColumn still gets that name into LabelsColumns.
      if (LabelsColumns.Count == 0 && !LabelsColumn.IsNull())
        LabelsColumns.Add(LabelsColumn);

      TotalsColumns = e.GetElementStringList("TotalsColumns", TotalsColumns.ParseMethod);
      GrandTotalColumn = e.GetElementString("GrandTotalColumn", GrandTotalColumn);

      DataSeries = e.GetElementStringList("DataSeries", DataSeries.ParseMethod);
      _mAlternateDataSeries = e.GetElementNullableStringList("AlternateDataSeries", AlternateDataSeries.ParseMethod);
      // Discarded when every DataSeries name also appears in it, so AlternateDataSeries then falls
      // back to DataSeries. DataSeries [A, B] with alternates [B, A, C]: the intersection {A, B}
      // has 2 names, equal to the count, so the alternate list becomes null.
      if (_mAlternateDataSeries != null
          && _mAlternateDataSeries.Intersect(DataSeries).Count() == DataSeries.Count)
        _mAlternateDataSeries = null;

      DataSerieTitles = e.GetElementDictionary<string>("DataSerieTitles");
      RowSectionHeaders = e.GetElementDictionary<int, string>("RowSectionHeaders");

      DifferenceColumns = e.GetElementStringList("DifferenceColumns", DifferenceColumns.ParseMethod);

      UseNonbreakingOutputColumnTitles = e.GetElementBool("UseNonbreakingOutputColumnTitles", UseNonbreakingOutputColumnTitles);
      MaxOutputCount = e.GetElementNullableInt("MaxOutputCount");

      DefaultColumnWidth = e.GetElementString("DefaultColumnWidth", DefaultColumnWidth);
      DefaultDecimalCount = e.GetElementNullableInt("DefaultDecimalCount");
      DefaultNumberFormat = e.GetElementString("DefaultNumberFormat", DefaultNumberFormat);
      DefaultColumnHeaderAlignment = e.GetElementNullableEnum<TextAlignment>("DefaultColumnHeaderAlignment");

      ColumnDecimalCounts = e.GetElementDictionary<int>("ColumnDecimalCounts");
      ColumnHeaderAlignments = e.GetElementDictionary<TextAlignment>("ColumnHeaderAlignments");
      ColumnAlignments = e.GetElementDictionary<TextAlignment>("ColumnAlignments");
      ColumnHeaders = e.GetElementDictionary<string>("ColumnHeaders");
      ColumnNumberFormats = e.GetElementDictionary<string>("ColumnNumberFormats");
      ColumnFormats = e.GetElementDictionary<ValueFormat>("ColumnFormats");
      ColumnSpans = e.GetElementDictionary<int>("ColumnSpans");
      ColumnWidths = e.GetElementDictionary<string>("ColumnWidths");
      ColumnTotalFunctions = e.GetElementDictionary<TotalFunction>("ColumnTotalFunctions");
      ColumnTotalRowFunctions = e.GetElementDictionary<TotalFunction>("ColumnTotalRowFunctions");
      MaxOutColumnCharCount = e.GetElementNullableInt("MaxOutColumnCharCount");
      HeadingLevel = e.GetElementNullableInt("HeadingLevel");
      OutputHeading = e.GetElementString("OutputHeading");
      OutDataColumns1 = e.GetElementStringList("OutDataColumns1", OutDataColumns1.ParseMethod);
      OutDataColumns2 = e.GetElementStringList("OutDataColumns2", OutDataColumns2.ParseMethod);
      OutDataColumns3 = e.GetElementStringList("OutDataColumns3", OutDataColumns3.ParseMethod);
      OutDataColumns4 = e.GetElementStringList("OutDataColumns4", OutDataColumns4.ParseMethod);

      Properties = new CustomStringDictionary(e.GetElementDictionary<string>("Properties"));
      MinValue = e.GetElementNullableDouble("MinValue");
      MaxValue = e.GetElementNullableDouble("MaxValue");
      Section = e.GetElementString("Section");

      // Runs last so every list and dictionary holding column names is loaded before old names are
      // remapped.
      PatchRenamedColumns();
    }

    public XDocument ToInfo()
    {
      // Writes the elements LoadInfo reads, except InfoVersion, which LoadInfo then reads as 0.
      var doc = new XDocument(new XElement("ReportTable"));
      var e = doc.Root;

      // Every current column in order, so a later LoadInfo can match names by position.
      var cols = new StringList(StringParseMethod.Column);
      foreach (var c in RawColumns)
        cols.Add(c.ColumnName);

      e.SetElement("OriginalColumns", cols);

      e.SetElement("FooterCount", FooterCount);
      e.SetElement("TotalRowLabelColumn", TotalRowLabelColumn);
      e.SetElement("LabelsColumn", LabelsColumn);
      e.SetElement("LabelsColumns", LabelsColumns);

      e.SetElement("TotalsColumns", TotalsColumns);
      e.SetElement("GrandTotalColumn", GrandTotalColumn);

      e.SetElement("DataSeries", DataSeries);
      // The private field is written, so a null alternate list stays null instead of being saved
      // as a copy of DataSeries.
      e.SetElement("AlternateDataSeries", _mAlternateDataSeries);
      e.SetElement("DataSerieTitles", DataSerieTitles);
      e.SetElement("RowSectionHeaders", RowSectionHeaders);

      e.SetElement("DifferenceColumns", DifferenceColumns);

      e.SetElement("UseNonbreakingOutputColumnTitles", UseNonbreakingOutputColumnTitles);
      e.SetElement("MaxOutputCount", MaxOutputCount);

      e.SetElement("DefaultColumnWidth", DefaultColumnWidth);
      e.SetElement("DefaultDecimalCount", DefaultDecimalCount);
      e.SetElement("DefaultNumberFormat", DefaultNumberFormat);
      e.SetElement("DefaultColumnHeaderAlignment", DefaultColumnHeaderAlignment);

      e.SetElement("ColumnDecimalCounts", ColumnDecimalCounts);
      e.SetElement("ColumnHeaderAlignments", ColumnHeaderAlignments);
      e.SetElement("ColumnAlignments", ColumnAlignments);
      e.SetElement("ColumnHeaders", ColumnHeaders);
      e.SetElement("ColumnNumberFormats", ColumnNumberFormats);
      e.SetElement("ColumnFormats", ColumnFormats);
      e.SetElement("ColumnSpans", ColumnSpans);
      e.SetElement("ColumnWidths", ColumnWidths);
      e.SetElement("ColumnTotalFunctions", ColumnTotalFunctions);
      e.SetElement("ColumnTotalRowFunctions", ColumnTotalRowFunctions);
      e.SetElement("MaxOutColumnCharCount", MaxOutColumnCharCount);
      e.SetElement("HeadingLevel", HeadingLevel);
      e.SetElement("OutputHeading", OutputHeading);
      e.SetElement("OutDataColumns1", OutDataColumns1);
      e.SetElement("OutDataColumns2", OutDataColumns2);
      e.SetElement("OutDataColumns3", OutDataColumns3);
      e.SetElement("OutDataColumns4", OutDataColumns4);

      e.SetElement("Properties", Properties);
      e.SetElement("MinValue", MinValue);
      e.SetElement("MaxValue", MaxValue);
      e.SetElement("Section", Section);
      return doc;
    }

    public void AddColumns(ReportTable table)
    {
      // Copies roles and formatting, then the column schema, but no rows. Name lists and
      // per-column dictionaries are copied, while DataSerieTitles is the source's own dictionary
      // object.
      TotalRowLabelColumn = table.TotalRowLabelColumn;
      LabelsColumn = table.LabelsColumn;
      LabelsColumns = table.LabelsColumns.Clone();
      TotalsColumns = table.TotalsColumns.Clone();
      GrandTotalColumn = table.GrandTotalColumn;

      DataSeries = table.DataSeries.Clone();
      // When the source has no alternate list, whatever this table already holds is kept.
      if (table._mAlternateDataSeries != null)
        _mAlternateDataSeries = table._mAlternateDataSeries.Clone();

      DataSerieTitles = table.DataSerieTitles;
      UseNonbreakingOutputColumnTitles = table.UseNonbreakingOutputColumnTitles;
      MaxOutputCount = table.MaxOutputCount;

      DefaultColumnWidth = table.DefaultColumnWidth;
      DefaultDecimalCount = table.DefaultDecimalCount;
      DefaultNumberFormat = table.DefaultNumberFormat;
      DefaultColumnHeaderAlignment = table.DefaultColumnHeaderAlignment;

      ColumnDecimalCounts = new Dictionary<string, int>(table.ColumnDecimalCounts);
      ColumnHeaderAlignments = new Dictionary<string, TextAlignment>(table.ColumnHeaderAlignments);
      ColumnAlignments = new Dictionary<string, TextAlignment>(table.ColumnAlignments);
      ColumnHeaders = new Dictionary<string, string>(table.ColumnHeaders);
      ColumnNumberFormats = new Dictionary<string, string>(table.ColumnNumberFormats);
      ColumnFormats = new Dictionary<string, ValueFormat>(table.ColumnFormats);
      ColumnSpans = new Dictionary<string, int>(table.ColumnSpans);
      ColumnWidths = new Dictionary<string, string>(table.ColumnWidths);
      ColumnTotalFunctions = new Dictionary<string, TotalFunction>(table.ColumnTotalFunctions);
      ColumnTotalRowFunctions = new Dictionary<string, TotalFunction>(table.ColumnTotalRowFunctions);

      OutDataColumns1 = new StringList(table.OutDataColumns1);
      OutDataColumns2 = new StringList(table.OutDataColumns2);
      OutDataColumns3 = new StringList(table.OutDataColumns3);
      OutDataColumns4 = new StringList(table.OutDataColumns4);

      // DataColumnCollection.Add throws on a duplicate name, so this table must not already
      // contain any of the source's columns.
      foreach (var c in table.RawColumns)
        Columns.Add(c.ColumnName, c.DataType);
    }

    public void PatchRenamedColumns()
    {
      // Matches saved names to current columns by position and, where they differ, rewrites every
      // stored reference from the old name to the new. Saved [Label, Sales, Cost] with current
      // [Label, Revenue, Cost] differs at index 1, so "Sales" becomes "Revenue" in the role lists
      // and dictionary keys.
      var cols = OriginalColumns;
      var colcount = cols.Count;
      var cols2 = RawColumns.ToList();

      if (colcount != Columns.Count) // attempt to patch renames and deletes
      {
        // When the counts differ, comparison moves to DataColumns, which excludes label, totals,
        // grand total and string columns as set by the names just loaded; any other count mismatch
        // throws.
        if (colcount == DataColumns.Count()) // usually deletes at end only
        {
          cols2 = DataColumns.ToList();
        }
        else
          throw new Exception("OriginalColumns count != column count (and != data column count)");
      }

      // Matching is purely positional: a column inserted in the middle shifts every later index,
      // so each later name is treated as a rename.
      for (int i = 0; i < colcount; i++)
      {
        string c = cols[i];
        string c2 = cols2[i].ColumnName;
        if (c != c2)
        {
          if (TotalRowLabelColumn == c)
            TotalRowLabelColumn = c2;
          if (LabelsColumn == c)
            LabelsColumn = c2;
          LabelsColumns.ReplaceAll(c, c2);
          TotalsColumns.ReplaceAll(c, c2);
          if (GrandTotalColumn == c)
            GrandTotalColumn = c2;
          DataSeries.ReplaceAll(c, c2);
          if (_mAlternateDataSeries != null)
            _mAlternateDataSeries.ReplaceAll(c, c2);

          Rename(DataSerieTitles, c, c2);
          Rename(ColumnDecimalCounts, c, c2);
          Rename(ColumnAlignments, c, c2);
          Rename(ColumnHeaders, c, c2);
          Rename(ColumnNumberFormats, c, c2);
          Rename(ColumnFormats, c, c2);
          Rename(ColumnSpans, c, c2);
          Rename(ColumnWidths, c, c2);
          Rename(ColumnTotalFunctions, c, c2);
          Rename(ColumnTotalRowFunctions, c, c2);

          OutDataColumns1.ReplaceAll(c, c2);
          OutDataColumns2.ReplaceAll(c, c2);
          OutDataColumns3.ReplaceAll(c, c2);
          OutDataColumns4.ReplaceAll(c, c2);
        }
      }
    }

    private int Rename(IDictionary dic, string oldname, string newname)
    {
      int count = 0;
      // Keys are copied to an array first because the dictionary is modified inside the loop. The
      // cast to string throws for non-string keys, so only string-keyed dictionaries fit.
      foreach (var n in dic.Keys.OfType<object>().ToArray())
      {
        if ((string)n == oldname)
        {
          // The value moves to the new key, replacing any entry already stored under newname.
          dic[newname] = dic[oldname];
          var s = dic[newname] as string;
          if (s != null)
          {
            // A string value also has the old name replaced inside its text: renaming Sales to
            // Revenue turns a header "Sales total" into "Revenue total".
            var newstring = s.Replace(oldname, newname); // quick hack
            dic[newname] = newstring;
          }
          dic.Remove(oldname);
          count++;
        }
      }
      return 0;
    }

    public void AddColumnAndData(ReportTable table, params string[] cols)
    {
      // A source without columns adds nothing. Only names, types and values are copied, not
      // metadata.
      if (table.Columns.Count == 0)
        return;

      foreach (var s in cols)
        Columns.Add(s, table.Columns[s].DataType);
      // Rows are paired by position up to the shorter table. With 5 rows here and 3 in table, rows
      // 0 to 2 get values and rows 3 and 4 keep empty cells.
      int rc = Math.Min(Rows.Count, table.Rows.Count);
      for (int i = 0; i < rc; i++)
      {
        foreach (var c in cols)
          Rows[i][c] = table.Rows[i][c];
      }
    }

    public void AddRankingColumnFrom(ReportTable other)
    {
      // other must have a column named "Ranking"; its definition and metadata are copied, but no
      // values.
      AddColumnDefinitionFrom(other, "Ranking");
    }

    public void AddLabelsColumnFrom(ReportTable other)
    {
      if (other.LabelsColumn == null)
        return;
      AddColumnDefinitionFrom(other, other.LabelsColumn);
    }

    public DataColumn AddLabelsColumn(string name)
    {
      return AddLabelsColumn(name, null);
    }

    public DataColumn AddLabelsColumn(string name, string header)
    {
      return AddLabelsColumn(name, header, null);
    }

    public DataColumn AddLabelsColumn(Type t, string name, string header, string width)
    {
      // The latest call becomes LabelsColumn and is appended to LabelsColumns; body and header are
      // forced to left alignment, overriding any type-based default.
      DataColumn c = Columns.Add(name, t);
      LabelsColumn = name;
      LabelsColumns.Add(name);
      ColumnAlignments[name] = TextAlignment.Left;
      ColumnHeaderAlignments[name] = TextAlignment.Left;
      if (header != null)
        ColumnHeaders[name] = header;
      if (width != null)
        ColumnWidths[name] = width;
      return c;
    }

    public DataColumn AddIndexColumn()
    {
      // Uses the same "Ranking" name as AddRankingColumn, so a table can hold only one of the two;
      // SetRankingColumn fills either.
      return AddLabelsColumn(typeof(string), "Ranking", "#", "30px");
    }

    public DataColumn AddRankingColumn()
    {
      return AddLabelsColumn(typeof(string), "Ranking", "Rank", "40px");
    }

    public DataColumn AddLabelsColumn(string name, string header, string width)
    {
      return AddLabelsColumn(typeof(string), name, header, width);
    }

    public DataColumn AddLabelsColumn<T>(string name, string header, string width)
    {
      return AddLabelsColumn(typeof(T), name, header, width);
    }

    public DataColumn AddDataColumn(Type t, string name, string header, string width)
    {
      // The column joins DataSeries unless FreezeDataSeries is set, and a non-null header becomes
      // both the column header and the series title. Only null skips the width, so "" is stored.
      DataColumn c = Columns.Add(name, t);
      if (!FreezeDataSeries)
        DataSeries.Add(name);
      if (header != null)
        ColumnHeaders[name] = header;
      if (header != null)
        DataSerieTitles[name] = header;
      if (width != null)
        ColumnWidths[name] = width;
      return c;
    }

    public DataColumn AddDataColumn<T>(string name, string header, string width)
    {
      return AddDataColumn(typeof(T), name, header, width);
    }

    public DataColumn AddDataColumn<T>(string name)
    {
      return AddDataColumn<T>(name, null, null);
    }

    public DataColumn AddDataColumn<T>(string name, string header)
    {
      return AddDataColumn<T>(name, header, null);
    }

    public DataColumn AddGrandTotalPercentColumn()
    {
      // Only the header differs from AddGrandTotalColumn; the cells hold the same row totals.
      var col = AddGrandTotalColumn();
      ColumnHeaders[col.ColumnName] = "Total(%)";
      return col;
    }

    public DataColumn AddGrandTotalColumn()
    {
      var col = AddGrandTotalColumn<double>("Total", "Total(#)", null);
      return col;
    }

    public DataColumn AddGrandTotalColumn(string name)
    {
      return AddGrandTotalColumn<double>(name);
    }

    public DataColumn AddGrandTotalColumn<T>(string name)
    {
      return AddGrandTotalColumn<T>(name, null, null);
    }

    public DataColumn AddGrandTotalColumn<T>(string name, string ui, string width)
    {
      // Goes through AddTotalsColumn, so the column also joins TotalsColumns, then becomes
      // GrandTotalColumn even if another was set. Width 80px is added unless the name has one; all
      // existing rows are filled at once, but rows added later are not.
      var col = this.AddTotalsColumn<T>(name, ui, width);
      GrandTotalColumn = col.ColumnName;
      if (!ColumnWidths.ContainsKey(name))
        ColumnWidths[col.ColumnName] = "80px";
      if (!ColumnDecimalCounts.ContainsKey(name))
        ColumnDecimalCounts[col.ColumnName] = 0;
      SetGrandTotalColumn();
      return col;
    }

    public void SetGrandTotalColumn(string name)
    {
      // The grand total column's ColumnTotalRowFunctions entry decides how the row is combined;
      // every row, footers included, is recomputed.
      var col = Columns[name];
      var totalFun = GetColumnTotalRowFunction(name);
      foreach (var r in RawRows)
      {
        double total = 0;
        int count = 0;
        foreach (var c in DataColumns)
        {
          // Only DataColumns are combined, so labels, totals and the grand total column itself
          // never feed the result.
          if (!c.DataType.Is(typeof(string)))
          {
            total += Value.GetDoubleValue(r[c], 0);
            count++;
          }
        }
        // Sum keeps the total; Average divides by the number of cells read: a row with data cells
        // 3 and 5 gets 8 or 4. Any other function leaves 0.
        double newtotal = 0;
        switch (totalFun)
        {
          case TotalFunction.Sum:
            newtotal = total;
            break;
          case TotalFunction.Average:
            if (count > 0)
              newtotal = total / count;
            break;
        }
        r[col] = newtotal;
      }
    }

    public void SetGrandTotalColumn()
    {
      SetGrandTotalColumn(GrandTotalColumn);
    }

    public DataColumn AddTotalsColumn<T>(string name)
    {
      return AddTotalsColumn<T>(name, null, null);
    }

    public DataColumn AddTotalsColumn<T>(string name, string ui, string width)
    {
      // The first totals column added becomes GrandTotalColumn when none is set. No values are
      // computed here, and the decimal count defaults to 0.
      var col = Columns.Add(name, typeof(T));
      if (GrandTotalColumn == null)
        GrandTotalColumn = col.ColumnName;
      if (ui != null)
        ColumnHeaders[name] = ui;
      if (width != null)
        ColumnWidths[name] = width;
      if (!ColumnDecimalCounts.ContainsKey(name))
        ColumnDecimalCounts[name] = 0;
      TotalsColumns.Add(name);
      return col;
    }

    public void SetGrandTotalCell()
    {
      // Writes the sum of every proper cell of every data column into the last row, so the footer
      // row must exist first or the last data row is overwritten. Data columns A with 1, 2 and B
      // with 3, 4 give 10.
      var col = Columns[GrandTotalColumn];
      double total = SumProperDouble();
      DataRows.Last()[col] = total;
    }

    public CellStyle AcquireGrandTotalCellStyle()
    {
      // Falls back to the last column when no grand total column is set; the style of the last
      // row's cell is created if missing.
      string name = GrandTotalColumn ?? RawColumns.Last().ColumnName;
      var col = Columns[name];
      var row = DataRows.Last();
      return AcquireCellStyle(col, row);
    }

    public DataRow AddFooterRow(string name)
    {
      // Returns null without touching FooterCount when the table has no columns.
      if (Columns.Count == 0)
        return null;
      // Incrementing before the add makes the appended last row count as a footer and become
      // FooterRow.
      FooterCount++;
      var row = Rows.Add();
      if (name != null)
      {
        // The label is written only when the first column is a string or TotalRowLabelColumn is
        // set, into TotalRowLabelColumn, else LabelsColumn, else column 0. With an int first
        // column and no TotalRowLabelColumn, no label is written even if LabelsColumn exists.
        if (Columns[0].DataType == typeof(string) || TotalRowLabelColumn != null)
        {
          if (TotalRowLabelColumn != null)
            row[TotalRowLabelColumn] = name;
          else if (LabelsColumn != null)
            row[LabelsColumn] = name;
          else
            row[0] = name;
        }
      }
      return row;
    }

    public DataRow AddGrandTotalAndAverageRow()
    {
      // Only the label differs from AddGrandTotalRow; each column still aggregates by its own
      // ColumnTotalFunctions entry.
      return AddGrandTotalRow("Total/Average", null);
    }

    public DataRow AddGrandAverageAndTotalRow()
    {
      return AddGrandTotalRow("Average/Total", null);
    }

    public DataRow AddAverageRow()
    {
      // Columns with an explicit function keep it; all others switch to Average before the footer
      // is computed.
      foreach (var c in DataColumnsIncludingTotals)
      {
        if (!ColumnTotalFunctions.ContainsKey(c.ColumnName))
          ColumnTotalFunctions[c.ColumnName] = TotalFunction.Average;
      }
      return AddGrandTotalRow("Average", null);
    }

    public DataRow AddGrandTotalRow()
    {
      return AddGrandTotalRow("Total", null);
    }

    public DataRow AddGrandTotalRow(string name)
    {
      return AddGrandTotalRow(name, null);
    }

    public DataRow AddGrandTotalRow(int count)
    {
      return AddGrandTotalRow("Total", count);
    }

    public DataRow AddGrandTotalRow(string name, int? count)
    {
      // When disallowed, nothing is added and null is returned.
      if (!AllowedToAddGrandTotalRow)
        return null;
      var footerRow = AddFooterRow(name);
      SetGrandTotalRow(count);
      return footerRow;
    }

    public void SetGrandTotalRow(int? count)
    {
      // Fills the existing FooterRow, so FooterCount must already be above 0.
      var footerRow = FooterRow;
      int resultCount = ProperDataRows.Count();
      // count limits the aggregate to the first count proper rows; null uses all of them, and a
      // larger count simply takes all.
      if (count != null)
        resultCount = count.Value;
      foreach (var col in DataColumnsIncludingTotals)
      {
        double total = 0;
        if (!col.DataType.Is(typeof(string)))
        {
          int n = 0;
          foreach (var row in ProperDataRows.Take(resultCount))
          {
            if (row != footerRow)
            {
              total += Value.GetDoubleValue(row[col], 0);
              n++;
            }
          }
          double newtotal = 0;
          switch (GetColumnTotalFunction(col.ColumnName))
          {
            case TotalFunction.Sum:
              newtotal = total;
              break;
            case TotalFunction.Average:
              // Average divides by the rows actually read: proper values 2, 4 and 6 with count 2
              // give 3. String-typed columns are left untouched.
              if (n > 0)
                newtotal = total / n;
              break;
          }
          footerRow[col] = newtotal;
        }
      }
    }

    public void AddFooterRowsFrom(ReportTable other)
    {
      // i counts down so source index Rows.Count - 1 - i counts up: with 10 rows and FooterCount
      // 2, rows 8 then 9 are copied, keeping their order.
      for (int i = other.FooterCount - 1; i >= 0; i--)
      {
        var otherRow = other.Rows[other.Rows.Count - 1 - i];
        var row = Rows.Add();
        FooterCount++;
        // Columns are paired by position, not name, and a value is copied only where the types
        // match; this table needs at least as many columns as other.
        for (int c = 0; c < other.Columns.Count; c++)
        {
          var otherCol = other.Columns[c];
          var col = Columns[c];
          if (otherCol.DataType == col.DataType)
            row[col] = otherRow[otherCol];
        }
      }
    }

    public void SetRankingColumn()
    {
      // Needs a column named "Ranking". Proper rows get 1, 2, 3 in their current order, so call
      // after Sort; footer rows are untouched.
      var rankingCol = Columns["Ranking"];
      int ranking = 1;
      foreach (var row in ProperDataRows)
        row[rankingCol] = ranking++;
    }

    public void SetDifferenceColumn<T>(string targetColumn, string a, string b)
    {
      var col = Columns[targetColumn];
      col.SetDifference<T>(a, b);
    }

    public void SetPercentColumn(DataColumn src, string name)
    {
      // Each row's share of the source column's total across all rows, footer rows included, as a
      // percentage.
      var col = Columns[name];
      double total = 0;
      foreach (var row in DataRows)
        total += Value.GetDoubleValue(row[src], 0);
      foreach (var row in DataRows)
      {
        var val = Value.GetDoubleValue(row[src], 0);
        if (total > 0)
        {
          // An int target is rounded with Math.Round, which rounds halves to even: values 1 and 7
          // give 12.5 and 87.5, stored as 12 and 88.
          if (col.DataType == typeof(int))
            row[col] = (int)Math.Round(100.0 * (val / total));
          else
            row[col] = 100.0 * (val / total);
        }
        else
          row[col] = 0;
      }
    }

    public DataColumn AddPercentColumn(DataColumn src, string name)
    {
      // The new column is int, so percentages are stored rounded.
      var col = Columns.Add(name, typeof(int));
      SetPercentColumn(src, name);
      return col;
    }

    public DataColumn AddPercentColumn(string src, string name)
    {
      var col = Columns.Add(name, typeof(int));
      SetPercentColumn(Columns[src], name);
      return col;
    }

    public void SetPercentColumn(string src, string name)
    {
      SetPercentColumn(Columns[src], name);
    }

    public void SetNormalizedColumn(string srcColumn, string targetColumn)
    {
      SetNormalizedColumn(this, srcColumn, targetColumn);
    }

    public void SetNormalizedColumn(ReportTable src, string srcColumn, string targetColumn)
    {
      // A source without proper rows leaves the target column unchanged.
      if (src.ProperDataRows.FirstOrDefault() == null)
        return;

      var col = Columns[targetColumn];
      // Each value is divided by the first proper row's value: 50, 75, 100 become 1, 1.5, 2. When
      // the first value is 0, values are copied unchanged.
      var start = src.ProperDataRows.ElementAt(0).Get<double>(srcColumn);
      int rn = 0;
      foreach (var row in src.ProperDataRows)
      {
        var val = row.Get<double>(srcColumn);
        double v2 = val;
        if (start != 0)
          v2 = val / start;
        // Target rows are paired by position, so this table needs at least as many rows as src has
        // proper rows or ElementAt throws.
        var r2 = DataRows.ElementAt(rn++);
        r2[col] = v2;
      }
    }

    public ReportTable Normalize()
    {
      // The copy has FooterCount 0; rows past this table's proper rows, its footers, keep their
      // raw values because normalization writes only the first proper-row count of rows.
      var r = new ReportTable(TableName + " " + "normalized".Paren());
      r.AddColumns(this);
      r.DefaultDecimalCount = 1;
      RawRows.ToList().ForEach(p => r.ImportRow(p));
      foreach (var col in DataColumns)
        r.SetNormalizedColumn(this, col.ColumnName, col.ColumnName);
      return r;
    }

    public IEnumerable<T> GetDifferenceValues<T>()
    {
      // Row-major order: for each proper row, each difference column that is also a data column.
      foreach (var row in ProperDataRows)
        foreach (var col in DifferenceDataColumns)
          yield return (T)Value.GetValue(typeof(T), row[col]);
    }

    public ReportTable ComputeDifferenceTable(ReportTable other)
    {
      // Pairs each data column of this table with a "<name>Diff" column holding this value minus
      // other's value, and does the same for the last totals column. Column definitions and labels
      // come from other, formatting dictionaries from this table, so both need the same column
      // names.
      var diff = new ReportTable("Difference - " + TableName);
      diff.DefaultColumnWidth = "100px";
      diff.DefaultColumnHeaderAlignment = TextAlignment.Right;
      diff.DefaultNumberFormat = other.DefaultNumberFormat;
      diff.DefaultDecimalCount = other.DefaultDecimalCount;
      diff.TotalRowLabelColumn = other.TotalRowLabelColumn;
      if (other.LabelsColumn != null)
        diff.AddLabelsColumn(other.LabelsColumn);
      diff.ColumnHeaders = new Dictionary<string, string>(ColumnHeaders);
      diff.ColumnWidths = new Dictionary<string, string>(ColumnWidths);
      diff.ColumnDecimalCounts = new Dictionary<string, int>(ColumnDecimalCounts);
      diff.ColumnNumberFormats = new Dictionary<string, string>(ColumnNumberFormats);
      diff.ColumnFormats = new Dictionary<string, ValueFormat>(ColumnFormats);
      diff.ColumnAlignments = new Dictionary<string, TextAlignment>(ColumnAlignments);
      diff.RowSectionHeaders = other.RowSectionHeaders;
      // A table with more than four columns gets an "auto" width for the labels column.
      if (diff.LabelsColumn != null && Columns.Count > 4)
        diff.ColumnWidths[diff.LabelsColumn] = "auto";
      foreach (var col in DataColumns)
      {
        diff.AddColumnDefinitionFrom(other, col.ColumnName);
        diff.ColumnSpans[col.ColumnName] = 2;
        // Any positive width from other is replaced by a fixed 50px; a zero or missing width stays
        // unset.
        var w = other.GetColumnWidth(col.ColumnName, "0px");
        double value = w.GetPixelValue();
        if (value > 0)
        {
          value = 50;
          string wdt = "{0}px".Fmt((int)value);
          diff.ColumnWidths[col.ColumnName] = wdt;
        }
        string diffname = col.ColumnName + "Diff";
        // The "Diff" header also sets the series title; the header is blanked just below while the
        // title stays "Diff", and the "" width is replaced by 35px.
        diff.AddDataColumn(col.DataType, diffname, "Diff", "");
        // Span 2 on the value column and 0 on its Diff column pair the two.
        diff.ColumnSpans[diffname] = 0;
        diff.ColumnWidths[diffname] = "35px";
        diff.ColumnHeaders[diffname] = "";
        diff.DifferenceColumns.Add(diffname);
      }
      if (other.TotalsColumn != null)
      {
        var col = diff.AddColumnDefinitionFrom(other, other.TotalsColumn.ColumnName);
        diff.ColumnSpans[col.ColumnName] = 2;
        var diffname = col.ColumnName + "Diff";
        diff.AddDataColumn(col.DataType, diffname, "Diff", "");
        diff.ColumnSpans[diffname] = 0;
        diff.ColumnWidths[diffname] = "35px";
        diff.ColumnHeaders[diffname] = "";
        diff.DifferenceColumns.Add(diffname);
      }

      int i = 0;
      foreach (var row in ProperDataRows)
      {
        var drow = diff.Rows.Add();
        // Rows are matched by position, so other needs at least as many rows as this table has
        // proper rows.
        var otherRow = other.Rows[i];
        if (other.LabelsColumn != null)
          drow[other.LabelsColumn] = ((string)row[other.LabelsColumn]).Trim();
        foreach (var col in DataColumns)
        {
          double value = Value.GetDoubleValue(row[col.ColumnName]);
          double otherValue = Value.GetDoubleValue(otherRow[col.ColumnName]);
          drow[col.ColumnName] = value;
          drow[col.ColumnName + "Diff"] = value - otherValue;
        }
        if (other.TotalsColumn != null)
        {
          var c = other.Columns[other.TotalsColumn.ColumnName];
          var v = Value.GetDoubleValue(row[c.ColumnName]);
          var o = Value.GetDoubleValue(otherRow[c.ColumnName]);
          drow[c.ColumnName] = v;
          drow[c.ColumnName + "Diff"] = v - o;
        }
        i++;
      }
      // A footer is built only when both tables have one; its label is the name of this table's
      // last totals column, or none if there is none.
      if (FooterRow != null && other.FooterRow != null)
      {
        var footerRow = diff.AddFooterRow(TotalsColumn?.ColumnName);
        foreach (var col in DataColumnsIncludingTotals)
        {
          double value = FooterRow.Get<double>(col.ColumnName);
          double otherValue = other.FooterRow.Get<double>(col.ColumnName);
          footerRow[col.ColumnName] = value;
          footerRow[col.ColumnName + "Diff"] = value - otherValue;
        }
      }
      return diff;
    }

    public CellStyle AcquireCellStyle(string c, DataRow row)
    {
      return AcquireCellStyle(Columns[c], row);
    }

    public CellStyle AcquireCellStyle(DataColumn c, DataRow row)
    {
      // Styles are keyed by column name and the row's current index, so they stay with positions,
      // not rows, when rows are sorted or removed; a row from another table has index -1.
      CellIndex ci;
      ci.Column = c.ColumnName;
      ci.Row = Rows.IndexOf(row);
      CellStyle format;
      if (CellStyles.TryGetValue(ci, out format))
        return format;
      format = new CellStyle();
      CellStyles[ci] = format;
      return format;
    }

    public CellStyle GetCellStyle(string c, DataRow row)
    {
      return GetCellStyle(Columns[c], row);
    }

    public CellStyle GetCellStyle(DataColumn c, DataRow row)
    {
      // Same key as AcquireCellStyle, but a missing style returns null and nothing is stored.
      CellIndex ci;
      ci.Column = c.ColumnName;
      ci.Row = Rows.IndexOf(row);
      CellStyle format;
      if (CellStyles.TryGetValue(ci, out format))
        return format;
      return null;
    }

    public void ApplyProperDataCellColors(ValueDependentColors fac, params string[] columns)
    {
      ApplyProperDataCellColors(fac, (IEnumerable<string>)columns);
    }

    public void ApplyProperDataCellColors(ValueDependentColors fac, int? rowCount, params string[] columns)
    {
      ApplyProperDataCellColors(fac, columns, rowCount);
    }

    public void ApplyProperDataCellColors(ValueDependentColors fac, IEnumerable<string> columns)
    {
      ApplyProperDataCellColors(fac, columns, null);
    }

    public void ApplyProperDataCellColors(ValueDependentColors fac, IEnumerable<string> columns, int? rowCount)
    {
      // Values and styles are collected in the same row-major order, so colors[n] from the factory
      // lands on the cell it was computed for.
      var values = new List<double>();
      int resultCount = ProperDataRows.Count();
      if (rowCount != null)
        resultCount = rowCount.Value;
      var styles = new List<CellStyle>();
      foreach (var row in ProperDataRows.Take(resultCount))
      {
        foreach (var c in columns)
        {
          var o = row[c];
          // Only boxed float, double, int and decimal cells take part; strings and empty cells get
          // no color.
          if (o is float || o is double || o is int || o is decimal)
          {
            values.Add(Value.GetDoubleValue(row[c], 0));
            styles.Add(AcquireCellStyle(c, row));
          }
        }
      }
      // Nothing is colored when no numeric cell was found.
      if (values.Count == 0)
        return;
      // MinValue and MaxValue, when set, are passed on to the factory with the values.
      var colors = fac.GetColors(values, MinValue, MaxValue);
      int n = 0;
      foreach (var style in styles)
        style.Background = colors[n++];
    }

    public void ApplyProperDataCellColors(ValueDependentColors fac)
    {
      // Colors every data column across all proper rows.
      ApplyProperDataCellColors(fac, DataColumns.Select(p => p.ColumnName));
    }

    public DataColumn AddColumnDefinitionFrom(ReportTable src, string col)
    {
      // Name and type come from src; DataColumnCollection.Add throws when this table already has a
      // column of that name.
      var dataColumn = Columns.Add(src.Columns[col].ColumnName, src.Columns[col].DataType);
      AddColumnInfoFrom(src, col);
      return dataColumn;
    }

    public void AddColumnInfoFrom(ReportTable src, string col)
    {
      // Only settings src holds for the column are copied; existing entries here are overwritten
      // by them.
      if (src.ColumnSpans.ContainsKey(col))
        ColumnSpans[col] = src.ColumnSpans[col];
      if (src.ColumnNumberFormats.ContainsKey(col))
        ColumnNumberFormats[col] = src.ColumnNumberFormats[col];
      if (src.ColumnFormats.ContainsKey(col))
        ColumnFormats[col] = src.ColumnFormats[col];
      if (src.ColumnDecimalCounts.ContainsKey(col))
        ColumnDecimalCounts[col] = src.ColumnDecimalCounts[col];
      if (src.ColumnWidths.ContainsKey(col))
        ColumnWidths[col] = src.ColumnWidths[col];
      if (src.ColumnHeaders.ContainsKey(col))
        ColumnHeaders[col] = src.ColumnHeaders[col];
      if (src.ColumnHeaderAlignments.ContainsKey(col))
        ColumnHeaderAlignments[col] = src.ColumnHeaderAlignments[col];
      if (src.ColumnAlignments.ContainsKey(col))
        ColumnAlignments[col] = src.ColumnAlignments[col];
      if (src.ColumnTotalFunctions.ContainsKey(col))
        ColumnTotalFunctions[col] = src.ColumnTotalFunctions[col];
      if (src.ColumnTotalRowFunctions.ContainsKey(col))
        ColumnTotalRowFunctions[col] = src.ColumnTotalRowFunctions[col];
      if (src.DataSerieTitles.ContainsKey(col))
        DataSerieTitles[col] = src.DataSerieTitles[col];
      // Role list entries are appended even if col is already listed, so repeated calls add
      // duplicates.
      if (src.DataSeries.Contains(col))
        DataSeries.Add(col);
      if (src.TotalsColumns.Contains(col))
        TotalsColumns.Add(col);
      if (src.GrandTotalColumn == col)
        GrandTotalColumn = col;
      if (src.LabelsColumns.Contains(col))
        LabelsColumns.Add(col);
      if (src.LabelsColumn == col)
        LabelsColumn = col;
    }

    public DataColumn AddColumnFrom(ReportTable src, string col)
    {
      var dataColumn = AddColumnDefinitionFrom(src, col);
      // Values are copied by row position; the loop stops once this table's row count is reached.
      // With 3 rows here and 5 in src, rows 0 to 2 are filled. This table needs at least one row
      // when src has rows.
      int n = 0;
      foreach (var row in src.RawRows)
      {
        Rows[n][col] = row[col];
        n++;
        if (n >= RawRows.Count())
          break;
      }
      return dataColumn;
    }

    public void ApplyDifferenceDataCellColors(ValueDependentColors fac)
    {
      // Covers all rows, footers included. Values are read and colors applied in the same order,
      // so colors[n] matches its cell; styles are created as needed.
      var values = new List<double>();
      foreach (var row in DataRows)
        foreach (var c in DifferenceDataColumns)
          values.Add(Value.GetDoubleValue(row[c], 0));
      var colors = fac.GetColors(values);
      int n = 0;
      foreach (var row in DataRows)
        foreach (var c in DifferenceDataColumns)
          AcquireCellStyle(c, row).Background = colors[n++];
    }

    #region *** NEW NEW *****

    public void LoadData(IUrl file)
    {
      // XML is the format used for row data; the binary methods are called separately.
      LoadXmlData(file);
    }

    public void SaveData(IUrl file)
    {
      SaveXmlData(file);
    }

    public void LoadBinaryData(IUrl file)
    {
      FileSystem.Default.CreateFolder(file.ToFolder());
      using (Stream file2 = new FileStream(file.ToFileSystemPath(), FileMode.Open))
      {
        // The binder limits which types Deserialize may create; the loaded table replaces the
        // current one, while metadata and CellStyles stay as they were.
        var bf = new BinaryFormatter { Binder = new DataTableBinder() };
        _mDataTable = (DataTable)bf.Deserialize(file2);
        file2.Close();
      }
    }

    public void SaveBinaryData(IUrl file)
    {
      FileSystem.Default.CreateFolder(file.ToFolder());
      // FileMode.Create overwrites an existing file.
      using (Stream file2 = new FileStream(file.ToFileSystemPath(), FileMode.Create))
      {
        var bf = new BinaryFormatter();
        bf.Serialize(file2, _mDataTable);
        file2.Close();
      }
    }

    public void LoadXmlData(IUrl file)
    {
      var doc = FileSystem.Default.ReadDocument(file);
      // A fresh DataTable replaces the old one, so a name set earlier through TableName is not
      // carried over.
      _mDataTable = new DataTable();
      _mDataTable.FromDocument(doc);
    }

    public void SaveXmlData(IUrl file)
    {
      // DisableFormatting writes the XML without indentation.
      FileSystem.Default.WriteUrl(_mDataTable.ToDocument(), file, SaveOptions.DisableFormatting);
    }

    #endregion

    public object FormatValue(DataColumn col, object value)
    {
      // Results use the current culture. Since DefaultNumberFormat starts as "N", nf is usually
      // set and takes precedence over the bare decimal count.
      var nf = GetColumnNumberFormat(col.ColumnName, null);
      int? dec = GetColumnDecimalCount(col.ColumnName, null);
      if (value is int)
      {
        if (nf != null)
        {
          string decstr = "0";
          if (dec != null)
            decstr = dec.ToString();
          var fmt = nf;
          // A format without trailing digits gets the decimal count appended: "N" with 2 becomes
          // "N2", so 1234 formats as 1,234.00 in an English culture.
          if (!char.IsDigit(fmt[fmt.Length - 1]))
            fmt += decstr;
          value = ((int)value).ToString(fmt);
          return value;
        }
        if (dec != null)
        {
          value = ((int)value).ToString("N" + dec.Value);
          return value;
        }
      }
      if (value is double)
      {
        // Doubles default to 2 decimals, or 0 in an int-typed column, unless a decimal count is
        // configured: 3.14159 under "N" gives "N2" and 3.14.
        string decstr = "2";
        if (col.DataType == typeof(int))
          decstr = "0";
        if (dec != null)
          decstr = dec.ToString();
        if (nf != null)
        {
          // "D" is valid only for integers, so double values use "N" instead.
          if (nf == "D")
            nf = "N";
          var fmt = nf;
          if (!char.IsDigit(fmt[fmt.Length - 1]))
            fmt += decstr;
          value = ((double)value).ToString(fmt);
          return value;
        }
        if (dec != null)
        {
          value = Math.Round(Value.GetDoubleValue(value), dec.Value);
          value = ((double)value).ToString("N" + dec.Value);
          return value;
        }
      }
      // Values that are neither int nor double, and numbers with no format or decimal count, are
      // returned unchanged; formatted numbers come back as strings.
      return value;
    }

    // **** PROPERTIES

    public StringList AlternateDataSeries { get { return _mAlternateDataSeries ?? DataSeries; } set { _mAlternateDataSeries = value; } }

    public string DefaultColumnWidth { get; set; }

    public int? DefaultDecimalCount { get; set; }

    public string DefaultNumberFormat { get { return _mDefaultNumberFormat; } set { _mDefaultNumberFormat = value; } }

    public DataColumn TotalsColumn
    {
      // The last name in TotalsColumns; null when the list is empty, and also when that name no
      // longer matches a column, since the string indexer returns null.
      get { return TotalsColumns.Count == 0 ? null : Columns[TotalsColumns.Last()]; }
    }

    public string TotalRowLabelColumn { get; set; }

    public int? MaxOutColumnCharCount { get; set; }

    public int? HeadingLevel { get; set; }

    public string OutputHeading { get; set; }

    public string GrandTotalColumn { get; set; }

    public double? MinValue { get; set; }

    public double? MaxValue { get; set; }

    public string LabelsColumn { get; set; }

    public int? MaxOutputCount { get; set; }

    public bool IsCombined { get; set; }

    /// <summary>
    /// The value that stands for this table in a cell of a table of tables (such as its area's name).
    /// </summary>
    public object CellValue { get; set; }

    /// <summary>
    /// False when a grand total row would only repeat the table's single row: AddGrandTotalRow then adds none.
    /// </summary>
    public bool AllowedToAddGrandTotalRow { get; set; } = true;

    /// <summary>
    /// When true, AddDataColumn stops adding names to DataSeries; AddColumnInfoFrom still copies
    /// series membership.
    /// </summary>
    public bool FreezeDataSeries { get; set; }

    public string SourceQuery { get; set; }

    public string SourceTag { get; set; }

    public string Section { get; set; }

    public ReportTable EstimatedData { get; set; }

    /// <summary>
    /// Set by LoadInfo and read by PatchRenamedColumns; null until LoadInfo runs.
    /// </summary>
    public StringList OriginalColumns { get; set; }

    public TimeSpan? DownloadTime { get; set; }

    public string ShortTableName
    {
      // Falls back to TableName when unset.
      get { return _mShortTableName ?? TableName; }
      set { _mShortTableName = value; }
    }

    public string LongTableName
    {
      // Falls back to TableName when unset.
      get { return _mLongTableName ?? TableName; }
      set { _mLongTableName = value; }
    }

    /// <summary>
    /// Stored on the DataTable itself, so replacing the table through loading or the DataTable
    /// setter changes it.
    /// </summary>
    public string TableName { get { return _mDataTable.TableName; } set { _mDataTable.TableName = value; } }

    /// <summary>
    /// Swapping the table leaves all metadata, FooterCount and CellStyles as they were.
    /// </summary>
    public DataTable DataTable { get { return _mDataTable; } set { _mDataTable = value; } }

    public DataRowCollection Rows { get { return _mDataTable.Rows; } }

    public DataColumnCollection Columns { get { return _mDataTable.Columns; } }

    public int RowCount { get { return _mDataTable.Rows.Count; } }

    public IEnumerable<DataRow> RawRows { get { return Rows.OfType<DataRow>(); } }

    public IEnumerable<DataColumn> RawColumns { get { return Columns.OfType<DataColumn>(); } }

    /// <summary>
    /// Yields every row, footer rows included, just as RawRows does.
    /// </summary>
    public IEnumerable<DataRow> DataRows
    {
      get
      {
        foreach (var row in RawRows)
          yield return row;
      }
    }

    /// <summary>
    /// The first Rows.Count minus FooterCount rows: 10 rows with FooterCount 2 give 8.
    /// </summary>
    public IEnumerable<DataRow> ProperDataRows { get { return RawRows.Take(Rows.Count - FooterCount); } }

    public IEnumerable<DataColumn> DataColumns
    {
      get
      {
        // Evaluated on each enumeration, so role changes take effect at once. A column is excluded
        // when listed in LabelsColumns or TotalsColumns, string-typed, or named GrandTotalColumn
        // or LabelsColumn.
        foreach (DataColumn c in Columns)
        {
          if (!LabelsColumns.Contains(c.ColumnName) && !TotalsColumns.Contains(c.ColumnName)
              && c.DataType != typeof(string) && c.ColumnName != GrandTotalColumn && c.ColumnName != LabelsColumn)
            yield return c;
        }
      }
    }

    public IEnumerable<DataColumn> DataColumnsIncludingTotals
    {
      get
      {
        foreach (var c in DataColumns)
          yield return c;
        // Totals follow the data columns in TotalsColumns order; a listed name without a column
        // yields null.
        foreach (var c in TotalsColumns)
          yield return Columns[c];
      }
    }

    public IEnumerable<DataColumn> DataColumnsIncludingGrandTotal
    {
      get
      {
        foreach (var c in DataColumns) // not including labels column btw.
          yield return c;
        // The grand total column is excluded from DataColumns, so it is yielded only once, last.
        if (GrandTotalColumn != null)
          yield return Columns[GrandTotalColumn];
      }
    }

    public IEnumerable<DataColumn> DifferenceDataColumns
    {
      get
      {
        // Only difference columns that also qualify as data columns, in table column order.
        foreach (var c in DataColumns)
        {
          if (DifferenceColumns.Contains(c.ColumnName))
            yield return c;
        }
      }
    }

    /// <summary>
    /// How many trailing rows count as footers; AddFooterRow and AddFooterRowsFrom raise it, and
    /// LoadInfo restores it from info.
    /// </summary>
    public int FooterCount { get; set; }

    public bool UseNonbreakingOutputColumnTitles { get; set; }

    public StringList DataSeries { get { return _mDataSeries; } set { _mDataSeries = value; } }

    public StringList DifferenceColumns { get { return _mDifferenceColumns; } set { _mDifferenceColumns = value; } }

    /// <summary>
    /// The last row when FooterCount is above 0, else null.
    /// </summary>
    public DataRow FooterRow { get { return FooterCount == 0 ? null : DataRows.Last(); } }

    /// <summary>
    /// Per-column settings keyed by column name; PatchRenamedColumns and Rename move the keys when
    /// columns are renamed.
    /// </summary>
    public Dictionary<string, string> ColumnHeaders = new Dictionary<string, string>();
    public Dictionary<string, string> ColumnWidths = new Dictionary<string, string>();
    public Dictionary<string, int> ColumnDecimalCounts = new Dictionary<string, int>();
    public Dictionary<string, string> ColumnNumberFormats = new Dictionary<string, string>();
    public Dictionary<string, int> ColumnSpans = new Dictionary<string, int>();
    public Dictionary<string, ValueFormat> ColumnFormats = new Dictionary<string, ValueFormat>();
    public Dictionary<string, TextAlignment> ColumnAlignments = new Dictionary<string, TextAlignment>();
    public Dictionary<string, TextAlignment> ColumnHeaderAlignments = new Dictionary<string, TextAlignment>();
    public Dictionary<string, TotalFunction> ColumnTotalFunctions = new Dictionary<string, TotalFunction>();
    public Dictionary<string, TotalFunction> ColumnTotalRowFunctions = new Dictionary<string, TotalFunction>();

    public Dictionary<string, string> DataSerieTitles = new Dictionary<string, string>();
    public Dictionary<int, string> RowSectionHeaders = new Dictionary<int, string>();
    /// <summary>
    /// Keyed by column name and row position; AcquireCellStyle fills it lazily.
    /// </summary>
    public Dictionary<CellIndex, CellStyle> CellStyles = new Dictionary<CellIndex, CellStyle>();
    /// <summary>
    /// Null means header alignment falls back to the column's type.
    /// </summary>
    public TextAlignment? DefaultColumnHeaderAlignment = null;
    public TextAlignment? DefaultColumnAlignment = null;

    public CustomStringDictionary Properties = new CustomStringDictionary();

    /// <summary>
    /// Names listed in these two lists are excluded from DataColumns.
    /// </summary>
    public StringList LabelsColumns = new StringList();
    public StringList TotalsColumns = new StringList();

    public StringList OutDataColumns1 = new StringList();
    public StringList OutDataColumns2 = new StringList();
    public StringList OutDataColumns3 = new StringList();
    public StringList OutDataColumns4 = new StringList();

    #region *** MEMBER DATA ***

    /// <summary>
    /// Null means AlternateDataSeries returns DataSeries itself.
    /// </summary>
    internal StringList _mAlternateDataSeries;
    private DataTable _mDataTable = new DataTable();

    private StringList _mDataSeries = new StringList();
    private StringList _mDifferenceColumns = new StringList();
    /// <summary>
    /// Makes GetColumnNumberFormat return "N" for columns without their own format.
    /// </summary>
    private string _mDefaultNumberFormat = "N";
    private string _mShortTableName;
    private string _mLongTableName;

    #endregion
  }

  // Binds only the types that SaveBinaryData writes for a table, so a file can't make the formatter create others.
  class DataTableBinder : SerializationBinder
  {
    public override Type BindToType(string assemblyName, string typeName)
    {
      // Types are matched by full name only, ignoring assemblyName; any other type throws
      // SerializationException and aborts Deserialize.
      foreach (var type in new[] { typeof(DataTable), typeof(Version) })
        if (type.FullName == typeName)
          return type;
      throw new SerializationException("Unexpected type in table data: " + typeName);
    }
  }

}
