using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;


namespace BELRIDOR.ChartLibrary
{
    /// <summary>
    /// Получает цвета для точек графика в зависимости от значения
    /// </summary>
    public class ValueDependentColors
    {
        /// <summary>
        /// Создает палитру из 100 цветов для градиента от начального цвета к конечному через средний
        /// </summary>
        /// <returns></returns>
        public Color[] GetColors()
        {

            // The palette is sampled from a 100-pixel-wide rendered gradient, so index 0 is
            // StartColor, about index 50 is MidColor and index 99 is close to EndColor.
            var colors = new List<Color>(100);

            var gradientBrush = new LinearGradientBrush();
            gradientBrush.StartPoint = new Point(0, 0);
            // Relative points (0,0) to (1,0) make the gradient run left to right only, so every
            // row of the bitmap holds the same colours.
            gradientBrush.EndPoint = new Point(1, 0);

            GradientStop stop1 = new GradientStop(StartColor, 0.0);
            GradientStop stop2 = new GradientStop(MidColor, 0.5);
            GradientStop stop3 = new GradientStop(EndColor, 1.0);

            gradientBrush.GradientStops.Add(stop1);
            gradientBrush.GradientStops.Add(stop2);
            gradientBrush.GradientStops.Add(stop3);

            //Ширину итогового изображения задают 100 - чтобы получить 100 значений
            //(точек, между которыми высчитываются три основных цвета)
            RenderTargetBitmap target = new RenderTargetBitmap(100, 10, 96d, 96d, PixelFormats.Pbgra32);
            DrawingVisual drawingVisual = new DrawingVisual();

            using (DrawingContext currentContext = drawingVisual.RenderOpen())
            {
                currentContext.DrawRectangle(gradientBrush, null, new Rect(new Point(), new Size(100, 10)));
            }
            // The bitmap stays blank until the visual is rendered into it, so this must come
            // before any pixel is read.
            target.Render(drawingVisual);

            for (int i = 0; i < 100; i++)
            {
                // Row 0 is enough because the colour does not change vertically.
                Color c = GetPixel(target, i, 0);
                colors.Add(c);
            }

            return colors.ToArray();
        }

        /// <summary>
        /// Цвет первой точки градиента
        /// </summary>
        public Color StartColor = Colors.OrangeRed;

        /// <summary>
        /// Цвет средней точки градиента
        /// </summary>
        public Color MidColor = Colors.Yellow;

        /// <summary>
        /// Цвет последней точки градиента
        /// </summary>
        public Color EndColor = Colors.YellowGreen;

        /// <summary>
        /// Получает цвет пиксела в заданной координате
        /// </summary>
        /// <param name="source">Исходное изображение</param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Color GetPixel(BitmapSource source, int x, int y)
        {
            //Получает массив из четырех байт - синий, зеленый, красный и альфа канал
            var pixels = new byte[4];
            // Stride is the byte length of one full row, rounded up to whole bytes. For Pbgra32 at
            // width 100 it is (100 * 32 + 7) / 8 = 400.
            int stride = (source.PixelWidth * source.Format.BitsPerPixel + 7) / 8;
            source.CopyPixels(new Int32Rect(x, y, 1, 1), pixels, stride, 0);
            // Pbgra32 stores blue, green, red, alpha in that order, with the colour channels
            // premultiplied by alpha. Opaque colours come back unchanged.
            return Color.FromArgb(pixels[3], pixels[2], pixels[1], pixels[0]);
        }

        /// <summary>
        /// Получает кисти цвета в соответсвии со значением
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public Brush[] GetColors(IEnumerable<double> values)
        {
            return this.GetColors(values, null, null);
        }

        /// <summary>
        /// Получает цвета в соответсвии со значением
        /// </summary>
        /// <param name="values">Набор чисел</param>
        /// <param name="setMin">Минимальное число в наборе, если не указано, будет расчитано автоматически</param>
        /// <param name="setMax">Максимальное число в наборе, если не указано, будет расчитано автоматически</param>
        /// <returns></returns>
        public Brush[] GetColors(IEnumerable<double> values, double? setMin, double? setMax)
        {
            var result = new List<Brush>();

            // Empty input returns an empty array before the palette is rendered.
            if (values.Count() == 0)
                return result.ToArray();

            // The palette is rendered again on every call.
            var colors = GetColors();

            var proper =
                values.Where(p => p.IsProper());

            double min = 0;
            double max = 0;

            // When no value passes IsProper, min and max stay 0.
            if (proper.Count() > 0)
            {
                min = proper.Min();
                max = proper.Max();
            }

            if (min.IsNaN())
                min = 0;

            if (max.IsNaN())
                max = 0;

            // Explicit bounds replace the computed ones. A value above max gives an index past 99
            // and falls back to the last colour.
            if (setMin != null)
                min = setMin.Value;

            if (setMax != null)
                max = setMax.Value;

            var range = max - min;

            if (min > 0)
                range = max - min;

            foreach (var value in values)
            {
                double val = (double)value;
                double count = 0;
                double p = val;

                Color c = Colors.Transparent;

                if (!val.IsNaN())
                {
                    if (val.IsNaN())
                        p = 0;

                    // A zero range, from equal values or no usable values, leaves count at 0, so
                    // every value gets colours[0].
                    if (range != 0)
                        count = Math.Abs(p - min) / range;

                    // Example: min 10, max 30, value 20 gives count 0.5, and Math.Round(49.5)
                    // rounds to even, giving index 50.
                    var index = (int)Math.Round(count * 99);

                    if (double.IsInfinity(value))
                    {
                        c = Colors.Transparent;
                    }
                    else
                        if (index >= colors.Length)
                            c = colors[colors.Length - 1];
                        else
                            if (index < 0)
                                c = colors[0];
                            else
                                c = colors[index];
                }
                // Exactly one brush is added per input value, with NaN and infinities given
                // Transparent. The result therefore matches values in length and order.
                result.Add(new SolidColorBrush(c));
            }

            return result.ToArray();
        }
    }
}
