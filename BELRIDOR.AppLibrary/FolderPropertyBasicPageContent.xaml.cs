/*
 * Code-behind whose constructor only builds the control's XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
  /// <summary>
  /// Interaction logic for FolderPropertyBasicPageContent.xaml
  /// </summary>
  public partial class FolderPropertyBasicPageContent : UserControl
  {
    public FolderPropertyBasicPageContent()
    {
      InitializeComponent();
    }
  }
}
