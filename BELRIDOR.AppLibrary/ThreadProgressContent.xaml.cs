using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
  /// <summary>
  /// Interaction logic for ThreadProgressContent.xaml
  /// </summary>
  public partial class ThreadProgressContent : UserControl
  {
    public ThreadProgressContent()
    {
      // Loads the XAML-defined controls; named elements are unavailable before this runs.
      InitializeComponent();
    }
  }
}
