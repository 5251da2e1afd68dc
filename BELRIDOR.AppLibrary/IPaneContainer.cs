/*
 * Contract for a node in a docking pane tree. Each container holds a Pane, knows its parent, and
 * lists nested containers and panes. It can add, remove, replace, update or bring to front a child
 * container, and it keeps dock history as nullable PaneDockStyle values. ISupportInitialize adds
 * BeginInit/EndInit, and IsFocusAware adds SelectPrimary.
 */
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;

namespace BELRIDOR.AppLibrary
{
  public interface IPaneContainer : ISupportInitialize, IsFocusAware
  {
    bool IsPinned { get; }
    bool IsFloating { get; }
    bool IsRoot { get; }

    bool IsDockable { get; set; }
    bool EnableClose { get; set; }
    int WithinReconfigure { get; set; }
    PaneDockStyle? LastDock { get; set; }
    PaneDockStyle? LastNonFloatingDock { get; }
    PaneDockStyle? LastNonPinnedDock { get; }
    PaneDockStyle? LastStandardDock { get; }
    PaneContainerStyle ContainerStyle { get; set; }
    PaneDockStyle UseDock { get; }

    Pane Pane { get; set; }

    UIElement Selector { get; set; }

    IPaneContainer ParentContainer { get; set; }
    IEnumerable<Pane> Subpanes { get; }
    IEnumerable<IPaneContainer> AllPaneContainers { get; }
    IEnumerable<IPaneContainer> PaneContainers { get; }

    PaneDock PaneDock { get; set; }

    Rect? GetLastVisibleSize();

    /// <summary>
    /// specific defaults to null, taken from the type the call goes through.
    /// </summary>
    PaneContainer AddPane(IPaneContainer pane, PaneDockStyle? specific = null);
    void RemovePane(IPaneContainer pane);
    void ReplacePane(IPaneContainer oldpane, IPaneContainer newpane);

    void UpdateUI(IPaneContainer pane);
    void BringToFront(IPaneContainer pane);

    void Hide();
  }
}
