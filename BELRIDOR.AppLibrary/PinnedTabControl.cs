/*
 * Shows the panes pinned to one edge of the dock as a strip of tab buttons. Items holds the pinned
 * pane containers, and every change to it calls Reconfigure, which rebuilds the children with one
 * tab per subpane. Each tab is stored as its container's Selector. The control acts as a root
 * container that is always pinned and never floating, and adding a container first detaches it
 * from its old parent. The layout is saved to and loaded from a PinnedDock XML element marked with
 * the strip's edge.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PinnedTabControl : DockPanel, IPaneContainer, ISupportInitialize, IsFocusAware
    {
        #region Attached Properties
        /// <summary>
        /// Registered as an attached property with a default of Left; a change affects the parent's
        /// measure.
        /// </summary>
        public static readonly DependencyProperty TabStripPlacementProperty;
        public Dock TabStripPlacement {
            get { return (Dock) GetValue(TabStripPlacementProperty); }
            set { SetValue(TabStripPlacementProperty, value); }
        }
        private static object TabStripPlacementReadCallBack(DependencyObject d, object value) 
        {
            return value;
        }
        #endregion
        #region Static Constructor
        static PinnedTabControl() 
        {
            TabStripPlacementProperty = DependencyProperty.RegisterAttached(
                "TabStripPlacement", typeof(Dock), typeof(PinnedTabControl), 
                new FrameworkPropertyMetadata(Dock.Left, FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                    null, 
                    null));
        }
        #endregion
        #region Constructor
        /// <summary>
        /// This overload leaves TabStripPlacement at its default and does not set the DockPanel
        /// dock.
        /// </summary>
        public PinnedTabControl(PaneDock dock) 
        {
            LastChildFill = false;
            PaneDock = dock;
            // With this handler, every add or remove on Items rebuilds the tabs.
            Items.CollectionChanged += new NotifyCollectionChangedEventHandler(PaneContainers_CollectionChanged);
        }

        public PinnedTabControl(Dock tabStripPlacement, PaneDock dock) 
        {
            LastChildFill = false;
            PaneDock = dock;
            Items.CollectionChanged += new NotifyCollectionChangedEventHandler(PaneContainers_CollectionChanged);
            TabStripPlacement = tabStripPlacement;
            // Also docks the control on the same edge of its parent DockPanel.
            DockPanel.SetDock(this, tabStripPlacement);
        }

        void PaneContainers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Reconfigure();
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

        }
        /// <summary>
        /// Rebuilds every tab from scratch. Items are cast to PaneContainer here, so an item of
        /// another IPaneContainer type makes the cast throw.
        /// </summary>
        public void Reconfigure()
        {
            Children.Clear();

            foreach (PaneContainer pc in Items)
            {
                pc.ParentContainer = this;
                foreach (Pane pane in pc.Subpanes)
                {
                    PinnedTabItem p = new PinnedTabItem(PaneDock);
                    p.Content = pane.Title;
                    // The margin separates groups: it goes on the first tab of each container
                    // except the first tab in the strip. Example: container A with two panes and
                    // container B with one give A1 and A2 no margin and B1 a margin.
                    p.ShowMargin = (pc.Subpanes.First() == pane && Children.Count > 0);
                    p.PaneContainer = pane.PaneContainer;
                    // BringToFront and UpdateUI cast this Selector back to PinnedTabItem.
                    p.PaneContainer.Selector = p;
                    p.ImageSource = pane.ImageSource;
                    pane.HeaderVisibility = System.Windows.Visibility.Visible;
                    Children.Add(p);
                }
            }
        }
        #endregion
        #region Generic
        public ObservableCollection<IPaneContainer> Items 
        {
            get { return _mItems; }
        }
        private ObservableCollection<IPaneContainer> _mItems = new ObservableCollection<IPaneContainer>();

        public int WithinReconfigure { get; set; }
        public PaneDock PaneDock { get; set; }
        /// <summary>
        /// Yields only the children that are PinnedTabItem.
        /// </summary>
        public IEnumerable<PinnedTabItem> PinnedTabs {
            get { foreach (object item in Children) { if (item is PinnedTabItem) { yield return item as PinnedTabItem; } } }
        }
        public PinnedTabTargetPanel TargetPanel {
            get { return PaneDock.CenterDock.TopDock; } }
        #endregion
        #region Persistence
        /// <summary>
        /// Each PaneContainer element becomes a container parented here, and each Items.Add fires
        /// the handler that calls Reconfigure.
        /// </summary>
        public void FromElement(XElement root) 
        {
            BeginInit();


            PaneContainer c;
            foreach (XElement r in root.Elements("PaneContainer")) 
            {
                c = new PaneContainer();
                c.PaneDock = PaneDock;
                c.ParentContainer = this;
                c.FromElement(r);
                Items.Add(c);
            }

            EndInit();
        }
        public void FromParent(XElement el) 
        {
            // Picks the PinnedDock child whose Dock attribute matches this strip's edge, and
            // throws when there is none.
            XElement c = el.GetChildWithAttribute("PinnedDock", "Dock", TabStripPlacement);
            if (c == null) throw new Exception();
            FromElement(c);
        }
        public XElement ToElement() 
        {
            XElement root = new XElement("PinnedDock");
            // FromParent matches on this Dock attribute when the layout is read back.
            root.SetAttributeValue("Dock", TabStripPlacement);
            XElement el;
            foreach (PaneContainer c in Items) 
            {
                el = c.ToElement();
                // Containers whose ToElement returns null are left out of the saved layout.
                if (el != null) 
                {
                    root.Add(el);
                }
            }

            return root;
        }
        #endregion
        #region Canvas
        #region IPaneContainer Members
        public bool EnableClose { get; set; }
        public PaneDockStyle? LastDock { get; set; }
        public PaneDockStyle? LastNonFloatingDock  { get; set; }
        public PaneDockStyle? LastNonPinnedDock { get; set; }
        public PaneDockStyle? LastStandardDock { get; set; }
        public PaneContainerStyle ContainerStyle { get; set; }
        public PaneDockStyle UseDock { get; set; }
        public Pane Pane { get; set; }
        public string PaneName { get; set; }
        public UIElement Selector { get; set; }
        public IPaneContainer ParentContainer { get; set; }
        public IEnumerable<IPaneContainer> AllPaneContainers 
        {
            // Yields what each item's own AllPaneContainers yields, so the items are reached
            // through their own enumeration.
            get { foreach (IPaneContainer pc in PaneContainers) { foreach (IPaneContainer pc2 in pc.AllPaneContainers) { yield return pc2; } } }
        }
        public bool IsDockable {
            get { return false; }
            set { throw new NotImplementedException(); }
        }
        public bool IsFloating 
        {
            get { return false; }
        }
        public bool IsPinned 
        {
            get { return true; }
        }
        public bool IsRoot 
        {
            get { return true; }
        }
        public IEnumerable<IPaneContainer> PaneContainers 
        {
            get { return Items.Cast<IPaneContainer>(); }
        }
        public IEnumerable<Pane> Subpanes {
            // Tabs whose container has no Pane are skipped.
            get { foreach (PinnedTabItem item in PinnedTabs) { if (item.PaneContainer.Pane != null) { yield return item.PaneContainer.Pane; } } }
        }
        /// <summary>
        /// Detaching the container from its previous parent first keeps it under one parent, and
        /// the Items change then rebuilds the tabs.
        /// </summary>
        public PaneContainer AddPane(IPaneContainer pc, PaneDockStyle? specific = null) 
        {
            if (pc.ParentContainer != null) 
                pc.ParentContainer.RemovePane(pc);
            pc.ParentContainer = this;
            Items.Add(pc);
            return null;
        }
        public void BringToFront(IPaneContainer pc) 
        {
            ((PinnedTabItem)pc.Selector).IsChecked = true;
        }
        /// <summary>
        /// Returns the first non-null size reported by a tab's container, in tab order, or null
        /// when none reports one.
        /// </summary>
        public Rect? GetLastVisibleSize() 
        {
            Rect? r;
            foreach (PinnedTabItem pc in PinnedTabs.ToArray()) 
            {
                r = pc.PaneContainer.GetLastVisibleSize();
                if (r != null) return r;
            }
            return null;
        }
        public void Hide() 
        {
        }
        /// <summary>
        /// Clears the dock's current pinned pane and detaches the container, then removes it from
        /// Items when a tab belongs to it or to one of its children.
        /// </summary>
        public void RemovePane(IPaneContainer pc) 
        {
            PaneDock.CurrentPinned = null;
            pc.ParentContainer = null;
            foreach (PinnedTabItem item in PinnedTabs.ToArray()) 
            {
                if (item.PaneContainer == pc || item.PaneContainer.ParentContainer == pc) 
                {
                    Items.Remove(pc);
                }
            }
        }
        public void ReplacePane(IPaneContainer old, IPaneContainer newpc) 
        {
            throw new NotImplementedException();
        }
        public void SelectPrimary() 
        {
        }
        /// <summary>
        /// Refreshes only the tab caption; a container without a Pane keeps its old caption.
        /// </summary>
        public void UpdateUI(IPaneContainer pc) 
        {
            if (pc.Pane != null) 
                ((PinnedTabItem)pc.Selector).Content = pc.Pane.Title;
        }
        #endregion
        #endregion
    }
}
