/*
 * Feeds the properties pane: it reports whether selection or document properties exist and loads
 * either kind of page into a given PropertiesPane.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
  public interface IPropertiesPaneSource : ICommandResponder
  {
    int SelectionForPropertiesChangeCount { get; set; }

    bool HasProperties { get; }

    bool HasDocumentProperties { get; }

    object SelectionForProperties { get; }

    void LoadDocumentPropertyPages(PropertiesPane pane);

    void LoadSelectionPropertyPages(PropertiesPane pane);

    /// <summary>
    /// Parent, IsVisible, IsKeyboardFocusWithin and IsDescendantOf match public members of WPF
    /// FrameworkElement, so such an element already satisfies them.
    /// </summary>
    DependencyObject Parent { get; }

    // the dependency property IsVisible
    //
    bool IsVisible { get; }

    // the dependency property IsKeyboardFocusWithin
    //
    bool IsKeyboardFocusWithin { get; }

    bool IsDescendantOf(DependencyObject obj);
  }
}
