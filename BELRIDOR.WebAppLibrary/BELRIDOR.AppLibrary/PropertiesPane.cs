using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
  /// <summary>
  /// Show a list of properties.
  /// </summary>
  public class PropertiesPane : Pane
  {
    #region Constructor
    /// <summary>
    /// Adds nothing beyond Pane.
    /// </summary>
    public PropertiesPane()
    {
    }
    #endregion

  }

} 
