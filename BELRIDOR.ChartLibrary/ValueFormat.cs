namespace BELRIDOR.ChartLibrary
{
  /// <summary>
  /// How a cell value is written out
  /// </summary>
  public enum ValueFormat
  {
    /// <summary>
    /// Plain is the zero value and therefore the default for an unset field.
    /// </summary>
    Plain,
    Bold,
    Italics,
    General,
    String,
    StringSpecific
  }
}
