namespace BELRIDOR.ChartLibrary
{
  /// <summary>
  /// Direction of a data series (see CustomChart.GetTrend)
  /// </summary>
  public enum Trend
  {
    /// <summary>
    /// Indeterminable is the zero value, so an unset Trend reads as Indeterminable.
    /// </summary>
    Indeterminable,
    Stable,
    Increasing,
    Decreasing
  }
}
