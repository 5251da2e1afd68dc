// Stand-in for the WPF Toolkit's System.Windows.Controls.DataVisualization.Toolkit assembly
// (System.Windows.Controls.DataVisualization.Charting.Chart): only what BELRIDOR's callers use.
// It draws itself plainly in OnRender: title, legend, value axis range, category labels and
// the series as lines, columns, bars or pie slices.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>A chart of series over axes, with a title and a legend.</summary>
    public class Chart : Control
    {
        readonly Collection<IAxis> _mAxes = new Collection<IAxis>();
        readonly Collection<Series> _mSeries = new Collection<Series>();

        static readonly Color[] _smPalette = { Colors.SteelBlue, Colors.DarkOrange, Colors.ForestGreen, Colors.Firebrick, Colors.MediumPurple, Colors.SaddleBrown, Colors.Gray };

        public object Title { get; set; }

        public Style TitleStyle { get; set; }

        public Style LegendStyle { get; set; }

        public Collection<IAxis> Axes
        {
            get { return _mAxes; }
        }

        public Collection<Series> Series
        {
            get { return _mSeries; }
        }

        #region Rendering

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var area = new Rect(RenderSize);
            if (area.Width < 1 || area.Height < 1)
                return;
            if (Background != null)
                dc.DrawRectangle(Background, null, area);

            area = Deflate(area, 4);
            if (Title != null)
            {
                // Only the FontSize setter of TitleStyle, or of the styles it is BasedOn, is read
                // here; the toolkit's Chart applies the whole style to its title.
                var title = Text(Title.ToString(), GetNumber(GetSetterValue(TitleStyle, FontSizeProperty)) ?? FontSize + 2, FontWeights.Bold);
                dc.DrawText(title, new Point(area.Left + Math.Max(0, (area.Width - title.Width) / 2), area.Top));
                area = new Rect(area.Left, area.Top + title.Height + 4, area.Width, Math.Max(0, area.Height - title.Height - 4));
            }

            var series = _mSeries.OfType<DataPointSeries>().ToList();
            if (series.Count == 0)
                return;

            var pie = series.FirstOrDefault(p => p is PieSeries);
            var entries = pie != null
                ? pie.GetPoints().Select((p, i) => new KeyValuePair<string, Brush>(p.Key, new SolidColorBrush(_smPalette[i % _smPalette.Length]))).ToList()
                : series.Select((p, i) => new KeyValuePair<string, Brush>(p.Title == null ? "" : p.Title.ToString(), GetBrush(p, i))).ToList();
            area = DrawLegend(dc, area, entries);

            if (pie != null)
                DrawPie(dc, area, pie.GetPoints());
            else
                DrawSeries(dc, area, series);
        }

        Rect DrawLegend(DrawingContext dc, Rect area, List<KeyValuePair<string, Brush>> entries)
        {
            // Only a Visibility setter of LegendStyle is honoured here; the toolkit's Chart
            // applies the whole style to its legend.
            if (GetSetterValue(LegendStyle, VisibilityProperty) is Visibility && (Visibility)GetSetterValue(LegendStyle, VisibilityProperty) != Visibility.Visible)
                return area;
            var texts = entries.Select(p => Text(p.Key, FontSize, FontWeights.Normal)).ToList();
            double width = texts.Count == 0 ? 0 : texts.Max(p => p.Width) + 18;
            width = Math.Min(width, area.Width / 3);
            double y = area.Top;
            for (int i = 0; i < texts.Count; i++)
            {
                dc.DrawRectangle(entries[i].Value, null, new Rect(area.Right - width, y + 2, 10, 10));
                dc.DrawText(texts[i], new Point(area.Right - width + 14, y));
                y += texts[i].Height + 2;
            }
            return new Rect(area.Left, area.Top, Math.Max(0, area.Width - width - 8), area.Height);
        }

        void DrawPie(DrawingContext dc, Rect area, List<KeyValuePair<string, double>> points)
        {
            double total = points.Where(p => p.Value > 0).Sum(p => p.Value);
            double radius = Math.Min(area.Width, area.Height) / 2;
            if (total <= 0 || radius <= 0)
                return;
            var center = new Point(area.Left + area.Width / 2, area.Top + area.Height / 2);
            double angle = -Math.PI / 2;
            for (int i = 0; i < points.Count; i++)
            {
                if (!(points[i].Value > 0))
                    continue;
                double sweep = 2 * Math.PI * points[i].Value / total;
                var brush = new SolidColorBrush(_smPalette[i % _smPalette.Length]);
                if (sweep >= 2 * Math.PI - 1e-9)
                {
                    dc.DrawEllipse(brush, null, center, radius, radius);
                    break;
                }
                var figure = new PathFigure { StartPoint = center, IsClosed = true };
                figure.Segments.Add(new LineSegment(PointAt(center, radius, angle), true));
                figure.Segments.Add(new ArcSegment(PointAt(center, radius, angle + sweep), new Size(radius, radius), 0, sweep > Math.PI, SweepDirection.Clockwise, true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                dc.DrawGeometry(brush, new Pen(Brushes.White, 1), geometry);
                angle += sweep;
            }
        }

        void DrawSeries(DrawingContext dc, Rect area, List<DataPointSeries> series)
        {
            bool horizontal = series.Any(p => p is BarSeries);
            var data = series.Select(p => p.GetPoints()).ToList();
            var labels = data.OrderByDescending(p => p.Count).First().Select(p => p.Key).ToList();
            int count = labels.Count;
            if (count == 0)
                return;

            var ranges = new Dictionary<DataPointSeries, double[]>();
            var defaultAxis = _mAxes.OfType<LinearAxis>().FirstOrDefault();
            foreach (var axisGroup in series.GroupBy(p => GetAxis(p) ?? defaultAxis))
            {
                var axis = axisGroup.Key;
                var values = axisGroup.SelectMany(p => data[series.IndexOf(p)]).Select(p => p.Value).Where(p => !double.IsNaN(p) && !double.IsInfinity(p)).ToList();
                double min = Math.Min(0, values.Count == 0 ? 0 : values.Min());
                double max = values.Count == 0 ? 1 : values.Max();
                if (axis != null && axis.Minimum != null)
                    min = axis.Minimum.Value;
                if (axis != null && axis.Maximum != null)
                    max = axis.Maximum.Value;
                if (max <= min)
                    max = min + 1;
                foreach (var s in axisGroup)
                    ranges[s] = new[] { min, max };
            }

            // value axis labels (of the first axis) and category labels
            var first = ranges[series[0]];
            var format = (GetAxis(series[0]) ?? defaultAxis) == null ? null : GetSetterValue((GetAxis(series[0]) ?? defaultAxis).AxisLabelStyle, AxisLabel.StringFormatProperty) as string;
            // Only the minimum and maximum of the range get labels, and ShowGridLines is never
            // read, whereas the toolkit's LinearAxis labels values at intervals along the axis and
            // draws grid lines when ShowGridLines is true.
            var minText = Text(FormatValue(first[0], format), FontSize, FontWeights.Normal);
            var maxText = Text(FormatValue(first[1], format), FontSize, FontWeights.Normal);
            double labelHeight = minText.Height + 2;
            double valueWidth = Math.Max(minText.Width, maxText.Width) + 4;
            double categoryWidth = horizontal ? Math.Min(area.Width / 3, labels.Max(p => Text(p, FontSize, FontWeights.Normal).Width) + 4) : 0;
            var plot = horizontal
                ? new Rect(area.Left + categoryWidth, area.Top, Math.Max(1, area.Width - categoryWidth), Math.Max(1, area.Height - labelHeight))
                : new Rect(area.Left + valueWidth, area.Top, Math.Max(1, area.Width - valueWidth), Math.Max(1, area.Height - labelHeight));

            var axisPen = new Pen(Foreground ?? Brushes.Black, 1);
            dc.DrawLine(axisPen, plot.BottomLeft, plot.TopLeft);
            dc.DrawLine(axisPen, plot.BottomLeft, plot.BottomRight);
            if (horizontal)
            {
                dc.DrawText(minText, new Point(plot.Left, plot.Bottom + 1));
                dc.DrawText(maxText, new Point(plot.Right - maxText.Width, plot.Bottom + 1));
            }
            else
            {
                dc.DrawText(maxText, new Point(plot.Left - maxText.Width - 2, plot.Top));
                dc.DrawText(minText, new Point(plot.Left - minText.Width - 2, plot.Bottom - minText.Height));
            }

            double slot = (horizontal ? plot.Height : plot.Width) / count;
            int step = 1;
            while (!horizontal && step < count && slot * step < 40)
                step++;
            for (int i = 0; i < count; i += step)
            {
                var text = Text(labels[i], FontSize, FontWeights.Normal);
                if (horizontal)
                    dc.DrawText(text, new Point(area.Left, plot.Top + slot * i + (slot - text.Height) / 2));
                else
                    dc.DrawText(text, new Point(plot.Left + slot * i + (slot - text.Width) / 2, plot.Bottom + 1));
            }

            var blocks = series.Where(p => p is ColumnSeries || p is BarSeries).ToList();
            for (int n = 0; n < series.Count; n++)
            {
                var s = series[n];
                var points = data[n];
                var range = ranges[s];
                var brush = GetBrush(s, n);
                Func<double, double> scale = v => (Math.Max(range[0], Math.Min(range[1], v)) - range[0]) / (range[1] - range[0]);
                if (s is LineSeries)
                {
                    var pen = GetLinePen(s as LineSeries, brush);
                    double dot = GetNumber(GetSetterValue(s.PointStyle, WidthProperty)) ?? 5;
                    Point? last = null;
                    for (int i = 0; i < points.Count && i < count; i++)
                    {
                        if (double.IsNaN(points[i].Value))
                        {
                            last = null;
                            continue;
                        }
                        var pt = new Point(plot.Left + slot * (i + 0.5), plot.Bottom - scale(points[i].Value) * plot.Height);
                        if (last != null)
                            dc.DrawLine(pen, last.Value, pt);
                        if (dot > 1)
                            dc.DrawEllipse(brush, null, pt, dot / 2, dot / 2);
                        last = pt;
                    }
                }
                else if (blocks.Contains(s))
                {
                    int k = blocks.IndexOf(s);
                    double thickness = slot * 0.8 / blocks.Count;
                    for (int i = 0; i < points.Count && i < count; i++)
                    {
                        if (double.IsNaN(points[i].Value))
                            continue;
                        double from = scale(Math.Max(range[0], 0));
                        double to = scale(points[i].Value);
                        double lo = Math.Min(from, to), hi = Math.Max(from, to);
                        var rect = horizontal
                            ? new Rect(plot.Left + lo * plot.Width, plot.Top + slot * i + slot * 0.1 + thickness * k, (hi - lo) * plot.Width, thickness)
                            : new Rect(plot.Left + slot * i + slot * 0.1 + thickness * k, plot.Bottom - hi * plot.Height, thickness, (hi - lo) * plot.Height);
                        dc.DrawRectangle(brush, null, rect);
                    }
                }
            }
        }

        LinearAxis GetAxis(DataPointSeries s)
        {
            var withAxes = s as DataPointSeriesWithAxes;
            return withAxes == null ? null : withAxes.DependentRangeAxis as LinearAxis;
        }

        Brush GetBrush(DataPointSeries s, int index)
        {
            var brush = GetSetterValue(s.PointStyle, BackgroundProperty) as Brush;
            if (brush == null && s is LineSeries)
                brush = GetSetterValue(GetSetterValue(s.Style, LineSeries.PolylineStyleProperty) as Style, Shape.StrokeProperty) as Brush;
            return brush ?? new SolidColorBrush(_smPalette[index % _smPalette.Length]);
        }

        Pen GetLinePen(LineSeries s, Brush brush)
        {
            var polyline = s.PolylineStyle ?? GetSetterValue(s.Style, LineSeries.PolylineStyleProperty) as Style;
            var pen = new Pen(brush, GetNumber(GetSetterValue(polyline, Shape.StrokeThicknessProperty)) ?? 2);
            var dashes = GetSetterValue(polyline, Shape.StrokeDashArrayProperty) as DoubleCollection;
            if (dashes != null)
                pen.DashStyle = new DashStyle(dashes, 0);
            return pen;
        }

        static object GetSetterValue(Style style, DependencyProperty prop)
        {
            for (; style != null; style = style.BasedOn)
            {
                var setter = style.Setters.OfType<Setter>().FirstOrDefault(p => p.Property == prop);
                if (setter != null)
                    return setter.Value;
            }
            return null;
        }

        static double? GetNumber(object value)
        {
            if (value is double || value is int || value is float || value is decimal)
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return null;
        }

        static string FormatValue(double value, string format)
        {
            if (format == null)
                return value.ToString("N0", CultureInfo.CurrentCulture);
            return string.Format(CultureInfo.CurrentCulture, format, value);
        }

        FormattedText Text(string text, double size, FontWeight weight)
        {
            var typeface = new Typeface(FontFamily ?? new FontFamily("Segoe UI"), FontStyles.Normal, weight, FontStretches.Normal);
            return new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, size > 0 ? size : 10, Foreground ?? Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        static Rect Deflate(Rect r, double d)
        {
            return new Rect(r.Left + d, r.Top + d, Math.Max(0, r.Width - 2 * d), Math.Max(0, r.Height - 2 * d));
        }

        static Point PointAt(Point center, double radius, double angle)
        {
            return new Point(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle));
        }

        #endregion
    }
}
