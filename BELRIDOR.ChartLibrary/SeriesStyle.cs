using System.Windows;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.ChartLibrary
{
    /// <summary>
    /// Представляет стиль для серии графиков
    /// </summary>
    public class SeriesStyle : DependencyObject
    {
        /// <summary>
        /// Список параметров для штриховых линий
        /// </summary>
        public double[] LineDashPattern { get; set; }

        /// <summary>
        /// Цвет линии
        /// </summary>
        public Color? LineStrokeColor { get;  set; }

        /// <summary>
        /// Диаметр точек в линии
        /// </summary>
        public double? LineDotSize { get;  set; }

        /// <summary>
        /// Толщина линии
        /// </summary>
        public double? LineThickness { get; set; }
    }
}
