// Stand-in for the WPF Toolkit's System.Windows.Controls.DataVisualization.Toolkit assembly
// (System.Windows.Controls.DataVisualization.Title): only what BELRIDOR's callers use.
using System.Windows.Controls;

namespace System.Windows.Controls.DataVisualization
{
    /// <summary>The title of a chart (a chart's TitleStyle targets it).</summary>
    public class Title : ContentControl
    {
    }
}
