// Stand-in for the WPF Toolkit's System.Windows.Controls.DataVisualization.Toolkit assembly
// (the data points of System.Windows.Controls.DataVisualization.Charting): only what BELRIDOR's callers use.
using System.Windows.Controls;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>A data point of a series (a series' DataPointStyle targets it).</summary>
    public class DataPoint : Control
    {
    }

    /// <summary>A data point of a line series.</summary>
    public class LineDataPoint : DataPoint
    {
    }
}
