namespace BELRIDOR.ChartLibrary
{
  /// <summary>
  /// Key of a cell of a ReportTable: the column name and the row index
  /// </summary>
  public struct CellIndex
  {
    /// <summary>
    /// As a struct, two indexes with the same column and row are equal keys.
    /// </summary>
    public string Column;

    public int Row;
  }
}
