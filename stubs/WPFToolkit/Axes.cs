// Stand-in for the WPF Toolkit's System.Windows.Controls.DataVisualization.Toolkit assembly
// (the axes of System.Windows.Controls.DataVisualization.Charting): only what BELRIDOR's callers use.
using System.Windows.Controls;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>Which way an axis runs.</summary>
    public enum AxisOrientation
    {
        None,
        X,
        Y
    }

    /// <summary>An axis of a chart.</summary>
    public interface IAxis
    {
        AxisOrientation Orientation { get; set; }
    }

    /// <summary>An axis with a numeric range, on which a series plots its dependent values.</summary>
    public interface IRangeAxis : IAxis
    {
    }

    /// <summary>An axis with a title.</summary>
    public abstract class DisplayAxis : Control, IAxis
    {
        public AxisOrientation Orientation { get; set; }

        public object Title { get; set; }
    }

    /// <summary>A numeric axis with an optional fixed minimum and maximum.</summary>
    public class LinearAxis : DisplayAxis, IRangeAxis
    {
        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public bool ShowGridLines { get; set; }

        /// <summary>Style of the axis' labels (an AxisLabel style, e.g. with a StringFormat).</summary>
        public Style AxisLabelStyle { get; set; }
    }

    /// <summary>An axis of labels, one per data point.</summary>
    public class CategoryAxis : DisplayAxis
    {
    }

    /// <summary>The label of a value on an axis.</summary>
    public class AxisLabel : Control
    {
        public static readonly DependencyProperty StringFormatProperty =
            DependencyProperty.Register("StringFormat", typeof(string), typeof(AxisLabel), new PropertyMetadata(null));

        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }
    }
}
