// Stand-in for the WPF Toolkit's System.Windows.Controls.DataVisualization.Toolkit assembly
// (the series of System.Windows.Controls.DataVisualization.Charting): only what BELRIDOR's callers use.
// A series holds its data; the Chart that holds it draws it (see Chart.OnRender).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>A series of a chart.</summary>
    public abstract class Series : Control
    {
        public object Title { get; set; }
    }

    /// <summary>A series whose data points come from ItemsSource through two bindings.</summary>
    public abstract class DataPointSeries : Series
    {
        Style _mActualDataPointStyle;

        public static readonly DependencyProperty DataPointStyleProperty =
            DependencyProperty.Register("DataPointStyle", typeof(Style), typeof(DataPointSeries), new PropertyMetadata(null));

        public Style DataPointStyle
        {
            get { return (Style)GetValue(DataPointStyleProperty); }
            set { SetValue(DataPointStyleProperty, value); }
        }

        /// <summary>The style the data points are drawn with (DataPointStyle unless set apart).</summary>
        protected Style ActualDataPointStyle
        {
            get { return _mActualDataPointStyle ?? DataPointStyle; }
            set { _mActualDataPointStyle = value; }
        }

        public IEnumerable ItemsSource { get; set; }

        public Binding DependentValueBinding { get; set; }

        public Binding IndependentValueBinding { get; set; }

        public TimeSpan TransitionDuration { get; set; }

        internal Style PointStyle
        {
            get { return ActualDataPointStyle; }
        }

        /// <summary>The (label, value) pairs of ItemsSource; a value that is no number is NaN.</summary>
        internal List<KeyValuePair<string, double>> GetPoints()
        {
            var points = new List<KeyValuePair<string, double>>();
            if (ItemsSource == null)
                return points;
            foreach (var item in ItemsSource)
            {
                var label = GetBoundValue(item, IndependentValueBinding);
                var value = GetBoundValue(item, DependentValueBinding);
                double d = double.NaN;
                if (value != null && !(value is DBNull))
                {
                    try { d = Convert.ToDouble(value, CultureInfo.InvariantCulture); }
                    catch (FormatException) { }
                    catch (InvalidCastException) { }
                }
                points.Add(new KeyValuePair<string, double>(label == null ? "" : label.ToString(), d));
            }
            return points;
        }

        static object GetBoundValue(object item, Binding binding)
        {
            if (item == null || binding == null || binding.Path == null || string.IsNullOrEmpty(binding.Path.Path))
                return item;
            var prop = item.GetType().GetProperty(binding.Path.Path);
            return prop == null ? null : prop.GetValue(item, null);
        }
    }

    /// <summary>A series whose values are plotted on a range axis (the chart's first one when not set).</summary>
    public abstract class DataPointSeriesWithAxes : DataPointSeries
    {
        public IRangeAxis DependentRangeAxis { get; set; }
    }

    /// <summary>A series drawn as a line through its data points.</summary>
    public class LineSeries : DataPointSeriesWithAxes
    {
        public static readonly DependencyProperty PolylineStyleProperty =
            DependencyProperty.Register("PolylineStyle", typeof(Style), typeof(LineSeries), new PropertyMetadata(null));

        public Style PolylineStyle
        {
            get { return (Style)GetValue(PolylineStyleProperty); }
            set { SetValue(PolylineStyleProperty, value); }
        }
    }

    /// <summary>A series drawn as vertical columns.</summary>
    public class ColumnSeries : DataPointSeriesWithAxes
    {
    }

    /// <summary>A series drawn as horizontal bars.</summary>
    public class BarSeries : DataPointSeriesWithAxes
    {
    }

    /// <summary>A series drawn as the slices of a pie.</summary>
    public class PieSeries : DataPointSeries
    {
    }
}
