/*
 * Builds and caches tiled brushes that show a set of named conditions as a horizontal gradient,
 * with one stop per condition. Each condition name gets its color from AddCondition, or on first
 * use from the first default palette entry not yet taken. Once all six palette entries are taken,
 * the name gets white. Brushes are cached by the condition list's string form, so a color
 * registered after a brush was built does not change the cached brush.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Windows;
    using System.Windows.Media;
    using BELRIDOR.FoundationLibrary;
    using System;
    using System.Collections.Generic;

    public class ConditionBrushFactory : FrameworkPropertyHolder
    {
        /// <summary>
        /// Cache keyed by ConditionList.ToString(); two lists that print the same text share one
        /// brush.
        /// </summary>
        protected Dictionary<string, Brush> _mBrushes = new Dictionary<string, Brush>();
        protected Dictionary<string, Color> _mColors = new Dictionary<string, Color>();
        /// <summary>
        /// Every color ever registered or handed out. GetNextColor skips these, and entries are
        /// never removed.
        /// </summary>
        protected List<Color> _mUsedColors = new List<Color>();

        /// <summary>
        /// Occur to allow the caller to specify whether the brush is enabled or disabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        public ConditionBrushFactory()
        {
            this.IsEnabled = true;
        }

        /// <summary>
        /// Add a condition to this brush, in the specified color
        /// </summary>
        public void AddCondition(string name, Color src)
        {
            // The color is appended even when the name already had one, so a replaced color stays
            // reserved and will not be handed out again.
            _mUsedColors.Add(src);
            _mColors[name] = src;
        }

        /// <summary>
        /// Return a brush that represents the specified conditions
        /// </summary>
        public Brush GetBrush(ConditionList conds)
        {
            string s = conds.ToString();
            Brush brush;
            if (_mBrushes.TryGetValue(s, out brush)) return brush;

            // A 32 by 32 tile, which matches the absolute Viewport set below.
            RectangleGeometry rg = new RectangleGeometry(new Rect(0, 0, 32, 32));


            LinearGradientBrush g = new LinearGradientBrush();
            g.StartPoint = new System.Windows.Point(0, 0.5);
            g.EndPoint = new System.Windows.Point(1, 0.5);

            GradientStopCollection gsc = new GradientStopCollection();
            g.GradientStops = gsc;

            // Stops are spaced evenly and kept off the ends. With 3 conditions, amountper is 0.25
            // and the stops fall at 0.25, 0.5 and 0.75. With no conditions the brush gets no
            // stops.
            double amountper = 1.0 / (conds.Count + 1);
            double amount = amountper;

            foreach (string cond in conds)
            {
                Color c = GetColor(cond);
                HLSColor hlsColor = new HLSColor(c);
                // Every condition color gets the same lightness value, so the stops differ only in
                // hue and saturation.
                hlsColor.Lightness = 230;
                c = hlsColor.ToColor();

                GradientStop stop = new GradientStop();
                stop.Color = c;
                stop.Offset = amount;
                amount += amountper;
                gsc.Add(stop);
            }

            // The thin gray pen outlines each tile.
            GeometryDrawing drawing = new GeometryDrawing() { Brush = g, Pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 0.5), Geometry = rg };
            DrawingBrush tb = new DrawingBrush(drawing);

            // With Tile mode and an absolute 32-unit viewport, the tile repeats at its own size
            // across the painted area instead of stretching.
            tb.TileMode = TileMode.Tile;
            tb.Stretch = System.Windows.Media.Stretch.None;
            tb.Viewport = new Rect(0, 0, 32, 32);
            tb.ViewportUnits = BrushMappingMode.Absolute;

            _mBrushes[s] = tb;

            return tb;
        }

        /// <summary>
        /// Unknown names are bound to a palette color on first use and keep that color on later
        /// calls.
        /// </summary>
        public Color GetColor(string name)
        {
            Color color;
            if (!_mColors.TryGetValue(name, out color))
            {
                color = GetNextColor();
                _mUsedColors.Add(color);
                _mColors[name] = color;
            }

            return color;
        }

        protected static Color[] _smDefaultColors = new Color[]
        {
            Colors.Red, Colors.Yellow, Colors.Blue, Colors.Orange, Colors.Brown, Colors.Green
        };

        /// <summary>
        /// Returns the first default color not already used. For example, after AddCondition("x",
        /// Colors.Red), the first unknown name gets Yellow.
        /// </summary>
        private Color GetNextColor()
        {
            foreach (Color a in _smDefaultColors)
            {
                if (_mUsedColors.IndexOf(a) == -1) return a;
            }

            return Colors.White;
        }
    }
}
