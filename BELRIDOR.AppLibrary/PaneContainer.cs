/*
 * Arranges docked panes as a tree: each PaneContainer either shows one Pane directly or lays out
 * its child containers as a grid with splitters, a tab control or an accordion. Which host is used
 * comes from ContainerStyle, and for the Auto styles also from the current aspect ratio and dock
 * side. Every change to the tree (AddPane, RemovePane, ReplacePane, or setting Pane or
 * ContainerStyle) edits the ordered _mSubcontainers list and the ParentContainer links, then calls
 * Reconfigure, which detaches all visual children and rebuilds them. The WithinReconfigure counter
 * marks batches of such changes; while it is raised, selection handlers and selection restoring
 * are skipped. Layout is saved and restored through ToElement/FromElement XML and through
 * per-container PersistentSettings, and the pin, float, style and dockable commands are answered
 * here by calling into PaneDock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
  {
  /// <summary>
  /// A container is expected to use either _mPane or _mSubcontainers. Once _mPane is set,
  /// Reconfigure returns early and child containers are not displayed.
  /// </summary>
  public class PaneContainer : DockPanel, IPaneContainer, ISupportInitialize, IsFocusAware, ICommandResponder
    {
    /// <summary>
    /// EnableClose defaults to true, so the pin, float and dockable command handlers are active
    /// until a caller turns them off. InitializeComponent is virtual, so an override runs here,
    /// before any derived constructor body.
    /// </summary>
    public PaneContainer()
      {
      EnableClose = true;
      InitializeComponent();
      }

    public PaneDock PaneDock { get; set; }

    /// <summary>
    /// Lazy depth-first pre-order walk: this container first, then each child's whole subtree in
    /// list order. Because it enumerates the List directly, adding or removing children while the
    /// sequence is being consumed makes the enumerator throw.
    /// </summary>
    public IEnumerable<IPaneContainer> AllPaneContainers
      {
      get
        {
        yield return this;
        foreach (var pc in _mSubcontainers)
          foreach (var pc2 in pc.AllPaneContainers)
            yield return pc2;
        }
      }

    #region PaneContainerStyle

    private PaneContainerStyle _mContainerStyle;

    /// <summary>
    /// The setter always calls Reconfigure, even when the value is unchanged, so each assignment
    /// rebuilds the visual children. During FromElement the rebuild still happens, but selection
    /// restoring is skipped because WithinReconfigure is raised.
    /// </summary>
    public PaneContainerStyle ContainerStyle
      {
      set
        {
        _mContainerStyle = value;
        Reconfigure();
        }
      get
        {
        return _mContainerStyle;
        }
      }

    /// <summary>
    /// True only for the three splitter styles. AutoAccordion is not included, which matters in
    /// AddPane and RemovePane, where this property decides whether a container is merged or
    /// collapsed.
    /// </summary>
    public bool HasSplitterStyle
      {
      get
        {
        return (ContainerStyle == PaneContainerStyle.AutoSplitter || ContainerStyle == PaneContainerStyle.VerticalSplitter || ContainerStyle == PaneContainerStyle.HorizontalSplitter);
        }
      }

    #endregion PaneContainerStyle

    #region SubContainers
    /// <summary>
    /// Ordered child containers. The order is the visual order: columns left to right, rows top to
    /// bottom, and tab or accordion item order. Most code casts entries to PaneContainer, so other
    /// IPaneContainer implementations would throw there.
    /// </summary>
    private List<IPaneContainer> _mSubcontainers = new List<IPaneContainer>();

    public IEnumerable<IPaneContainer> PaneContainers
      {
      get
        {
        return _mSubcontainers;
        }
      }

    public PinnedTabTargetPanel PinnedTabTargetPanel
      {
      get
        {
        return this.FindVisualAncestor<PinnedTabTargetPanel>();
        }
      }


    /// <summary>
    /// Follows ParentContainer links upward and returns the last node that has no parent. For a
    /// chain A→B→C, asking C returns A. A container with no parent returns itself because the loop
    /// never runs.
    /// </summary>
    public IPaneContainer RootContainer
      {
      get
        {
        for (IPaneContainer pc = ParentContainer; pc != null; pc = pc.ParentContainer)
          {
          if (pc.ParentContainer == null)
            return pc;
          }
        return this;
        }
      }

    /// <summary>
    /// Returns null when this container's Selector marks it as root, or when any ancestor does. If
    /// the tree's root is a PinnedTabControl, that control is returned. Otherwise the loop returns
    /// the topmost ancestor, and it returns this only when there is no parent at all. IsRoot
    /// depends on Selector, not on having no parent.
    /// </summary>
    public IPaneContainer TopMostNonRootContainer
      {
      get
        {
        if (IsRoot)
          return null;

        if (RootContainer is PinnedTabControl)
          return RootContainer;

        for (IPaneContainer pc = ParentContainer; pc != null; pc = pc.ParentContainer)
          {
          if (pc.IsRoot)
            return null;
          if (pc.ParentContainer == null)
            return pc;
          }
        return this;
        }
      }


    /// <summary>
    /// The three layout hosts are created once and reused for every rebuild. ClearChildren only
    /// empties them, so the selection handlers attached in InitializeComponent stay connected.
    /// </summary>
    private Accordion _mAccordion = new Accordion();
    private Grid _mSplitter = new Grid();
    private TabControl _mTabControl = new TabControl();

    /// <summary>
    /// Wires the host selection events and installs an empty context menu. The menu is filled on
    /// first opening by OnContextMenuOpening.
    /// </summary>
    protected virtual void InitializeComponent()
      {
      _mTabControl.Padding = new Thickness(0);
      _mTabControl.SelectionChanged += new SelectionChangedEventHandler(_mTabControl_SelectionChanged);
      _mAccordion.SelectionChanged += new SelectionChangedEventHandler(_mAccordion_SelectionChanged);
      this.ContextMenu = new CustomContextMenu();
      }

    /// <summary>
    /// The menu is built only while it has no items, so BuildContextMenu runs once and later
    /// openings reuse the same items.
    /// </summary>
    protected override void OnContextMenuOpening(ContextMenuEventArgs e)
      {
      if (this.ContextMenu != null && this.ContextMenu.Items.Count == 0)
        {
        this.ContextMenu.Items.Clear();
        BuildContextMenu(ContextMenu);
        }
      }

    /// <summary>
    /// A rebuild adds and removes items and changes the selection, so this event is ignored while a
    /// batch is open. Otherwise focus moves to the pane of the newly selected child through
    /// SelectPrimary.
    /// </summary>
    void _mAccordion_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
      if (WithinReconfigure != 0)
        return;
      AccordionItem ai = _mAccordion.Selected;
      if (ai != null && ai.Panel is PaneContainer)
        (ai.Panel as PaneContainer).SelectPrimary();
      }

    /// <summary>
    /// Returns early while WithinReconfigure is raised, so the selection changes that
    /// ReconfigureAsTab causes are ignored.
    /// </summary>
    void _mTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
      if (WithinReconfigure != 0)
        return;
      object o = sender;
      var tc = _mTabControl;
      }

    /// <summary>
    /// Records each child's current size in StoredWidth/StoredHeight before detaching it, so the
    /// next splitter layout can reuse that size through LoadStarWidth/LoadStarHeight. A WPF element
    /// can have only one parent, so each child is removed from whichever Panel or ContentControl
    /// holds it before it can be re-hosted. Selector is cleared because the rebuild assigns a new
    /// one.
    /// </summary>
    private void ClearChildren()
      {
      foreach (PaneContainer pc in _mSubcontainers)
        {
        pc.StoreSize();
        pc.Selector = null;
        if (pc.Parent is Panel)
          (pc.Parent as Panel).Children.Remove(pc);
        else if (pc.Parent is ContentControl)
          (pc.Parent as ContentControl).Content = null;
        }
      _mAccordion.Clear();
      _mSplitter.Children.Clear();
      _mTabControl.Items.Clear();
      this.Children.Clear();
      }

    /// <summary>
    /// A container holding a pane shows only that pane. If the pane has been detached, reassigning
    /// it goes through the Pane setter, which adds it back and calls Reconfigure again. On that
    /// second call Parent is no longer null, so the method returns at once.
    /// </summary>
    internal void Reconfigure()
      {
      if (_mPane != null)
        {
        if (_mPane.Parent == null)
          Pane = _mPane;
        return;
        }
      // Captured before ClearChildren, which empties the hosts and so loses the current selection.
      var psel = SelectedContainer;
      int c = _mSubcontainers.Count;
      ClearChildren();
      if (c == 0)
        return;
      // A splitter with one child skips the grid and hosts the child directly, full size, with no
      // GridSplitter.
      if (c == 1 && HasSplitterStyle)
        {
        this.Children.Add((UIElement)_mSubcontainers[0]);
        return;
        }
      // _mUsedStyle is saved so OnRenderSizeChanged can rebuild when a resize changes the computed
      // style. The early-return paths above leave it unchanged.
      _mUsedStyle = ComputeStyle();
      switch (_mUsedStyle)
        {
        case PaneContainerStyle.Accordion:
          ReconfigureAsAccordion();
          break;
        case PaneContainerStyle.Mdi:
        case PaneContainerStyle.Tab:
        case PaneContainerStyle.BottomTab:
        case PaneContainerStyle.LeftTab:
        case PaneContainerStyle.RightTab:
          ReconfigureAsTab();
          break;
        case PaneContainerStyle.AutoSplitter:
        case PaneContainerStyle.VerticalSplitter:
        case PaneContainerStyle.HorizontalSplitter:
        case PaneContainerStyle.AutoAccordion:
        default:
          ReconfigureAsSplitter();
          break;
        }

      // The selection is restored only outside a batch. If the previously selected child has been
      // detached (ParentContainer null), a tab or accordion host falls back to its first child. A
      // splitter host has no selection, so nothing is set.
      if (WithinReconfigure == 0)
        {
        if (psel == null || psel.ParentContainer == null)
          {
          if ((SelectedControl == _mAccordion || SelectedControl == _mTabControl) && _mSubcontainers.Count > 0)
            SelectedContainer = (PaneContainer)_mSubcontainers[0];
          }
        else
          SelectedContainer = psel;
        }
      }

    /// <summary>
    /// Gives each child an AccordionItem as its Selector, and a close request on that item ends up
    /// in item_CloseItem. Only children that hold a Pane get a title, a panel and an icon; other
    /// children get a bare item.
    /// </summary>
    protected void ReconfigureAsAccordion()
      {
      int c = _mSubcontainers.Count;

      this.Children.Add(_mAccordion);
      Custom.BeginLoad(_mAccordion);
      AccordionItem ai;
      foreach (PaneContainer pc in _mSubcontainers)
        {
        ai = new AccordionItem();
        pc.Selector = ai;
        ai.CloseItem += new RoutedEventHandler(item_CloseItem);
        if (pc.Pane != null)
          {
          pc.Pane.HeaderVisibility = Visibility.Visible;
          ai.Content = pc.Pane.Title;
          ai.Panel = pc;
          if (pc.Pane.Command != null)
            ai.Icon = pc.Pane.Command.GetImage();
          }
        _mAccordion.Add(ai);
        }

      Custom.EndLoad(_mAccordion);
      _mAccordion.Reconfigure();
      }

    /// <summary>
    /// A size of zero, meaning not laid out yet, is treated as 100×100. That is square, so it fails
    /// the 1.3 ratio test. For AutoAccordion both ratio branches return the same values, so only
    /// the dock decides: Top or Bottom gives Tab, anything else gives Accordion. For AutoSplitter,
    /// 800×400 gives VerticalSplitter (800 &gt; 520, side-by-side columns), while 400×400 gives
    /// HorizontalSplitter (rows). All other styles are returned unchanged.
    /// </summary>
    protected PaneContainerStyle ComputeStyle()
      {
      double h = ActualHeight;
      double w = ActualWidth;
      if (h == 0)
        h = 100;
      if (w == 0)
        w = 100;
      if (ContainerStyle == PaneContainerStyle.AutoAccordion)
        {
        PaneDockStyle dock = DesiredDock;
        if (w > (h * 1.3))
          {
          if (dock == PaneDockStyle.Bottom || dock == PaneDockStyle.Top)
            return PaneContainerStyle.Tab;
          else
            return PaneContainerStyle.Accordion;
          }
        else
          {
          if (dock == PaneDockStyle.Bottom || dock == PaneDockStyle.Top)
            return PaneContainerStyle.Tab;
          else
            return PaneContainerStyle.Accordion;
          }
        }
      if (ContainerStyle == PaneContainerStyle.AutoSplitter)
        {
        if (w > (h * 1.3))
          return PaneContainerStyle.VerticalSplitter;
        else
          return PaneContainerStyle.HorizontalSplitter;
        }
      else
        {
        return ContainerStyle;
        }
      }

    /// <summary>
    /// Builds a Grid with one track per child and a 5-pixel GridSplitter track between neighbours.
    /// i counts children and j counts grid tracks, so three children fill five tracks: child,
    /// splitter, child, splitter, child. When the container has no size yet, the total is taken as
    /// the sum of the children's saved star sizes, each defaulting to 100.
    /// </summary>
    protected void ReconfigureAsSplitter()
      {
      int c = _mSubcontainers.Count;
      this.Children.Add(_mSplitter);
      
      _mSplitter.RowDefinitions.Clear();
      _mSplitter.ColumnDefinitions.Clear();
      int i, j;
      i = j = 0;
      double h = this.ActualHeight;
      double w = this.ActualWidth;
      if (h == 0)
        {
        foreach (PaneContainer pc in _mSubcontainers)
          h += pc.LoadStarHeight(100).Value;
        }
      if (w == 0)
        {
        foreach (PaneContainer pc in _mSubcontainers)
          w += pc.LoadStarWidth(100).Value;
        }

      // Any computed style other than VerticalSplitter produces rows. That includes
      // HorizontalSplitter and any explicit non-splitter style that reaches this method.
      PaneContainerStyle cs = ComputeStyle();

        if(cs == PaneContainerStyle.VerticalSplitter)
        {
      foreach (PaneContainer pc in _mSubcontainers)
        {

          if(pc.Pane != null)
            {
            pc.Pane.HeaderVisibility = Visibility.Visible;
            }

        ColumnDefinition cd;
        cd = new ColumnDefinition();
        // The default share is an even split. With w = 900 and c = 3, a child with no stored
        // width, no DesiredDockSize and no saved visible size gets 300*.
        cd.Width = pc.LoadStarWidth(w / c);
        // A child docked Left or Right keeps the same number but as fixed pixels. A stored width
        // of 250 becomes 250 px, so side panes keep their width while the star columns absorb
        // window resizes.
        if (pc.UseDock == PaneDockStyle.Right || pc.UseDock == PaneDockStyle.Left)
          cd.Width = new GridLength(cd.Width.Value, GridUnitType.Pixel);
        _mSplitter.ColumnDefinitions.Add(cd);

        _mSplitter.Children.Add(pc);
        Grid.SetColumn(pc, j++);

        // Adds the splitter only between children, never after the last one.
        if (i < c - 1)
          {
          cd = new ColumnDefinition();
          cd.Width = new GridLength(5, GridUnitType.Pixel);
          _mSplitter.ColumnDefinitions.Add(cd);

          GridSplitter gr = new GridSplitter();
          gr.Width = 5;
          gr.VerticalAlignment = VerticalAlignment.Stretch;
          gr.HorizontalAlignment = HorizontalAlignment.Stretch;
          _mSplitter.Children.Add(gr);
          Grid.SetColumn(gr, j++);
          }
        i++;
        }
      }
      else
        {
      foreach (PaneContainer pc in _mSubcontainers)
        {
          if(pc.Pane != null)
            {
            pc.Pane.HeaderVisibility = Visibility.Visible;
            }

        RowDefinition rd;

        rd = new RowDefinition();
        // Rows follow the same rules as columns. Each row gets its star share, and children docked
        // Top or Bottom are switched to fixed pixel heights.
        rd.Height = pc.LoadStarHeight(h / c);
        _mSplitter.RowDefinitions.Add(rd);
        if (pc.UseDock == PaneDockStyle.Top || pc.UseDock == PaneDockStyle.Bottom)
          rd.Height = new GridLength(rd.Height.Value, GridUnitType.Pixel);

        _mSplitter.Children.Add(pc);
        Grid.SetRow(pc, j++);

        if (i < c - 1)
          {
          rd = new RowDefinition();
          rd.Height = new GridLength(5, GridUnitType.Pixel);
          _mSplitter.RowDefinitions.Add(rd);

          GridSplitter gr = new GridSplitter();
          gr.Height = 5;
          gr.VerticalAlignment = VerticalAlignment.Stretch;
          gr.HorizontalAlignment = HorizontalAlignment.Stretch;
          _mSplitter.Children.Add(gr);
          Grid.SetRow(gr, j++);
          }
        i++;
        }
      }
      }

    /// <summary>
    /// Tab strip placement comes from the declared ContainerStyle, not the computed one. So an
    /// AutoAccordion container that computed to Tab puts its tabs at the bottom. A pane's own
    /// header is hidden only with a top strip and when EnableHeaderWhenTab is false, because the
    /// tab already shows the title.
    /// </summary>
    protected void ReconfigureAsTab()
      {
      int c = _mSubcontainers.Count;

      this.Children.Add(_mTabControl);

      if (_mContainerStyle == PaneContainerStyle.BottomTab || _mContainerStyle == PaneContainerStyle.AutoAccordion)
        _mTabControl.TabStripPlacement = Dock.Bottom;
      else if (_mContainerStyle == PaneContainerStyle.LeftTab)
        _mTabControl.TabStripPlacement = Dock.Left;
      else if (_mContainerStyle == PaneContainerStyle.RightTab)
        _mTabControl.TabStripPlacement = Dock.Right;
      else if (_mContainerStyle == PaneContainerStyle.Tab)
        _mTabControl.TabStripPlacement = Dock.Top;
      else if (_mContainerStyle == PaneContainerStyle.Mdi)
        _mTabControl.TabStripPlacement = Dock.Top;

      MdiTabItem ti;
      foreach (PaneContainer pc in _mSubcontainers)
        {
        ti = new MdiTabItem();
        if (pc.Pane != null)
          {
          ti.ImageSource = pc.Pane.ImageSource;
          ti.Header = pc.Pane.Title;
          
            if(pc.Pane.EnableHeaderWhenTab)
            {
              pc.Pane.HeaderVisibility = Visibility.Visible;
            }
            else if(_mTabControl.TabStripPlacement == Dock.Top)
            {
              pc.Pane.HeaderVisibility =  Visibility.Collapsed;
            }
            else
            {
              pc.Pane.HeaderVisibility =  Visibility.Visible;
            }
          }
        // Each tab item shares its child's context menu and hosts the child in its own DockPanel.
        // Owner links the item back to the child, which SelectedContainer and item_CloseTab rely
        // on.
        ti.ContextMenu = pc.ContextMenu;
        ti.DockPanel.Children.Add(pc);
        pc.Selector = ti;
        ti.Owner = pc;
        ti.CloseTab += new RoutedEventHandler(item_CloseTab);
        _mTabControl.Items.Add(ti);
        }
      }

    /// <summary>
    /// For a container without a pane, RegistryRoot is derived from this text, so changing the
    /// format changes that container's settings key. Example: a splitter whose children hold panes
    /// "A" and "B" yields "A B", then a space, then the style passed through Paren. With no content
    /// at all the text starts as "_root_".
    /// </summary>
    public override string ToString()
      {
      string s = "";
      if (_mPane != null)
        {
        s += _mPane.Name;
        if (s == "")
          s += _mPane.ToString();
        }
      if (PaneName != null)
        {
        if (s != "")
          s += " ";
        s += "unloaded: " + PaneName;
        }
      foreach (var pc in _mSubcontainers)
        {
        if (s != "")
          s += " ";
        if (pc.Pane != null)
          s += pc.Pane.Name;
        else
          s += pc.ToString();
        }
      if (s == "")
        s = "_root_";
      s += " " + ContainerStyle.ToString().Paren();
      return s;
      }

    /// <summary>
    /// Only asks the pane to begin closing. The container is not removed from the tree here.
    /// </summary>
    void item_CloseItem(object sender, RoutedEventArgs e)
      {
      AccordionItem ai = (AccordionItem)e.Source;
      PaneContainer pc = (PaneContainer)ai.Panel;
      if (pc != null && pc.Pane != null)
        pc.Pane.BeginClose();
      }

    /// <summary>
    /// Same as item_CloseItem, but for tab items; the child is found through the tab item's Owner.
    /// </summary>
    void item_CloseTab(object sender, RoutedEventArgs e)
      {
      MdiTabItem ti = (MdiTabItem)e.Source;
      if (ti.Owner.Pane != null)
        ti.Owner.Pane.BeginClose();
      }

    /// <summary>
    /// Rebuilds only when a resize changes the computed style, for example an AutoSplitter crossing
    /// the 1.3 width-to-height ratio. After a rebuild the new screen bounds are saved.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
      {
      base.OnRenderSizeChanged(sizeInfo);
      PaneContainerStyle ps = ComputeStyle();
      if (ps != _mUsedStyle)
        {
        Reconfigure();
        SetLastVisibleSize();
        }
      }

    #endregion

    #region IPaneContainer Members

    #region Miscellaneous Properties

    /// <summary>
    /// Uses the pane's key when there is a pane. Otherwise the key comes from ToString, so it
    /// depends on the child panes' names and the style.
    /// </summary>
    public string RegistryRoot
      {
      get
        {
        if (this.Pane != null)
          return this.Pane.RegistryRoot;
        return this.ToString().ToIdentifier();
        }
      }

    /// <summary>
    /// Created on first access and then cached, so the key is fixed at that moment. Later changes
    /// to the children or the style do not move the settings.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PersistentSettings Settings
      {
      get
        {
        if (_mSettings == null)
          {
          _mSettings = new PersistentSettings(PersistentSettings.Shared, RegistryRoot);
          }
        return _mSettings;
        }
      }



    public bool EnableClose { get; set; }

    /// <summary>
    /// A counter rather than a flag, so nested batches balance: FromElement raises it on every
    /// level of the recursion. Callers must pair each increment with a decrement, or selection
    /// handling stays off.
    /// </summary>
    public int WithinReconfigure { get; set; }

    public string PaneName { get; set; }

    public string PaneCommandName { get; set; }

    public double? StoredWidth { get; set; }

    public double? StoredHeight { get; set; }

    /// <summary>
    /// The element that represents this container inside its parent's host or window.
    /// AccordionItem, MdiTabItem, PinnedTabItem, Expander, FloatingPane and PaneDockRootContainer
    /// are the types this code checks for. IsRoot and BringToFront depend on it.
    /// </summary>
    public UIElement Selector { get; set; }

    /// <summary>
    /// A pane's DesiredDock takes precedence. The stored field matters only for a container without
    /// a pane, such as the wrapper that AddPane creates.
    /// </summary>
    public PaneDockStyle DesiredDock
      {
      get
        {
        if (this.Pane != null)
          return this.Pane.DesiredDock;
        return _mDesiredDock;
        }
      set
        {
        _mDesiredDock = value;
        }
      }

    /// <summary>
    /// Saved in Settings under "IsDockable" and defaults to true when never set.
    /// </summary>
    public bool IsDockable
      {
      get
        {
        if (Settings.GetBool("IsDockable", true))
          return true;
        return false;
        }
      set
        {
        Settings.Set("IsDockable", value);
        }
      }

    /// <summary>
    /// A container counts as floating when the window hosting it is a FloatingPane.
    /// </summary>
    public bool IsFloating
      {
      get
        {
        var win = Window.GetWindow(this);
        return win is FloatingPane;
        }
      }

    public bool IsPinned
      {
      get
        {
        return RootContainer is PinnedTabControl;
        }
      }

    public bool IsRoot
      {
      get
        {
        return Selector is PaneDockRootContainer;
        }
      }

    /// <summary>
    /// One assignment can update up to four keys. Left sets LastNonFloatingDock, LastNonPinnedDock,
    /// LastStandardDock and LastDock. Floating skips LastNonFloatingDock and LastStandardDock.
    /// PinnedLeft sets only LastNonFloatingDock and LastDock. A null value updates only the
    /// LastDock key.
    /// </summary>
    public PaneDockStyle? LastDock
      {
      get
        {
        return Settings.TryGetEnum<PaneDockStyle>("LastDock");
        }
      set
        {
        if (value.HasValue && value.Value != PaneDockStyle.Floating)
          Settings.Set("LastNonFloatingDock", value.GetStringValue());
        if (value.HasValue && value.Value != PaneDockStyle.PinnedBottom && value.Value != PaneDockStyle.PinnedTop && value.Value != PaneDockStyle.PinnedLeft && value.Value != PaneDockStyle.PinnedRight)
          Settings.Set("LastNonPinnedDock", value.GetStringValue());
        if (value.HasValue && (value.Value == PaneDockStyle.Left || value.Value == PaneDockStyle.Top || value.Value == PaneDockStyle.Bottom || value.Value == PaneDockStyle.Right))
          Settings.Set("LastStandardDock", value.GetStringValue());
        Settings.Set("LastDock", value.GetStringValue());
        }
      }

    public PaneDockStyle? LastNonFloatingDock
      {
      get
        {
        return Settings.TryGetEnum<PaneDockStyle>("LastNonFloatingDock");
        }
      }

    public PaneDockStyle? LastNonPinnedDock
      {
      get
        {
        return Settings.TryGetEnum<PaneDockStyle>("LastNonPinnedDock");
        }
      }

    public PaneDockStyle? LastStandardDock
      {
      get
        {
        return Settings.TryGetEnum<PaneDockStyle>("LastStandardDock");
        }
      }

    /// <summary>
    /// The last recorded dock takes precedence over DesiredDock. A recorded Filled, or no record at
    /// all, falls back to DesiredDock. So LastDock = Right with DesiredDock = Bottom gives Right.
    /// </summary>
    public PaneDockStyle UseDock
      {
      get
        {
        var last = LastDock;
        if (last.HasValue && last.Value != PaneDockStyle.Filled)
          return last.Value;
        return DesiredDock;
        }
      }

    #endregion

    #region XElement methods
    /// <summary>
    /// Reads one saved node and its subtree. The counter is raised so that the ContainerStyle
    /// setter and nested calls skip selection restoring. Child containers are created recursively
    /// and appended straight to the list, bypassing AddPane's placement rules, so the saved order
    /// is kept. The final Reconfigure runs after the decrement, so selection restoring can run for
    /// this container once its children are loaded. LastDock is applied only when the attribute is
    /// present, so an absent value leaves the saved setting alone.
    /// </summary>
    public void FromElement(XElement root)
      {
      WithinReconfigure++;
      ContainerStyle = root.GetEnum<PaneContainerStyle>("ContainerStyle");
      if (root.GetString("LastDock") != null)
        LastDock = root.GetEnum<PaneDockStyle>("LastDock");
      IsDockable = root.GetBool("IsDockable", IsDockable);

      PaneName = root.GetString("PaneName", PaneName);
      PaneCommandName = root.GetString("PaneCommandName", PaneCommandName);
      this.StoredWidth = root.GetNullableDouble("Width");
      this.StoredHeight = root.GetNullableDouble("Height");
      foreach (XElement xe in root.Elements("PaneContainer"))
        {
        var pc = new PaneContainer();
        pc.ParentContainer = this;
        pc.PaneDock = this.PaneDock;
        pc.FromElement(xe);
        _mSubcontainers.Add(pc);
        }
      WithinReconfigure--;
      Reconfigure();
      }

    /// <summary>
    /// A container that never saved its own visible size asks its parent, and so on up the chain. A
    /// position that was never saved defaults to 0.
    /// </summary>
    public Rect? GetLastVisibleSize()
      {
      if (Settings.GetString("LastVisibleWidth") == null && ParentContainer != null)
        return ParentContainer.GetLastVisibleSize();
      double w = Settings.GetDouble("LastVisibleWidth", ActualWidth);
      double h = Settings.GetDouble("LastVisibleHeight", ActualWidth);
      double x = Settings.GetDouble("LastVisibleLeft", 0);
      double y = Settings.GetDouble("LastVisibleTop", 0);
      return new Rect(x, y, w, h);
      }

    /// <summary>
    /// Precedence for the height weight: StoredHeight, then the pane's DesiredDockSize, then the
    /// saved visible height, then def. The result is a star weight, so only proportions count:
    /// siblings at 300* and 600* split the height 1:2.
    /// </summary>
    public GridLength LoadStarHeight(double def)
      {
      if (StoredHeight == null)
        {
        Rect? r = GetLastVisibleSize();
        if (this.Pane != null && this.Pane.DesiredDockSize > 0.0)
          return new GridLength(this.Pane.DesiredDockSize, GridUnitType.Star);
          if (r != null && r.Value.Height > 0)
          return new GridLength(r.Value.Height, GridUnitType.Star);
        return new GridLength(def, GridUnitType.Star);
        }
      else
        {
        double d = StoredHeight.Value;
        return new GridLength(d, GridUnitType.Star);
        }
      }

    /// <summary>
    /// Same precedence as LoadStarHeight, but along the width. GetLastVisibleSize is only consulted
    /// when there is no positive DesiredDockSize.
    /// </summary>
    public GridLength LoadStarWidth(double def)
      {
      if (StoredWidth == null)
        {
        if (this.Pane != null && this.Pane.DesiredDockSize > 0.0)
          return new GridLength(this.Pane.DesiredDockSize, GridUnitType.Star);
        Rect? r = GetLastVisibleSize();
        if (r != null && r.Value.Width > 0)
          return new GridLength(r.Value.Width, GridUnitType.Star);
        return new GridLength(def, GridUnitType.Star);
        }
      else
        {
        double d = StoredWidth.Value;
        return new GridLength(d, GridUnitType.Star);
        }
      }

    /// <summary>
    /// PointToScreen needs the element to be loaded and attached to a visual tree, so the method
    /// returns early otherwise. Any exception is swallowed, and the previously saved bounds stay in
    /// Settings.
    /// </summary>
    public void SetLastVisibleSize()
      {
      if (!IsLoaded)
        return;
      if (this.VisualParent == null)
        return;
      try
        {
        Point p = PointToScreen(new Point(0, 0));
        Rect r = new Rect(p, new Size(this.ActualWidth, this.ActualHeight));
        Settings.Set("LastVisibleWidth", this.ActualWidth);
        Settings.Set("LastVisibleHeight", this.ActualHeight);
        Settings.Set("LastVisibleLeft", p.X);
        Settings.Set("LastVisibleTop", p.Y);
        }
      catch
        {
        }
      }

    /// <summary>
    /// Only positive sizes are kept, so a collapsed container that has not been laid out keeps the
    /// size it saved earlier.
    /// </summary>
    public void StoreSize()
      {
      if (ActualHeight > 0)
        StoredHeight = ActualHeight;
      if (ActualWidth > 0)
        StoredWidth = ActualWidth;
      }

    /// <summary>
    /// An Editor that is an MDI child returns null, and the parent skips nulls, so such editors are
    /// left out of the saved layout. Width and Height are the actual sizes; FromElement reads them
    /// back as StoredWidth/StoredHeight, which become star weights.
    /// </summary>
    public XElement ToElement()
      {
      var e = this.Pane as Editor;
      if (e != null && e.IsMdiChild)
        return null;
      XElement xe = new XElement("PaneContainer");
      xe.SetAttributeValue("ContainerStyle", ContainerStyle);
      xe.SetAttributeValue("LastDock", LastDock);
      xe.SetAttributeValue("IsDockable", IsDockable);
      xe.SetAttributeValue("Width", ActualWidth);
      xe.SetAttributeValue("Height", ActualHeight);
      if (this.Pane != null)
        {
        xe.SetAttributeValue("PaneName", this.Pane.Name);
        if (this.Pane.Command != null)
          xe.SetAttributeValue("PaneCommandName", this.Pane.Command.GetType().ToString());
        if (e != null && e.CurrentUrl != null)
          {
          xe.SetAttributeValue("Url", e.CurrentUrl);
          xe.SetAttributeValue("UrlOpenAs", e.CurrentUrl.OpenAs);
          }
        }
      foreach (var pc in _mSubcontainers)
        {
        var xec = ((PaneContainer)pc).ToElement();
        if (xec != null)
          xe.Add(xec);
        }
      return xe;
      }

    /// <summary>
    /// Fills the menu in groups: pin, float, container style, advanced, and a debug group only in
    /// debug mode. Each command is added with this container as its target.
    /// </summary>
    public void BuildContextMenu(ContextMenu menu)
      {
      new PaneTogglePinnedCommand().AddTo(menu, this);
      new PaneTogglePinnedGroupCommand().AddTo(menu, this);
      Command.AddSeparator(menu);
      new PaneToggleFloatingCommand().AddTo(menu, this);
      new PaneToggleFloatingGroupCommand().AddTo(menu, this);
      Command.AddSeparator(menu);
      new MenuPaneContainerStyleCommand().AddTo(menu, this);
      Command.AddSeparator(menu);
      new MenuMiscAdvancedCommand().AddTo(menu, this);
      if (GlobalVariables.IsInDebugMode)
        {
        Command.AddSeparator(menu);
        new MenuContextDebugCommand().AddTo(menu, this);
        }
      }

    #endregion

    #region Pane (canonical) 

    private Pane _mPane;
    /// <summary>
    /// Before adopting a pane that another PaneContainer holds, the setter releases it from that
    /// container by setting its Pane to null there, because a WPF element can have only one parent.
    /// The previous pane is removed from Children and unlinked first. Reconfigure runs at the end
    /// in every case.
    /// </summary>
    public Pane Pane
      {
      set
        {
        if (_mPane != null)
          {
          Children.Remove(_mPane);
          _mPane.PaneContainer = null;
          }
        _mPane = value;
        if (_mPane != null)
          {
          PaneContainer pcp = _mPane.Parent as PaneContainer;
          if (pcp != null)
            pcp.Pane = null;
          _mPane.PaneContainer = this;
          _mPane.HeaderVisibility = Visibility.Visible;
          Children.Add(_mPane);
          }
        Reconfigure();
        }
      get
        {
        return _mPane;
        }
      }


    IPaneContainer _mParentContainer;
    public IPaneContainer ParentContainer
      {
      set
        {
        _mParentContainer = value;
        }
      get
        {
        return _mParentContainer;
        }
      }

    /// <summary>
    /// Depth-first: this container's own pane first, then the panes of each child subtree in list
    /// order.
    /// </summary>
    public IEnumerable<Pane> Subpanes
      {
      get
        {
        if (_mPane != null)
          yield return _mPane;
        foreach (PaneContainer p in _mSubcontainers)
          foreach (var cp in p.Subpanes)
            yield return cp;
        }
      }


    /// <summary>
    /// Returns the container that now holds pc at this level. That is usually this, but it can be a
    /// new wrapper that has taken this container's place in its parent, so a caller holding this as
    /// a top-level node must use the returned value. The four checks below handle an explicit side
    /// that matches the splitter's direction: Bottom or Right appends pc as the last track, Top or
    /// Left inserts it as the first.
    /// </summary>
    public PaneContainer AddPane(IPaneContainer pc, PaneDockStyle? specific = null)
      {
      var p = pc.Pane;
      pc.PaneDock = this.PaneDock;
      if (specific.HasValue && specific.Value == PaneDockStyle.Bottom && ContainerStyle == PaneContainerStyle.HorizontalSplitter)
        {
        pc.ParentContainer = this;
        _mSubcontainers.Add(pc);
        this.Reconfigure();
        return this;
        }
      if (specific.HasValue && specific.Value == PaneDockStyle.Top && ContainerStyle == PaneContainerStyle.HorizontalSplitter)
        {
        pc.ParentContainer = this;
        _mSubcontainers.Insert(0, pc);
        this.Reconfigure();
        return this;
        }
      if (specific.HasValue && specific.Value == PaneDockStyle.Left && ContainerStyle == PaneContainerStyle.VerticalSplitter)
        {
        pc.ParentContainer = this;
        _mSubcontainers.Insert(0, pc);
        this.Reconfigure();
        return this;
        }
      if (specific.HasValue && specific.Value == PaneDockStyle.Right && ContainerStyle == PaneContainerStyle.VerticalSplitter)
        {
        pc.ParentContainer = this;
        _mSubcontainers.Add(pc);
        this.Reconfigure();
        return this;
        }

      // The placement rules below apply only to an initialized container outside a batch.
      // Otherwise pc is simply appended at the end of the method, which is how the wrapper below
      // adds its two children in a fixed order.
      if (this.IsInitialized && WithinReconfigure == 0)
        {
        // A document goes in as the first tab of an MDI container that has no pane of its own.
        if (this.Pane == null && ContainerStyle == PaneContainerStyle.Mdi && ((pc.UseDock == PaneDockStyle.Document) || (specific.HasValue && specific.Value == PaneDockStyle.Document)))
          {
          pc.ParentContainer = this;
          _mSubcontainers.Insert(0, pc);
          this.Reconfigure();
          return this;
          }

        // A Filled pane goes first into a non-splitter container that has no pane of its own,
        // becoming its first tab or accordion item.
        if (this.Pane == null && !HasSplitterStyle && ((pc.UseDock == PaneDockStyle.Filled) || (specific.HasValue && specific.Value == PaneDockStyle.Filled)))
          {
          pc.ParentContainer = this;
          _mSubcontainers.Insert(0, pc);
          this.Reconfigure();
          return this;
          }

       // Wrapping or merging happens only when this container already shows something, or is a
       // top-level container placed in the visual tree, and pc uses a concrete dock side.
       if ((this.Children.Count > 0 || (ParentContainer == null && this.Parent != null)) &&
          (pc.UseDock == PaneDockStyle.Bottom || pc.UseDock == PaneDockStyle.Top || pc.UseDock == PaneDockStyle.Left || pc.UseDock == PaneDockStyle.Right || pc.UseDock == PaneDockStyle.Filled || pc.UseDock == PaneDockStyle.Document))
          {
          bool desireMdi = pc.UseDock == PaneDockStyle.Document || pc.UseDock == PaneDockStyle.Filled;
          // some special cases where we want to combine this new container with a pre-existing splitter container
          if (!specific.HasValue && HasSplitterStyle && this.Pane == null)
            {
            // A document or filled pane added to an AutoSplitter is passed into the first child if
            // that child is also an AutoSplitter. Otherwise it becomes the new first child here.
            if (desireMdi && ContainerStyle == PaneContainerStyle.AutoSplitter)
              {
              if (_mSubcontainers.Count > 0)
                {
                PaneContainer pc0 = (PaneContainer)_mSubcontainers[0];
                if (pc0.ContainerStyle == PaneContainerStyle.AutoSplitter)
                  {
                  pc0.AddPane(pc, pc.UseDock);
                  return this;
                  }
                }
              pc.ParentContainer = this;
              _mSubcontainers.Insert(0, pc);
              this.Reconfigure();
              return this;
              }
            // For Left in a column splitter, the search starts at the first child. Each loop step
            // moves to the first child of the current node, while that node is a column splitter
            // or has exactly one child. The loop also stops right after stepping below a node that
            // holds a pane or is not splitter-styled. The node reached then gets pc: an MDI node
            // takes it only for documents or filled panes, a nested column splitter passes it to
            // its first child, and a pane-holding or tab/accordion node receives it as Filled. If
            // none of these fit, pc is prepended here.
            if (pc.UseDock == PaneDockStyle.Left && ContainerStyle == PaneContainerStyle.VerticalSplitter)
              {
              if (_mSubcontainers.Count == 0)
                {
                pc.ParentContainer = this;
                _mSubcontainers.Insert(0, pc);
                this.Reconfigure();
                return this;
                }
              PaneContainer pc0 = (PaneContainer)_mSubcontainers[0];
              if (pc0.ContainerStyle != PaneContainerStyle.Mdi)
                {
                while (pc0.ContainerStyle == PaneContainerStyle.VerticalSplitter || pc0.PaneContainers.Count() == 1)
                  {
                  IPaneContainer pc00 = (PaneContainer)pc0.PaneContainers.First();
                  var pcs = pc00.ContainerStyle;
                  if (pc0.Pane != null || !pc0.HasSplitterStyle)
                    {
                    pc0 = (PaneContainer)pc00;
                    break;
                    }
                  pc0 = (PaneContainer)pc00;
                  }
                }
              if (pc0.ContainerStyle == PaneContainerStyle.Mdi)
                {
                if (desireMdi)
                  {
                  pc0.AddPane(pc, pc.UseDock);
                  return this;
                  }
                }
              if (pc0.ContainerStyle == PaneContainerStyle.VerticalSplitter)
                {
                pc0 = (PaneContainer)pc0.PaneContainers.First();
                pc0.AddPane(pc, pc.UseDock);
                return this;
                }
              if (pc0.Pane != null || (!pc0.HasSplitterStyle && pc0.ContainerStyle != PaneContainerStyle.Mdi))
                {
                pc0.AddPane(pc, PaneDockStyle.Filled);
                return this;
                }
              pc.ParentContainer = this;
              _mSubcontainers.Insert(0, pc);
              this.Reconfigure();
              return this;
              }
            // Mirror of the Left case: the search starts at the last child, descends through last
            // children, and a new child is appended instead of prepended.
            if (pc.UseDock == PaneDockStyle.Right && ContainerStyle == PaneContainerStyle.VerticalSplitter)
              {
              if (_mSubcontainers.Count == 0)
                {
                pc.ParentContainer = this;
                _mSubcontainers.Add(pc);
                this.Reconfigure();
                return this;
                }
              PaneContainer pc0 = (PaneContainer)_mSubcontainers[_mSubcontainers.Count - 1];
              if (pc0.ContainerStyle != PaneContainerStyle.Mdi)
                {
                while (pc0.ContainerStyle == PaneContainerStyle.VerticalSplitter || pc0.PaneContainers.Count() == 1)
                  {
                  IPaneContainer pc00 = (PaneContainer)pc0.PaneContainers.Last();
                  var pcs = pc00.ContainerStyle;
                  if (pc0.Pane != null || !pc0.HasSplitterStyle)
                    {
                    pc0 = (PaneContainer)pc00;
                    break;
                    }
                  pc0 = (PaneContainer)pc00;
                  }
                }
              if (pc0.ContainerStyle == PaneContainerStyle.Mdi)
                {
                if (desireMdi)
                  {
                  pc0.AddPane(pc, pc.UseDock);
                  return this;
                  }
                }
              if (pc0.ContainerStyle == PaneContainerStyle.VerticalSplitter)
                {
                pc0 = (PaneContainer)pc0.PaneContainers.Last();
                pc0.AddPane(pc, pc.UseDock);
                return this;
                }
              if (pc0.Pane != null || (!pc0.HasSplitterStyle && pc0.ContainerStyle != PaneContainerStyle.Mdi))
                {
                pc0.AddPane(pc, PaneDockStyle.Filled);
                return this;
                }
              pc.ParentContainer = this;
              _mSubcontainers.Add(pc);
              this.Reconfigure();
              return this;
              }
            // The Top case in a row splitter follows the Left case, with row splitters in place of
            // column splitters. Unlike the Left and Right cases, there is no step into a nested
            // splitter's child.
            if (pc.UseDock == PaneDockStyle.Top && ContainerStyle == PaneContainerStyle.HorizontalSplitter)
              {
              if (_mSubcontainers.Count == 0)
                {
                pc.ParentContainer = this;
                _mSubcontainers.Insert(0, pc);
                this.Reconfigure();
                return this;
                }
              PaneContainer pc0 = (PaneContainer)_mSubcontainers[0];
              if (pc0.ContainerStyle != PaneContainerStyle.Mdi)
                {
                while (pc0.ContainerStyle == PaneContainerStyle.HorizontalSplitter || pc0.PaneContainers.Count() == 1)
                  {
                  IPaneContainer pc00 = (PaneContainer)pc0.PaneContainers.First();
                  var pcs = pc00.ContainerStyle;
                  if (pc0.Pane != null || !pc0.HasSplitterStyle)
                    {
                    pc0 = (PaneContainer)pc00;
                    break;
                    }
                  pc0 = (PaneContainer)pc00;
                  }
                }
              if (pc0.ContainerStyle == PaneContainerStyle.Mdi)
                {
                if (desireMdi)
                  {
                  pc0.AddPane(pc, pc.UseDock);
                  return this;
                  }
                }
              if (pc0.Pane != null || (!pc0.HasSplitterStyle && pc0.ContainerStyle != PaneContainerStyle.Mdi))
                {
                pc0.AddPane(pc, PaneDockStyle.Filled);
                return this;
                }
              pc.ParentContainer = this;
              _mSubcontainers.Insert(0, pc);
              this.Reconfigure();
              return this;
              }
            // Mirror of the Top case: the search uses last children, and a new child is appended.
            if (pc.UseDock == PaneDockStyle.Bottom && ContainerStyle == PaneContainerStyle.HorizontalSplitter)
              {
              if (_mSubcontainers.Count == 0)
                {
                pc.ParentContainer = this;
                _mSubcontainers.Add(pc);
                this.Reconfigure();
                return this;
                }
              PaneContainer pc0 = (PaneContainer)_mSubcontainers[_mSubcontainers.Count - 1];
              if (pc0.ContainerStyle != PaneContainerStyle.Mdi)
                {
                while (pc0.ContainerStyle == PaneContainerStyle.HorizontalSplitter || pc0.PaneContainers.Count() == 1)
                  {
                  IPaneContainer pc00 = (PaneContainer)pc0.PaneContainers.Last();
                  var pcs = pc00.ContainerStyle;
                  if (pc0.Pane != null || !pc0.HasSplitterStyle)
                    {
                    pc0 = (PaneContainer)pc00;
                    break;
                    }
                  pc0 = (PaneContainer)pc00;
                  }
                }
              if (pc0.ContainerStyle == PaneContainerStyle.Mdi)
                {
                if (desireMdi)
                  {
                  pc0.AddPane(pc, pc.UseDock);
                  return this;
                  }
                }
              if (pc0.Pane != null || (!pc0.HasSplitterStyle && pc0.ContainerStyle != PaneContainerStyle.Mdi))
                {
                pc0.AddPane(pc, PaneDockStyle.Filled);
                return this;
                }
              pc.ParentContainer = this;
              _mSubcontainers.Add(pc);
              this.Reconfigure();
              return this;
              }
            }
          // enclose both in a new container
          if (specific.HasValue && specific.Value != PaneDockStyle.Filled)
              pc.LastDock = specific.Value;
          // Wraps this container and pc in a new container pc2. If this has a parent, pc2 takes
          // this container's exact slot there through ReplacePane and inherits its stored size and
          // LastDock, so the surrounding layout keeps its geometry. EnableClose moves to the
          // wrapper, and this container gets true.
          PaneContainer pc2 = new PaneContainer();
          pc2.PaneDock = this.PaneDock;
          if (this.ParentContainer != null)
            {
            this.StoreSize();
            pc2.StoredWidth = this.StoredWidth;
            pc2.StoredHeight = this.StoredHeight;
            pc2.LastDock = this.LastDock;
            this.ParentContainer.ReplacePane(this, pc2);
            }
          pc2.WithinReconfigure++;
          pc2.EnableClose = this.EnableClose;
          this.EnableClose = true;
          pc2.DesiredDock = pc.UseDock;
          // Choosing the wrapper style: an explicit Document gives Mdi and an explicit Filled
          // gives AutoAccordion. When this container's pane wants the same side as pc, the two are
          // grouped as tabs on that side. Otherwise pc's side decides the style: Top/Bottom give
          // rows, Left/Right give columns.
          if (specific.HasValue && specific.Value == PaneDockStyle.Document)
            pc2.ContainerStyle = PaneContainerStyle.Mdi;
          else if (specific.HasValue && specific.Value == PaneDockStyle.Filled)
            pc2.ContainerStyle = PaneContainerStyle.AutoAccordion;
          else if (this._mPane != null && _mPane.DesiredDock == pc.UseDock)
            {
            if (p.DesiredDock == PaneDockStyle.Right)
              pc2.ContainerStyle = PaneContainerStyle.RightTab;
            else if (p.DesiredDock == PaneDockStyle.Left)
              pc2.ContainerStyle = PaneContainerStyle.LeftTab;
            else
              pc2.ContainerStyle = PaneContainerStyle.BottomTab;
            }
          else if (pc.UseDock == PaneDockStyle.Bottom || pc.UseDock == PaneDockStyle.Top)
            pc2.ContainerStyle = PaneContainerStyle.HorizontalSplitter;
          else if (pc.UseDock == PaneDockStyle.Left || pc.UseDock == PaneDockStyle.Right)
            pc2.ContainerStyle = PaneContainerStyle.VerticalSplitter;
          else if (pc.UseDock == PaneDockStyle.Document)
            pc2.ContainerStyle = PaneContainerStyle.Mdi;
          else if (pc.UseDock == PaneDockStyle.Filled)
            pc2.ContainerStyle = PaneContainerStyle.AutoAccordion;
          else
            pc2.ContainerStyle = PaneContainerStyle.AutoSplitter;
          // Both additions happen inside pc2's open batch, so each is a plain append. A pane
          // docked Top or Left is added first so it appears above or to the left; any other side
          // goes after this container.
          if (pc.UseDock == PaneDockStyle.Top)
          {
            pc2.AddPane(pc, null);
            pc2.AddPane(this, null);
          }
        else if(pc.UseDock == PaneDockStyle.Left)
        {
            pc2.AddPane(pc, null);
            pc2.AddPane(this, null);
        }
        else
        {
            pc2.AddPane(this, null);
            pc2.AddPane(pc, null);
        }
          // The batch is closed before selecting pc, so the selection is not skipped. Selecting
          // has an effect only when pc2 uses a tab or accordion host.
          pc2.WithinReconfigure--;
          pc2.SelectedContainer = (PaneContainer)pc;
          pc2.LastDock = this.LastDock;
          return pc2;
          }
        }

      // Default path: append pc as the last child.
      pc.ParentContainer = this;
      _mSubcontainers.Add(pc);
      this.Reconfigure();
      return this;
      }

    /// <summary>
    /// Activates pc's representation according to the type of its Selector: a tab or accordion item
    /// is selected, an expander is expanded and scrolled into view, and a pinned tab is checked.
    /// The window hosting this container is then brought into view.
    /// </summary>
    public void BringToFront(IPaneContainer pc)
      {
      if (pc.Selector is MdiTabItem)
        (pc.Selector as MdiTabItem).Select();
      else if (pc.Selector is AccordionItem)
        (pc.Selector as AccordionItem).Select();
      else if (pc.Selector is Expander)
        {
        (pc.Selector as Expander).IsExpanded = true;
        (pc.Selector as Expander).BringIntoView(); 
        }
      else if(pc.Selector is PinnedTabItem)
        (pc.Selector as PinnedTabItem).IsChecked = true;

      Window win = Window.GetWindow(this);
        if(win!= null)
      win.BringIntoView();
      }

    /// <summary>
    /// Saves the current size first so it can be restored later. Only a pinned tab is actually
    /// unchecked.
    /// </summary>
    public void Hide()
      {
      StoreSize();
      if(Selector is PinnedTabItem)
        (Selector as PinnedTabItem).IsChecked = false;
      }

    /// <summary>
    /// If pc shares this container's pane, the pane is released. Otherwise pc is removed from the
    /// child list. Afterwards the tree is tidied. In a floating window, a single remaining child is
    /// unwrapped and handed to the FloatingPane. In a docked container that is not MDI, an empty
    /// container removes itself from its parent, which can cascade upward. A splitter or
    /// AutoAccordion container left with one child is replaced by that child, which inherits its
    /// stored size. Example: a splitter holding [A, B] loses B and is replaced by A in its parent.
    /// Empty MDI containers stay.
    /// </summary>
    public void RemovePane(IPaneContainer pc)
      {
      if (pc.Pane == _mPane && _mPane != null)
        {
        _mPane.PaneContainer = null;
        _mPane = null;
        }
      else
        _mSubcontainers.Remove((PaneContainer)pc);
      pc.ParentContainer = null;
      Reconfigure();
      if (Selector is FloatingPane)
        {
        FloatingPane fl = Selector as FloatingPane;
        if (_mSubcontainers.Count == 1)
          {
          PaneContainer rc = (PaneContainer)_mSubcontainers[0];
          rc.ParentContainer = null;
          _mSubcontainers.Clear();
          rc.StoredWidth = this.StoredWidth;
          rc.StoredHeight = this.StoredHeight;
          fl.ReplacePane(rc);
          }
        return;
        }
      if (_mParentContainer != null && this.ContainerStyle != PaneContainerStyle.Mdi)
        {
        if (_mSubcontainers.Count == 0 && _mPane == null)
          {
          _mParentContainer.RemovePane(this);
          return;
          }
        if (_mSubcontainers.Count == 1 && _mPane == null)
          {
          if (HasSplitterStyle || ContainerStyle == PaneContainerStyle.AutoAccordion)
            {
            PaneContainer pc2 = (PaneContainer)_mSubcontainers[0];
            pc2.ParentContainer = null;
            _mSubcontainers.Clear();
            pc2.StoredWidth = this.StoredWidth;
            pc2.StoredHeight = this.StoredHeight;
            IPaneContainer pcp = _mParentContainer;
            pcp.WithinReconfigure++;
            pcp.ReplacePane(this, pc2);
            pcp.WithinReconfigure--;
            }
          }
        }
      }

    /// <summary>
    /// newpc is inserted before pc is removed, so it takes exactly pc's index. pc must already be a
    /// child: otherwise IndexOf returns -1 and Insert throws.
    /// </summary>
    public void ReplacePane(IPaneContainer pc, IPaneContainer newpc)
      {
      int i = _mSubcontainers.IndexOf(pc);
      _mSubcontainers.Insert(i, newpc);
      _mSubcontainers.Remove(pc);
      pc.ParentContainer = null;
      newpc.ParentContainer = this;
      Reconfigure();
      }

    #endregion

    #region PaneContainer and Container element swapping

    /// <summary>
    /// Reports and sets the active child only when the active host is the accordion or the tab
    /// control. With a splitter host or a direct pane, the getter returns null and the setter does
    /// nothing.
    /// </summary>
    public PaneContainer SelectedContainer
      {
      get
        {
        if (SelectedControl == _mAccordion)
          {
          if (_mAccordion.Selected != null)
            return (PaneContainer)_mAccordion.Selected.Panel;
          }
        else if (SelectedControl == _mTabControl)
          {
          MdiTabItem ti = _mTabControl.SelectedItem as MdiTabItem;
          if (ti != null)
            return ti.Owner;
          }
        return null;
        }
      set
        {
        if (SelectedControl == _mAccordion)
          {
          if (value != null && value.Selector is AccordionItem)
            _mAccordion.Selected = (AccordionItem)value.Selector;
          }
        else if (SelectedControl == _mTabControl)
          {
          if (value != null)
            _mTabControl.SelectedItem = (MdiTabItem)value.Selector;
          }
        }
      }

    /// <summary>
    /// Reconfigure clears Children before adding a host, so the first child is the active host, or
    /// the pane for a pane-holding container.
    /// </summary>
    public UIElement SelectedControl
      {
      get
        {
        if (this.Children.Count > 0)
          return this.Children[0];
        return null;
        }
      }

    #endregion

    #endregion

    #region IPaneContainer Members

    /// <summary>
    /// The style last applied by Reconfigure's switch, compared by OnRenderSizeChanged to detect
    /// when a resize needs a rebuild.
    /// </summary>
    PaneContainerStyle _mUsedStyle;

    public void SelectPrimary()
      {
      if (this.Pane != null)
        this.Pane.SelectPrimary();
      }

    string _mLastTitle;
    /// <summary>
    /// Skips the update when the title plus header caption matches the last value applied. Example:
    /// title "Log" and caption "3 new" are cached as "Log3 new". The cache is one field for all
    /// children passed in, so alternating calls for different children never skip. The header text
    /// reaches the selector only when the selector is a HeaderedContentControl.
    /// </summary>
    public void UpdateUI(IPaneContainer pc)
      {
      string s = pc.Pane.ComputeTitle();
      string h = pc.Pane.ComputeHeaderCaption();
      if (s + h == _mLastTitle)
        return;
      _mLastTitle = s + h;
      pc.Pane.HeaderCaption = h;
      if (pc.Selector is HeaderedContentControl)
        (pc.Selector as HeaderedContentControl).Header = s;
      }

    #endregion

    #region ICommandResponder Members

    public virtual object GetFirstResponder()
      {
      if (_mPane != null)
        return _mPane;
      return this;
      }

    /// <summary>
    /// Dispatches on the command's runtime type and returns false for command types not listed
    /// here.
    /// </summary>
    public virtual bool OnCommand(CommandContext cc)
      {
      if (cc.Command is PaneStyleBaseCommand)
        {
        return OnPaneStyleBaseCommand(cc);
        }
      else if (cc.Command is PaneToggleDockableCommand)
        {
        return OnPaneToggleDockableCommand(cc);
        }
      if (cc.Command is PaneTogglePinnedCommand)
        {
        return OnPaneTogglePinnedCommand(cc);
        }
      else if (cc.Command is PaneTogglePinnedGroupCommand)
        {
        return OnPaneTogglePinnedGroupCommand(cc);
        }
      else if (cc.Command is PaneTogglePinnedPaneOrGroupCommand)
        {
        return OnPaneTogglePinnedPaneOrGroupCommand(cc);
        }
      if (cc.Command is PaneToggleFloatingCommand)
        {
        return OnPaneToggleFloatingCommand(cc);
        }
      else if (cc.Command is PaneToggleFloatingGroupCommand)
        {
        return OnPaneToggleFloatingGroupCommand(cc);
        }
      return false;
      }

    /// <summary>
    /// A container holding a pane declines style commands by returning false. During an update
    /// pass, the entry is checked when its Argument equals the current style. Otherwise the
    /// Argument is applied as the new ContainerStyle, which triggers a rebuild.
    /// </summary>
    protected bool OnPaneStyleBaseCommand(CommandContext cc)
      {
      if (_mPane != null)
        return false;
      if (cc.InUpdate)
        {
        cc.IsEnabled = true;
        cc.IsChecked = (this.ContainerStyle == (PaneContainerStyle)cc.Command.Argument);
        return true;
        }
      ContainerStyle = (PaneContainerStyle)cc.Command.Argument;
      return true;
      }

    /// <summary>
    /// Needs EnableClose and a pane. The command is enabled only for a non-root container whose
    /// parent exists and is not MDI. Its check mark reflects whether the whole tree is pinned.
    /// </summary>
    protected bool OnPaneTogglePinnedCommand(CommandContext cc)
      {
      if (!EnableClose)
        return false;
      if (this.Pane == null)
        return false;
      if (cc.InUpdate)
        {
        cc.IsEnabled = !IsRoot && ParentContainer != null && !(ParentContainer.ContainerStyle == PaneContainerStyle.Mdi);
        cc.IsChecked = this.RootContainer.IsPinned;
        return true;
        }
      this.PaneDock.TogglePinnedContainer(this);
      return true;
      }

    /// <summary>
    /// Acts on the parent container when the parent is a PaneContainer, otherwise on this one. It
    /// is enabled only under a parent that is not root and not MDI.
    /// </summary>
    protected bool OnPaneTogglePinnedGroupCommand(CommandContext cc)
      {
      if (!EnableClose)
        return false;
      if (cc.InUpdate)
        {
        cc.IsEnabled = this.ParentContainer is PaneContainer && !this.ParentContainer.IsRoot && !(this.ParentContainer.ContainerStyle == PaneContainerStyle.Mdi);
        cc.IsChecked = RootContainer.IsPinned;
        return true;
        }
      if (this.ParentContainer is PaneContainer)
        this.PaneDock.TogglePinnedContainer(this.ParentContainer);
      else
        this.PaneDock.TogglePinnedContainer(this);
      return true;
      }

    /// <summary>
    /// Targets the topmost non-root ancestor when there is one, otherwise this container. The entry
    /// is hidden for children of an MDI container.
    /// </summary>
    protected bool OnPaneTogglePinnedPaneOrGroupCommand(CommandContext cc)
      {
      if (!EnableClose)
        return false;
      if (cc.InUpdate)
        {
        if(TopMostNonRootContainer != null)
          {
          cc.IsEnabled = true;
          cc.IsChecked = TopMostNonRootContainer.IsPinned;
          }
        else
          {
          cc.IsEnabled = (Pane != null);
          cc.IsChecked = IsPinned;
          }
        if (ParentContainer != null && ParentContainer.ContainerStyle == PaneContainerStyle.Mdi)
          {
        cc.IsVisible = false;
          }
        else
          {
        cc.IsVisible = true;
          }
        return true;
        }
      if (TopMostNonRootContainer != null)
        this.PaneDock.TogglePinnedContainer(TopMostNonRootContainer);
      else
        this.PaneDock.TogglePinnedContainer(this);
      return true;
      }

    /// <summary>
    /// Flips the IsDockable value saved in Settings. The command is declined when EnableClose is
    /// false.
    /// </summary>
    protected bool OnPaneToggleDockableCommand(CommandContext cc)
      {
      if (!EnableClose)
        return false;
      if (cc.InUpdate)
        {
        cc.IsEnabled = true;
        cc.IsChecked = this.IsDockable;
        return true;
        }
      IsDockable = !IsDockable;
      return true;
      }

    /// <summary>
    /// Needs EnableClose and a pane. It is enabled only for a container that is not root, and its
    /// check mark reflects whether the tree's root sits in a floating window.
    /// </summary>
    protected bool OnPaneToggleFloatingCommand(CommandContext cc)
      {
      if (!EnableClose)
        return false;
      if (this.Pane == null)
        return false;
      if (cc.InUpdate)
        {
        cc.IsEnabled = this.Pane != null && !IsRoot;
        cc.IsChecked = this.RootContainer.IsFloating;
        return true;
        }
      this.PaneDock.ToggleFloatingContainer(this);
      return true;
      }

    /// <summary>
    /// Floats the parent container when the parent is a PaneContainer, otherwise this one. It is
    /// enabled only when that parent is not root.
    /// </summary>
    protected bool OnPaneToggleFloatingGroupCommand(CommandContext cc)
      {
      if (!EnableClose)
        return false;
      if (cc.InUpdate)
        {
        cc.IsEnabled = this.ParentContainer is PaneContainer && !this.ParentContainer.IsRoot;
        cc.IsChecked = this.RootContainer.IsFloating;
        return true;
        }
      if (this.ParentContainer is PaneContainer)
        this.PaneDock.ToggleFloatingContainer(this.ParentContainer);
      else
        this.PaneDock.ToggleFloatingContainer(this);
      return true;
      }

    #endregion
    /// <summary>
    /// Used only when the container holds no pane; see DesiredDock.
    /// </summary>
    private PaneDockStyle _mDesiredDock;
    /// <summary>
    /// Lazily created by the Settings property and keyed by RegistryRoot at first use.
    /// </summary>
    private FoundationLibrary.PersistentSettings _mSettings;
    }
  }
