/*
 * Builds a WPF toolkit chart from a ReportTable: named columns become line, column, bar or pie
 * series, one row per data point, each labelled by a labels column. Every property that calls
 * Reconfigure throws away the inner Chart and builds a new one. The rebuild loads the toolkit's
 * default styles, adds up to two value axes, the series for Series and Series2, an optional
 * benchmark line and a category axis, then shows the chart as Content. Per-series line styles come
 * from AcquireStyle and are read by SetNextStyle during a rebuild. GetTrend fits a least-squares
 * slope to one column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.ChartLibrary
{
  public class CustomChart : UserControl
  {
    /// <summary>
    /// Setting this or any other property whose setter calls Reconfigure rebuilds the chart. The
    /// plain auto-properties, such as Title, the benchmark and the axis settings, do not, so they
    /// take effect only at the next rebuild.
    /// </summary>
    public ChartType Type
    {
      get
      {
        return _mType;
      }

      set
      {
        _mType = value;
        Reconfigure();
      }
    }
    private ChartType _mType;

    public ReportTable DataTable
    {
      get
      {
        return _mDataTable;
      }

      set
      {
        _mDataTable = value;
        Reconfigure();
      }
    }
    private ReportTable _mDataTable;

    public Dictionary<string, string> SerieTitles
    {
      get
      {
        return _mSerieTitles;
      }
      set
      {
        _mSerieTitles = value;
        Reconfigure();
      }
    }

    /// <summary>
    /// The getter hands out the internal list itself. The setter clears that list and refills it
    /// from the given sequence.
    /// </summary>
    public IEnumerable<string> Series { get { return _mSeries; } set { _mSeries.Clear(); _mSeries.AddRange(value); Reconfigure(); } }

    public IEnumerable<string> Series2 { get { return _mSeries2; } set { _mSeries2.Clear(); _mSeries2.AddRange(value); Reconfigure(); } }

    public string LabelsColumn { get { return _mLabelsColumn; } set { _mLabelsColumn = value; Reconfigure(); } }

    public object Title { get; set; }

    public double? BenchmarkValue { get; set; }

    public string BenchmarkSeries { get; set; }

    public string BenchmarkTitle { get; set; }

    public bool EnableAutoBenchmark { get; set; }

    public bool? DataAxisGridLines { get; set; }

    public double? DataAxisMinimum { get; set; }

    public double? DataAxisMaximum { get; set; }

    public object DataAxisTitle { get; set; }

    public string DataAxisStringFormat { get; set; }

    public bool EnableAutoDataAxisStringFormat { get; set; }

    public bool? DataAxis2GridLines { get; set; }

    public double? DataAxis2Minimum { get; set; }

    public double? DataAxis2Maximum { get; set; }

    public object DataAxis2Title { get; set; }

    public string DataAxis2StringFormat { get; set; }

    public object LabelAxisTitle { get; set; }

    /// <summary>
    /// A new Chart is created on every rebuild, so a reference taken from here goes stale after the
    /// next property change that calls Reconfigure.
    /// </summary>
    public Chart Internal
    {
      get
      {
        return _mInternal;
      }
    }

    public bool EnableLabelAxis { get { return _mEnableCategoryAxis; } set { _mEnableCategoryAxis = value; Reconfigure(); } }

    public bool EnableDataPoints { get { return _mEnableDataPoints; } set { _mEnableDataPoints = value; Reconfigure(); } }

    public bool EnableLegend { get { return _mEnableLegend; } set { _mEnableLegend = value; Reconfigure(); } }

    public bool EnableLegendAutoHide { get { return _mEnableLegendAutoHide; } set { _mEnableLegendAutoHide = value; Reconfigure(); } }

    public int? MaxDataCount { get { return _mMaxDataCount; } set { _mMaxDataCount = value; Reconfigure(); } }
    private int? _mMaxDataCount;
    private bool _mEnableLegend = true;
    private bool _mEnableLegendAutoHide = true;
    private bool _mEnableDataPoints = true;
    private bool _mEnableCategoryAxis = true;
    private StringList _mSeries = new StringList();
    private StringList _mSeries2 = new StringList();
    private Dictionary<string, string> _mSerieTitles = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by series name; filled by AcquireStyle and read by SetNextStyle when line series are
    /// built.
    /// </summary>
    private Dictionary<string, SeriesStyle> _mSeriesStyles = new Dictionary<string, SeriesStyle>();

    public enum ChartType
    {
      Line,
      Bar,
      Column,
      Pie,
      Graph,
      Spline,
      Standard,
      ColumnChart,
      BarChart,
      ClusteredBar,
      PareToBar
    }

    /// <summary>
    /// The kind of chart drawn for Type: a graph or spline is a line chart, the standard chart a
    /// column chart, a clustered or Pareto bar chart a bar chart.
    /// </summary>
    private ChartType DrawnType
    {
      get
      {
        switch (Type)
        {
          case ChartType.Graph:
          case ChartType.Spline:
            return ChartType.Line;
          case ChartType.Standard:
          case ChartType.ColumnChart:
            return ChartType.Column;
          case ChartType.BarChart:
          case ChartType.ClusteredBar:
          case ChartType.PareToBar:
            return ChartType.Bar;
          default:
            return Type;
        }
      }
    }

    public CustomChart()
    {
      FontSize = 10;
      DataAxisGridLines = true;
      _mInternal = new Chart();
      _mSeriesColors = new List<Color>() { Colors.DarkRed, Colors.DarkOrange, Colors.DarkBlue, Colors.DarkGreen, Colors.LightSalmon, Colors.LightBlue, Colors.Gray }.ToArray();
      // The series list is still empty here, so this call returns at its first guard and no
      // Content is set yet.
      Reconfigure();
    }

    public CustomChart CloneChart()
    {
      // DataTable is assigned last, so the clone's final rebuild sees every other value. Series
      // titles share the source's dictionary, and the per-series styles are not carried over.
      return new CustomChart()
      {
        Height = Height,
        Width = Width,
        Style = Style,
        SnapsToDevicePixels = SnapsToDevicePixels,
        Margin = Margin,
        Padding = Padding,
        Background = Background,
        BorderBrush = BorderBrush,
        BorderThickness = BorderThickness,
        FontSize = FontSize,
        FontStretch = FontStretch,
        FontFamily = FontFamily,
        FontWeight = FontWeight,
        Foreground = Foreground,
        LabelsColumn = LabelsColumn,
        Series = Series,
        Series2 = Series2,
        SerieTitles = SerieTitles,
        EnableLabelAxis = EnableLabelAxis,
        EnableDataPoints = EnableDataPoints,
        EnableLegend = EnableLegend,
        EnableLegendAutoHide = EnableLegendAutoHide,
        Type = Type,
        MaxDataCount = MaxDataCount,
        BenchmarkValue = BenchmarkValue,
        BenchmarkSeries = BenchmarkSeries,
        BenchmarkTitle = BenchmarkTitle,
        EnableAutoBenchmark = EnableAutoBenchmark,
        DataAxisGridLines = DataAxisGridLines,
        DataAxisMinimum = DataAxisMinimum,
        DataAxisMaximum = DataAxisMaximum,
        DataAxisTitle = DataAxisTitle,
        DataAxisStringFormat = DataAxisStringFormat,
        EnableAutoDataAxisStringFormat = EnableAutoDataAxisStringFormat,
        DataAxis2GridLines = DataAxis2GridLines,
        DataAxis2Minimum = DataAxis2Minimum,
        DataAxis2Maximum = DataAxis2Maximum,
        DataAxis2Title = DataAxis2Title,
        DataAxis2StringFormat = DataAxis2StringFormat,
        LabelAxisTitle = LabelAxisTitle,
        Title = Title,
        DataTable = DataTable
      };
    }

    private void Reconfigure()
    {
      // Nothing is rebuilt until at least one series, a labels column and a table are all set, so
      // properties may be assigned in any order.
      if (_mSeries.Count == 0)
      {
        return;
      }

      if (_mLabelsColumn == null)
      {
        return;
      }

      if (_mDataTable == null)
      {
        return;
      }

      _mInternal = new Chart();
      _mInternal.BeginInit();
      // A benchmark line is drawn when a fixed value, a benchmark column or the automatic midpoint
      // is requested.
      var asAllow = BenchmarkValue != null || BenchmarkSeries != null || EnableAutoBenchmark;

      {
        // Resolves the toolkit assembly's file path and reads its compiled themes/generic.baml.
        // The internal static XamlReader.LoadBaml method is called by reflection to turn it into a
        // ResourceDictionary of the toolkit's default styles. If that entry is not found, the
        // dictionary stays empty.
        var url = new Url("app:System.Windows.Controls.DataVisualization.Toolkit.dll");
        var file = url.ToFileSystemPath();
        var a = Assembly.LoadFrom(file);
        var ns = a.GetManifestResourceNames();
        var rd = new ResourceDictionary();

        using (var s = a.GetManifestResourceStream("System.Windows.Controls.DataVisualization.Toolkit.g.resources"))
        using (var r = new ResourceReader(s))
        {
          // Open the generic.baml file and read out the styles 
          var d = r.GetEnumerator();
          while (d.MoveNext())
          {
            if ((string)d.Key == "themes/generic.baml")
            {
              var stream = (Stream)d.Value;
              var pc = new ParserContext();

              // Load the styles and generate an object from them
              rd = (ResourceDictionary)typeof(XamlReader).GetMethod("LoadBaml", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { stream, pc, null, false });

              break;
            }
          }

          // SetNextStyle looks up the default LineSeries style in these resources, and the hidden
          // CategoryAxis style is later added to them.
          _mInternal.Resources = rd;
        }
      }

      _mInternal.BorderThickness = new Thickness(0);

      _mInternal.Title = Title;
      // The title is bold, centred and two points larger than the control's own font size.
      var ts = new Style() { TargetType = typeof(Title) };
      ts.SetProperty(Control.FontWeightProperty, FontWeights.Bold);
      ts.SetProperty(Control.FontSizeProperty, FontSize + 2);
      ts.SetProperty(Control.FontFamilyProperty, FontFamily);
      ts.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
      _mInternal.TitleStyle = ts;

      // The legend is collapsed when disabled, or when auto-hide is on and there is only one
      // series and no benchmark line to tell apart.
      if (!EnableLegend || (EnableLegendAutoHide && Series.Count() < 2 && !asAllow))
      {
        var ls = new Style() { TargetType = typeof(FrameworkElement) };
        ls.SetProperty(FrameworkElement.VisibilityProperty, Visibility.Collapsed);
        ls.SetProperty(FrameworkElement.WidthProperty, 0);
        ls.SetProperty(FrameworkElement.HeightProperty, 0);
        _mInternal.LegendStyle = ls;
      }

      // With no MaxDataCount there is no cap. Otherwise every series, label list and benchmark
      // line takes only the first maxcount rows.
      int maxcount = int.MaxValue;
      if (_mMaxDataCount != null)
      {
        maxcount = _mMaxDataCount.Value;
      }

      LinearAxis main = null;
      LinearAxis secondary = null;
      // Any secondary axis setting or any Series2 entry creates the second axis. That in turn
      // forces the primary axis to exist, so both are explicit.
      bool addSecondary = DataAxis2Minimum != null || DataAxis2Maximum != null || DataAxis2Title != null || Series2.Count() > 0;

      if (addSecondary || DataAxisMinimum != null || DataAxisMaximum != null || DataAxisTitle != null)
      {
        var la = new LinearAxis();

        // Bar charts run their values horizontally, so the value axis is X for bars and Y for
        // every other kind.
        if (DrawnType == ChartType.Bar)
        {
          la.Orientation = AxisOrientation.X;
        }
        else
        {
          la.Orientation = AxisOrientation.Y;
        }

        la.Title = DataAxisTitle;
        la.Minimum = DataAxisMinimum;
        la.Maximum = DataAxisMaximum;
        la.ShowGridLines = DataAxisGridLines.IsTrue();

        // An explicit format always wins. Otherwise, with auto-format on and a fixed 0 to 100
        // range, labels read as whole percentages, e.g. 45 shows as "45%".
        if (DataAxisStringFormat != null || (EnableAutoDataAxisStringFormat && DataAxisMinimum == 0 && DataAxisMaximum == 100))
        {
          var format = "{0:N0}%";
          if (DataAxisStringFormat != null)
          {
            format = DataAxisStringFormat;
          }

          var ls = new Style(typeof(AxisLabel));
          ls.Setters.Add(new Setter(AxisLabel.StringFormatProperty, format));
          la.AxisLabelStyle = ls;
        }

        _mInternal.Axes.Add(la);
        main = la;
      }

      if (addSecondary)
      {
        var la = new LinearAxis();

        if (DrawnType == ChartType.Bar)
        {
          la.Orientation = AxisOrientation.X;
        }
        else
        {
          la.Orientation = AxisOrientation.Y;
        }

        la.Title = DataAxis2Title;
        la.Minimum = DataAxis2Minimum;
        la.Maximum = DataAxis2Maximum;
        la.ShowGridLines = DataAxis2GridLines.IsTrue();

        // Unlike the primary axis, this auto-format needs no flag and has no percent sign: a fixed
        // 0 to 100 range alone gives whole-number labels.
        if (DataAxis2StringFormat != null || (DataAxis2Minimum == 0 && DataAxis2Maximum == 100))
        {
          var format = "{0:N0}";
          if (DataAxis2StringFormat != null)
          {
            format = DataAxis2StringFormat;
          }

          var ls = new Style(typeof(AxisLabel));
          ls.Setters.Add(new Setter(AxisLabel.StringFormatProperty, format));
          la.AxisLabelStyle = ls;
        }

        _mInternal.Axes.Add(la);
        secondary = la;
      }

      // The colour rotation restarts on each rebuild, so the same series order always gets the
      // same colours.
      _mNextColor = 0;
      SetSeries(_mSeries, main);
      SetSeries(_mSeries2, secondary);
      if (asAllow)
      {
        var l = new LineSeries();

        _mInternal.Series.Add(l);
        l.Title = BenchmarkTitle;
        // The benchmark is plotted against the primary axis, which is null when no primary axis
        // was built.
        l.DependentRangeAxis = main;

        {
          var ls = new Style();
          ls.TargetType = typeof(LineDataPoint);
          // One-pixel data points make the benchmark read as a bare line. The same style is also
          // written to the series' ActualDataPointStyle so that it takes effect.
          ls.SetProperty(FrameworkElement.WidthProperty, 1);
          ls.SetProperty(FrameworkElement.HeightProperty, 1);

          l.DataPointStyle = ls;
          l.SetNonPublicProperty("ActualDataPointStyle", ls);
        }
        if (l.Title == null)
        {
          l.Title = "Expected";
        }

        // The automatic midpoint takes precedence over a benchmark column, which takes precedence
        // over a fixed value.
        if (EnableAutoBenchmark)
        {
          var max = double.MinValue;
          var min = double.MaxValue;
          foreach (var s in _mSeries)
          {
            foreach (var p in DataTable.Rows.OfType<DataRow>().Take(maxcount))
            {
              max = Math.Max(max, p.Get<double>(s));
              min = Math.Min(min, p.Get<double>(s));
            }
          }
          // Midpoint of the overall range of every primary series over the capped rows, e.g.
          // values ranging 10 to 30 give a flat line at 20.
          var d = (max + min) / 2;
          l.ItemsSource = DataTable.Rows.OfType<DataRow>().Select(p => new { Data = d, Label = GetLabel(p) }).Take(maxcount).ToArray();
        }
        else
        {
          if (BenchmarkSeries != null)
          {
            var s = BenchmarkSeries;
            l.ItemsSource = DataTable.Rows.OfType<DataRow>().Select(p => new { Data = p[s], Label = GetLabel(p) }).Take(maxcount).ToArray();
          }
          else
          {
            // Reaching this branch means BenchmarkValue is set, since asAllow was true with no
            // auto benchmark and no benchmark column.
            var d = BenchmarkValue.Value;
            l.ItemsSource = DataTable.Rows.OfType<DataRow>().Select(p => new { Data = d, Label = GetLabel(p) }).Take(maxcount).ToArray();
          }
        }

        l.DependentValueBinding = new Binding("Data");
        l.IndependentValueBinding = new Binding("Label");
      }

      // An explicit category axis is added only to carry a title; otherwise the toolkit chooses
      // its own.
      if (LabelAxisTitle != null && EnableLabelAxis)
      {
        var la = new CategoryAxis();
        if (DrawnType == ChartType.Bar)
        {
          la.Orientation = AxisOrientation.Y;
        }
        else
        {
          la.Orientation = AxisOrientation.X;
        }

        la.Title = LabelAxisTitle;

        _mInternal.Axes.Add(la);
      }

      // An implicit style keyed by the CategoryAxis type hides every category axis. Hidden rather
      // than Collapsed, so the axis still takes up its layout space.
      if (EnableLabelAxis == false)
      {
        var a = new Style();
        a.TargetType = typeof(CategoryAxis);
        a.SetProperty(Control.VisibilityProperty, Visibility.Hidden);
        _mInternal.Resources.Add(typeof(CategoryAxis), a);
      }

      _mInternal.EndInit();
      // The finished chart replaces whatever chart was shown before.
      Content = _mInternal;
    }

    private int _mNextColor;
    private Color[] _mSeriesColors;

    private void SetNextStyle(string name, Series l)
    {
      var ls = l as LineSeries;
      var cs = l as ColumnSeries;
      var bs = l as BarSeries;

      // Colours cycle through the constructor's seven entries, e.g. the eighth series wraps back
      // to the first colour. The index advances even for line series, which take their colour from
      // the series style instead.
      var c = _mSeriesColors[_mNextColor];
      _mNextColor++;
      if (_mNextColor > (_mSeriesColors.Length - 1))
      {
        _mNextColor = 0;
      }

      if (ls != null)
      {
        var s = GetStyle(name);

        // Line series are restyled only when a SeriesStyle was registered for this name through
        // AcquireStyle.
        if (s != null)
        {
          // Saving and re-parsing the default LineSeries style makes an independent copy, so this
          // series' changes do not alter the shared resource style used by other line series.
          var t = (Style)XamlReader.Parse(XamlWriter.Save((Style)_mInternal.Resources.LookupResource(typeof(LineSeries))));

          var set1 = t.GetSetter(LineSeries.PolylineStyleProperty);
          var ps = (Style)set1.Value;
          if (s.LineDashPattern != null)
          {
            ps.SetProperty(Shape.StrokeDashArrayProperty, new DoubleCollection(s.LineDashPattern));
          }

          if (s.LineThickness != null)
          {
            ps.SetProperty(Shape.StrokeThicknessProperty, s.LineThickness.Value);
          }

          if (s.LineStrokeColor != null)
          {
            ps.SetProperty(Shape.StrokeProperty, new SolidColorBrush(s.LineStrokeColor.Value));
          }

          // Reuses the template's data point style if it has one; otherwise a new LineDataPoint
          // style is created and attached to the copy.
          var set3 = t.GetSetter(LineSeries.DataPointStyleProperty);
          Style pcs = null;
          if (set3 != null)
          {
            pcs = (Style)set3.Value;
          }
          else
          {
            pcs = new Style(typeof(LineDataPoint));
            t.SetProperty(LineSeries.DataPointStyleProperty, pcs);
          }

          if (s.LineDotSize != null)
          {
            pcs.SetProperty(FrameworkElement.WidthProperty, s.LineDotSize.Value);
            pcs.SetProperty(FrameworkElement.HeightProperty, s.LineDotSize.Value);
          }

          if (s.LineStrokeColor != null)
          {
            // Filling the dots with the line's stroke colour keeps markers and line the same
            // colour.
            pcs.SetProperty(Control.BackgroundProperty, new SolidColorBrush(s.LineStrokeColor.Value));
          }

          ls.Style = t;
        }
      }

      if (cs != null)
      {
        var st = new Style(typeof(DataPoint));
        st.SetProperty(Control.BackgroundProperty, new SolidColorBrush(c));
        cs.DataPointStyle = st;
      }

      if (bs != null)
      {
        var st = new Style(typeof(DataPoint));
        st.SetProperty(Control.BackgroundProperty, new SolidColorBrush(c));
        bs.DataPointStyle = st;
      }
    }

    private string GetLabel(DataRow row)
    {
      // A label defined in the report table's cell style overrides the raw cell value.
      var style = _mDataTable.GetCellStyle(LabelsColumn, row);
      if (style != null && style.Label != null)
      {
        return style.Label;
      }

      var value = row[LabelsColumn];
      if (value == null)
      {
        return SharedStrings.NotSet;
      }

      var labels = value.ToString();
      // Long labels are cut to their first 22 characters and then passed through Ellipses.
      if (labels.Length > 22)
      {
        labels = labels.Substring(0, 22).Ellipses();
      }

      return labels;
    }

    public Trend GetTrend(string s)
    {
      int maxcount = int.MaxValue;
      if (_mMaxDataCount != null)
      {
        maxcount = _mMaxDataCount.Value;
      }

      // Each row's index is the x value and the column's value is the y value, over the same
      // capped rows as the plotted series.
      var data = DataTable.Rows.OfType<DataRow>().Select(p => p.Get<double>(s)).Take(maxcount).ToArray();
      var labels = DataTable.Rows.OfType<DataRow>().Select(p => GetLabel(p)).Take(maxcount).ToArray();

      double xbar = 0;
      double ybar = 0;
      for (int i = 0; i < data.Length; ++i)
      {
        xbar += i;
        ybar += data[i];
      }

      xbar /= data.Length;
      ybar /= data.Length;

      double upper = 0;
      double lower = 0;
      for (int i = 0; i < data.Length; ++i)
      {
        upper += (i - xbar) * (data[i] - ybar);
        lower += Math.Pow(i - xbar, 2);
      }

      // Least-squares slope in data units per row, e.g. 2, 4, 6 give means 1 and 4, upper 4 and
      // lower 2, so a slope of 2 and Increasing. Any slope below 1 in size counts as Stable,
      // whatever the data's scale.
      var result = upper / lower;
      if (Math.Abs(result) < 1)
      {
        return Trend.Stable;
      }

      if (result < 0)
      {
        return Trend.Decreasing;
      }

      if (result > 0)
      {
        return Trend.Increasing;
      }

      // Reached only when the slope is NaN, e.g. with zero or one row, where the divisions give
      // 0/0.
      return Trend.Indeterminable;
    }

    private Chart _mInternal;

    private string _mLabelsColumn;

    private void SetSeries(IEnumerable<string> serieList, LinearAxis axis)
    {
      int maxcount = int.MaxValue;
      if (_mMaxDataCount != null)
      {
        maxcount = _mMaxDataCount.Value;
      }

      foreach (var s in serieList)
      {
        DataPointSeries l = null;

        // Every declared ChartType maps to one of these four kinds, so the exception is thrown
        // only for values outside the enum.
        switch (DrawnType)
        {
          case ChartType.Line:
            l = new LineSeries();
            ((LineSeries)l).DependentRangeAxis = axis;
            // Only line series pass through SetNextStyle here; column, bar and pie series keep the
            // toolkit's default colours.
            SetNextStyle(s, l);
            break;
          case ChartType.Column:
            l = new ColumnSeries();
            ((ColumnSeries)l).DependentRangeAxis = axis;
            break;
          case ChartType.Pie:
            l = new PieSeries();
            break;
          case ChartType.Bar:
            l = new BarSeries();
            ((BarSeries)l).DependentRangeAxis = axis;
            break;
          default:
            throw new NotImplementedException();
        }

        // A zero duration turns off the toolkit's animation, so each rebuild draws at once.
        l.TransitionDuration = new TimeSpan(0);

        l.Title = GetTitle(s);
        // Each point is an anonymous object whose Data and Label members are bound by name on the
        // two lines below.
        l.ItemsSource = DataTable.Rows.OfType<DataRow>().Select(p => new { Data = p[s], Label = GetLabel(p) }).Take(maxcount).ToArray();
        l.DependentValueBinding = new Binding("Data");
        l.IndependentValueBinding = new Binding("Label");

        _mInternal.Series.Add(l);
      }
    }

    public string GetTitle(string series)
    {
      var value = series;
      // TryGetValue overwrites value with null on a miss, so the fallback to the raw series name
      // has to be reassigned.
      if (!SerieTitles.TryGetValue(series, out value))
      {
        value = series;
      }

      return value;
    }

    /// <summary>
    /// Get-or-create: callers set properties on the returned style, and they apply at the next
    /// rebuild.
    /// </summary>
    public SeriesStyle AcquireStyle(string name)
    {
      var result = (SeriesStyle)null;
      if (_mSeriesStyles.TryGetValue(name, out result))
      {
        return result;
      }

      result = new SeriesStyle();

      _mSeriesStyles[name] = result;
      return result;
    }

    /// <summary>
    /// Unlike AcquireStyle, this never adds an entry; it returns null when no style was registered
    /// for the name.
    /// </summary>
    public SeriesStyle GetStyle(string name)
    {
      var result = (SeriesStyle)null;
      if (_mSeriesStyles.TryGetValue(name, out result))
      {
        return result;
      }

      return null;
    }
  }
}
