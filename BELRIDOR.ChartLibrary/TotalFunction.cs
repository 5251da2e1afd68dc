namespace BELRIDOR.ChartLibrary
{
  /// <summary>
  /// How the total of a column (or of a row) of a ReportTable is computed
  /// </summary>
  public enum TotalFunction
  {
    None,
    Sum,
    Average,
    /// <summary>
    /// Avg is an alias of Average with the same underlying value, so the two compare equal.
    /// </summary>
    Avg = Average,
    PercentAverage
  }
}
