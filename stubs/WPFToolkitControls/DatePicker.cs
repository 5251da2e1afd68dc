// Stand-in for the WPF Toolkit's WPFToolkit assembly (Microsoft.Windows.Controls): only the
// DatePicker that BELRIDOR's CustomDatePicker derives from. WPF 4 holds the same control as
// System.Windows.Controls.DatePicker, and this stand-in hands on to it.
namespace Microsoft.Windows.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
