/*
 * Hosts a docking layout made of four pinned tab strips on the edges, a center body whose bottom
 * dock holds the root container tree, and a list of floating windows. Static properties record the
 * last focused pane, leaf pane and properties source for all instances. A keyboard-focus handler
 * updates them and a pane-closed handler clears them. The DockPane overloads, FloatContainer and
 * the two toggle methods detach each container before routing it by dock style to a pinned strip,
 * a floating window or the root tree, and they replace Root with AddPane's result when adding at
 * the root. ToElement and FromElement save and restore the layout as XML in the same order:
 * strips, root, then floating windows.
 */
using BELRIDOR.FoundationLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Windows.Shell;
using System.Windows.Media.Effects;

namespace BELRIDOR.AppLibrary
{
    public class PaneDock : DockPanel
    {
        #region Properties

        public Pane OwnerPane { get; internal set; }
        public PinnedTabControl LeftDock { get; private set; }
        public PinnedTabControl RightDock { get; private set; }
        public PinnedTabControl TopDock { get; private set; }
        public PinnedTabControl BottomDock { get; private set; }
        public PaneDockBody CenterDock { get; private set; }

        /// <summary>
        /// Gets all containers in the window. CenterDock.Root and floating containers.
        /// </summary>
        /// <value>The containers.</value>
        public IEnumerable<IPaneContainer> AllPaneContainers
        {
            // Yields lazily in a fixed order: the root tree (skipped only when Root is null), then
            // the left, right, top and bottom pinned strips, then each open floating window.
            // MdiContainer relies on this order, so a root-tree container wins over pinned and
            // floating ones.
            get
            {
                if (Root != null)
                {
                    foreach (IPaneContainer pc in Root.AllPaneContainers)
                    {
                        yield return pc;
                    }
                }

                foreach (IPaneContainer pc in LeftDock.AllPaneContainers)
                {
                    yield return pc;
                }
                foreach (IPaneContainer pc in RightDock.AllPaneContainers)
                {
                    yield return pc;
                }
                foreach (IPaneContainer pc in TopDock.AllPaneContainers)
                {
                    yield return pc;
                }
                foreach (IPaneContainer pc in BottomDock.AllPaneContainers)
                {
                    yield return pc;
                }

                // The floating list is enumerated live, so opening or closing a floating window
                // while a caller is still iterating would make List throw; take a snapshot first,
                // as CloseFloatingPanes does.
                foreach (FloatingPane fd in _mFloatingPanes)
                {
                    foreach (IPaneContainer pc in fd.AllPaneContainers)
                    {
                        yield return pc;
                    }
                }
            }
        }

        /// <summary>
        /// Backing field for CurrentPinned, and null when no pinned popup is open.
        /// OnPinnedItemCheckedEvent also writes it directly to keep it in step with the items'
        /// IsChecked.
        /// </summary>
        PinnedTabItem _mSelectedPinned;

        /// <summary>
        /// Gets or sets the currently showing(popup) pinned tab.
        /// </summary>
        /// <value>The current pinned.</value>
        public PinnedTabItem CurrentPinned
        {
            get
            {
                return _mSelectedPinned;
            }
            // Unchecking the old item raises its Unchecked event, whose handler nulls the field
            // first; the new value is stored afterwards. Assigning null therefore just closes the
            // open popup, which is why the docking methods start with CurrentPinned = null.
            // Reassigning the current item unchecks it and still stores it.
            set
            {
                if (_mSelectedPinned != null)
                {
                    _mSelectedPinned.IsChecked = false; // The events in the OnPinnedItemChecked handler are guarded in the assignment
                    _mSelectedPinned = null;
                }
                _mSelectedPinned = value;
            }
        }

        /// <summary>
        /// Live list of open floating windows. OpenFloating adds each window and that window's
        /// Closed handler removes it, and FloatingPanes returns this same list object.
        /// </summary>
        private List<FloatingPane> _mFloatingPanes = new List<FloatingPane>();

        public List<FloatingPane> FloatingPanes
        {
            get { return this._mFloatingPanes; }
        }

        /// <summary>
        /// These fields are static, so every PaneDock shares them. Writing a field directly skips
        /// the IsFocusedPane update and the detached-pane pruning done by the properties below.
        /// </summary>
        public static Pane _smLastFocusedPane;
		public static Pane _smLastFocusedLeafPane;
        public static IPropertiesPaneSource _smLastPropertiesSourcePane;

        public static Pane LastFocusedPane
        {
            get
            {
                // A pane whose Parent has become null is treated as gone and is forgotten here,
                // without clearing its IsFocusedPane flag.
                if (_smLastFocusedPane != null && _smLastFocusedPane.Parent == null)
                    _smLastFocusedPane = null;

                return _smLastFocusedPane;
            }
            // Moves the IsFocusedPane flag from the old pane to the new one. Assigning the current
            // pane returns early, and assigning null only clears the old flag.
            set
            {
                if (_smLastFocusedPane == value)
                    return;

                if (_smLastFocusedPane != null)
                    _smLastFocusedPane.IsFocusedPane = false;

                _smLastFocusedPane = value;

                if (_smLastFocusedPane != null)
                {
                    // The following line triggers the markup extension to update all values
                    _smLastFocusedPane.IsFocusedPane = true;
                }
            }
        }
		
		/// <summary>
		/// Uses the same pruning of panes whose Parent is null as LastFocusedPane, but keeps no
		/// focus flag, so it only records the nearest Pane around the last focused element.
		/// </summary>
		public static Pane LastFocusedLeafPane
		{
            get
            {
                if (_smLastFocusedLeafPane != null && _smLastFocusedLeafPane.Parent == null)
                    _smLastFocusedLeafPane = null;

                return _smLastFocusedLeafPane;
            }
            set
            {
				if (value != _smLastFocusedLeafPane)
					_smLastFocusedLeafPane = value;
            }
		}

        public static IPropertiesPaneSource LastPropertiesSourcePane
        {
            get
            {
                // A source whose Parent is null is dropped the same way, so readers do not get a
                // source that has left the tree.
                if (_smLastPropertiesSourcePane != null && _smLastPropertiesSourcePane.Parent == null)
                    _smLastPropertiesSourcePane = null;

                return _smLastPropertiesSourcePane;
            }
            set
            {
                if (_smLastPropertiesSourcePane == value)
                    return;

                _smLastPropertiesSourcePane = value;
            }
        }

        /// <summary>
        /// Scans AllPaneContainers on every read and returns the first container with Mdi style, or
        /// null when there is none. DockPane(IPaneContainer) uses that null to fall back to the
        /// root tree.
        /// </summary>
        public IPaneContainer MdiContainer
        {
            get
            {
                foreach (IPaneContainer pc in this.AllPaneContainers)
                {
                    if (pc.ContainerStyle == PaneContainerStyle.Mdi)
                        return pc;
                }
                return null;
            }
        }

        /// <summary>
        /// Lists only the items of the four edge strips, in left, right, top, bottom order; the
        /// root tree and floating windows are not searched.
        /// </summary>
        public IEnumerable<PinnedTabItem> PinnedTabs
        {
            get
            {
                foreach (PinnedTabItem pi in LeftDock.PinnedTabs)
                {
                    yield return pi;
                }
                foreach (PinnedTabItem pi in RightDock.PinnedTabs)
                {
                    yield return pi;
                }
                foreach (PinnedTabItem pi in TopDock.PinnedTabs)
                {
                    yield return pi;
                }
                foreach (PinnedTabItem pi in BottomDock.PinnedTabs)
                {
                    yield return pi;
                }
            }
        }

        /// <summary>
        /// The root lives on the center body's bottom dock. The docking methods assign AddPane's
        /// return value back here, so a different container can become the root.
        /// </summary>
        public IPaneContainer Root
        {
            get { return CenterDock.BottomDock.Root; }
            set { CenterDock.BottomDock.Root = value; }
        }

        /// <summary>
        /// Unlike AllPaneContainers, this lists the pinned strips before the root tree and does not
        /// null-check Root. FindPane therefore meets pinned panes first and needs Root to be
        /// non-null.
        /// </summary>
        public IEnumerable<Pane> Subpanes
        {
            get
            {
                foreach (Pane p in LeftDock.Subpanes)
                {
                    yield return p;
                }
                foreach (Pane p in RightDock.Subpanes)
                {
                    yield return p;
                }
                foreach (Pane p in TopDock.Subpanes)
                {
                    yield return p;
                }
                foreach (Pane p in BottomDock.Subpanes)
                {
                    yield return p;
                }
                foreach (Pane p in Root.Subpanes)
                {
                    yield return p;
                }
                foreach (FloatingPane fd in _mFloatingPanes)
                {
                    foreach (Pane p in fd.Subpanes)
                    {
                        yield return p;
                    }
                }
            }
        }

        #endregion //Properties


        /// <summary>
        /// InitializeComponent must run first because it creates CenterDock, which Root reads
        /// through. The following line also needs the body to already hold a root container.
        /// </summary>
        public PaneDock()
        {
            InitializeComponent();
            // This is necessary because Root.PaneDock is referenced before the container is attached to a pane dock.
            Root.PaneDock = this;
        }

        /// <summary>
        /// Virtual, but other members dereference the four strips and CenterDock, so an override
        /// must still create all five. DockPanel arranges children in insertion order, so the edge
        /// strips take their space first and CenterDock, added last, fills what remains under the
        /// default LastChildFill.
        /// </summary>
        protected virtual void InitializeComponent()
        {
            // Z-order scheme: pinned dock UI < pinned dock content < center < floating dock content

            this.LeftDock = new PinnedTabControl(Dock.Left, this);
            this.Children.Add(LeftDock);
            this.RightDock = new PinnedTabControl(Dock.Right, this);
            this.Children.Add(RightDock);
            this.TopDock = new PinnedTabControl(Dock.Top, this);
            this.Children.Add(TopDock);
            this.BottomDock = new PinnedTabControl(Dock.Bottom, this);
            this.Children.Add(BottomDock);
            this.CenterDock = new PaneDockBody(this);
            this.Children.Add(CenterDock);

            FocusManager.SetIsFocusScope(this, true);
            AddHandler(Keyboard.GotKeyboardFocusEvent, new RoutedEventHandler(OnGotFocusEvent));
            AddHandler(Pane.PanelClosedEvent, new RoutedEventHandler(OnPaneClosedEvent));
            AddHandler(PinnedTabItem.CheckedEvent, new RoutedEventHandler(OnPinnedItemCheckedEvent));
            AddHandler(PinnedTabItem.UncheckedEvent, new RoutedEventHandler(OnPinnedItemCheckedEvent));
        }

        /// <summary>
        /// Registered on the dock, so it runs for keyboard focus arriving anywhere inside it. From
        /// the focused element it records the enclosing container's pane, the nearest Pane and the
        /// nearest find-text target. Unless focus is inside a PropertiesPane, it also records the
        /// current properties source.
        /// </summary>
        void OnGotFocusEvent(object sender, RoutedEventArgs e)
        {
            DependencyObject element = (DependencyObject)e.Source;
            Pane pane = element.FindVisualAncestorOrSelf<Pane>();

            var ftt = element.FindVisualAncestorOrSelf<IFindTextTarget>();

            // determine which content pane has focus
            var container = element.FindVisualAncestorOrSelf<PaneContainer>();
            // Panes that are MdiEditor are skipped, so focusing inside the MDI editor keeps the
            // previous LastFocusedPane.
            if (container != null && container.Pane != null && !(container.Pane is MdiEditor))
                LastFocusedPane = container.Pane;

            // When focus lands outside any Pane, pane is null and the test passes, so
            // LastFocusedLeafPane is set to null.
            if (!(pane is MdiEditor))
                LastFocusedLeafPane = pane;

            // A target is assigned only when one is found, so FindTextPane keeps its previous
            // target when focus moves elsewhere.
            if (ftt != null)
                FindTextPane.CurrentTarget = ftt;

            // Update our property pane if a suitable tab is focused
            if (element != null
                && element.FindVisualAncestorOrSelf<PropertiesPane>() == null /* Prevent picking up from panel */)
            {
                // The PropertiesPane check stops the properties panel from becoming its own source
                // when the user clicks into it.
                ComputeLastPropertiesSourcePane(element);
            }
        }

        /// <summary>
        /// Clears each static focus record that points at the closed pane; for the leaf pane it
        /// also clears one that lies inside the closed pane. OriginalSource is expected to be a
        /// Pane, because pane.IsAncestorOf is called on it.
        /// </summary>
        void OnPaneClosedEvent(object sender, RoutedEventArgs e)
        {
            DependencyObject element = (DependencyObject)e.OriginalSource;
            Pane pane = e.OriginalSource as Pane;

            if (pane == LastFocusedPane)
                LastFocusedPane = null;
            if (LastFocusedLeafPane != null && pane.IsAncestorOf(LastFocusedLeafPane))
                LastFocusedLeafPane = null;
            // This is a reference comparison between a Pane and an IPropertiesPaneSource, so it
            // clears only when the closed pane is itself the recorded source.
            if (pane == LastPropertiesSourcePane)
                LastPropertiesSourcePane = null;

            if (CurrentPinned != null)
            {
                // Without this a closed pane remains visible
                CurrentPinned = null;
            }
        }

        /// <summary>
        /// Reentrancy counter. It is nonzero while the Checked path is assigning CurrentPinned, so
        /// a Checked event raised by that assignment returns early instead of recursing.
        /// </summary>
        int _mWithinHandler;

        /// <summary>
        /// Handles the pinned items being checked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void OnPinnedItemCheckedEvent(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked share this handler and are told apart by IsChecked. Trace: A
            // is open and B is clicked. B's Checked runs CurrentPinned = B, which unchecks A. A's
            // Unchecked re-enters here and nulls the field, which still holds A. The setter then
            // stores B, and the line after it sets B again.
            DependencyObject element = (DependencyObject)e.OriginalSource;
            PinnedTabItem checkedItemSource = e.OriginalSource as PinnedTabItem;
            if (checkedItemSource == null)
                return;

            // Only the matching item clears the field, so a late Unchecked from an item that was
            // already replaced does not drop the new selection.
            if (checkedItemSource.IsChecked == false)
            {
                // User clicked it to be closed
                if (_mSelectedPinned == checkedItemSource)
                    _mSelectedPinned = null;
                return;
            }

            // markup extension will always set to Checked on changes.
            if (_mWithinHandler > 0)
                return; // handler is already running

            // The finally keeps the counter balanced if the assignment throws; otherwise later
            // Checked events would always return early.
            try
            {
                // User clicked to open it
                _mWithinHandler++;

                // Don't allow multiple pinned items to be open simultaneously
                // Fix up selection

                CurrentPinned = checkedItemSource;

                // Double check - this is always called after Uncheckeding others
                _mSelectedPinned = checkedItemSource;
            }
            finally
            {
                _mWithinHandler--;
            }
        }

        /// <summary>
        /// Runs whenever the dock is reparented. When the dock is no longer visible, for example
        /// after removal from its window, its floating windows are closed.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // Floating panes follow their owner visibility - assumes they will always be reset to visible
            if (!this.IsVisible)
            {
                CloseFloatingPanes();
            }
        }

        /// <summary>
        /// Closing each window fires the Closed handler registered in OpenFloating, which removes
        /// the window from the list; that is why the loop walks an array snapshot.
        /// </summary>
        protected void CloseFloatingPanes()
        {
            foreach (FloatingPane fd in FloatingPanes.ToArray())
            {
                // Changes visibility of windows in _mlFloatingPanes - but we are working on
                // a copy here
                fd.Close();
            }
        }

        /// <summary>
        /// Locates a pane with the given name.
        /// </summary>
        /// <param name="name">The name of the pane to locate.</param>
        /// <returns>The located pane, or null if it has not been found.</returns>
        public Pane FindPane(String name)
        {
            // Returns the first pane with a matching Name in Subpanes order. With duplicate names,
            // a pinned pane therefore wins over one in the root tree or in a floating window.
            foreach (Pane pane in Subpanes)
            {
                if (pane.Name == name)
                {
                    return pane;
                }
            }
            return null;
        }

        /// <summary>
        /// Locates a pane of the given type.
        /// </summary>
        /// <typeparam name="T">The type of pane to locate.</typeparam>
        /// <returns>The located pane, or null if it has not been found.</returns>
        public T FindPane<T>()
            where T : Pane
        {
            foreach (Pane pane in Subpanes)
            {
                // Matches T itself or any subclass, the same test as pane is T, so
                // FindPane<Pane>() returns the first pane of any kind.
                if (pane.GetType().IsSubclassOf(typeof(T)) || pane.GetType() == typeof(T))
                {
                    return (T)pane;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks up from the keyboard-focused element and returns the first IPropertiesPaneSource
        /// whose HasProperties is true. It returns null when nothing has focus, when the focused
        /// element is not a DependencyObject, or when no ancestor qualifies.
        /// </summary>
        public static IPropertiesPaneSource FindPaneWithPropertiesSelection()
        {
            DependencyObject v = Keyboard.FocusedElement as DependencyObject;
            while (v != null)
            {
                IPropertiesPaneSource pps = v as IPropertiesPaneSource;
                if (pps != null && pps.HasProperties)
                {
                    return pps;
                }
                v = v.FindVisualAncestor<DependencyObject>();
            }
            return null;
        }

        /// <summary>
        /// The search starts from Keyboard.FocusedElement, and a null result keeps the previous
        /// LastPropertiesSourcePane. If the global mode is Document and the new source has no
        /// document properties, the mode switches to Text; nothing here switches it back.
        /// </summary>
        private static void ComputeLastPropertiesSourcePane(DependencyObject value)
        {
            IPropertiesPaneSource pps = FindPaneWithPropertiesSelection();

            if (pps != null)
                LastPropertiesSourcePane = pps;

            if (CustomApplication.OperateOn == OperateOn.Document
                && pps != null && !pps.HasDocumentProperties)
            {
                CustomApplication.OperateOn = OperateOn.Text;
            }
        }

        #region Serialization

        /// <summary>
        /// Reads the four strips, then exactly one PaneContainer element and one Floating element,
        /// in the order ToElement writes them; Single throws when there are none or several.
        /// Floating windows already open are not closed, so the loaded ones are added alongside
        /// them.
        /// </summary>
        public void FromElement(XElement root)
        {
            LeftDock.FromParent(root);
            RightDock.FromParent(root);
            TopDock.FromParent(root);
            BottomDock.FromParent(root);

            XElement eRoot = root.Elements("PaneContainer").Single();
            // The new container is bound to this dock and installed as Root before its contents
            // load, the same binding the constructor gives the initial root.
            PaneContainer pc = new PaneContainer();
            pc.PaneDock = this;
            this.Root = pc;
            pc.FromElement(eRoot);

            XElement eFloating = root.Elements("Floating").Single();
            foreach (XElement eFloat in eFloating.Elements())
            {
                // Follows the same sequence as FloatContainer: a fresh container bound to this
                // dock, then InitializeComponent, with the saved state loaded before OpenFloating
                // registers and shows the window.
                FloatingPane f = new FloatingPane(new PaneContainer {PaneDock=this});
                f.InitializeComponent();
                f.FromElement(eFloat);
                this.OpenFloating(f);
            }
        }

        public XDocument ToDocument()
        {
            XDocument doc = new XDocument(new object[] { ToElement() });
            return doc;
        }

        /// <summary>
        /// Writes the current ActualWidth and ActualHeight, which are 0 before the first layout
        /// pass. It then writes the four strips, the root, and a Floating element with one child
        /// per open window. The cast requires Root to be a PaneContainer.
        /// </summary>
        public XElement ToElement()
        {
            XElement root = new XElement("WindowLayout");
            root.SetAttributeValue("Width", this.ActualWidth);
            root.SetAttributeValue("Height", this.ActualHeight);

            root.Add(LeftDock.ToElement());
            root.Add(RightDock.ToElement());
            root.Add(TopDock.ToElement());
            root.Add(BottomDock.ToElement());
            root.Add(((PaneContainer)Root).ToElement());

            XElement el = new XElement("Floating");
            root.Add(el);
            foreach (FloatingPane f in this._mFloatingPanes)
            {
                el.Add(f.ToElement());
            }

            return root;
        }

        #endregion //Serialization

        /// <summary>
        /// Removes a container from wherever it sits: closes its floating window, whose Closed
        /// handler removes it from the list, then takes it out of its parent container and out of
        /// any Panel showing it. Each step is conditional, so an already detached container passes
        /// through. The casts require pc to be a PaneContainer.
        /// </summary>
        public void DetachContainer(IPaneContainer pc)
        {
            if (pc.Selector is FloatingPane)
            {
                ((FloatingPane)pc.Selector).Close();
                // Selector is cleared after Close so the container no longer points at the closed
                // window.
                pc.Selector = null;
            }
            if (pc.ParentContainer != null)
            {
                pc.ParentContainer.RemovePane(pc);
            }
            if (((PaneContainer)pc).Parent is Panel)
            {
                ((Panel)((PaneContainer)pc).Parent).Children.Remove((PaneContainer)pc);
            }
        }

        /// <summary>
        /// Clears the pinned popup and detaches pc, then routes by pc.UseDock, which is read after
        /// LastDock has been set to style. Pinned and floating styles ignore target.
        /// </summary>
        public void DockPane(IPaneContainer target, IPaneContainer pc, PaneDockStyle style)
        {
            CurrentPinned = null;

            DetachContainer(pc);
            pc.LastDock = style;

            // This is null when target has no parent or its parent is not a PaneContainer, and a
            // null makes the first branch below fail.
            PaneContainer pcTarget = target.ParentContainer as PaneContainer;

            switch (pc.UseDock)
            {
                case PaneDockStyle.PinnedLeft:
                    LeftDock.AddPane(pc, style);
                    break;
                case PaneDockStyle.PinnedRight:
                    RightDock.AddPane(pc, style);
                    break;
                case PaneDockStyle.PinnedTop:
                    TopDock.AddPane(pc, style);
                    break;
                case PaneDockStyle.PinnedBottom:
                    BottomDock.AddPane(pc, style);
                    break;
                case PaneDockStyle.Floating:
                    FloatContainer(pc);
                    break;
                case PaneDockStyle.Left:
                case PaneDockStyle.Right:
                case PaneDockStyle.Top:
                case PaneDockStyle.Bottom:
                case PaneDockStyle.Filled:
                case PaneDockStyle.Document:
                    // There are three cases. If target holds a single pane and its parent is not a
                    // splitter, pc is added to that parent. If target is the root, AddPane's
                    // result becomes the new root. Any other target gets pc added directly.
                    if (target.Pane != null // target is just a pane
                        && pcTarget != null && !pcTarget.HasSplitterStyle) // This would mean making a splitter and a winform
                    {
                        // Put it in a Winform
                        target.ParentContainer.AddPane(pc, style);
                    }
                    else if (target == Root)
                    {
                        // On this in the end
                        // Don't need to worry about pcTarget == null because the root container is never null

                        this.Root = target.AddPane(pc, style);
                    }
                    else
                    {
                        // AddPane's return value is discarded here, so only the root case replaces
                        // a container with what AddPane returns.
                        target.AddPane(pc, style);
                    }
                    break;
            }
        }


        /// <summary>
        /// Docks pc at its own UseDock without a target and records that style as LastDock.
        /// Document panes go into the first MDI container through the targeted overload, or into
        /// the root when there is no MDI container. Edge and filled styles are added to the root,
        /// which is replaced by AddPane's result.
        /// </summary>
        public void DockPane(IPaneContainer pc)
        {
            CurrentPinned = null;
            DetachContainer(pc);
            pc.LastDock = pc.UseDock;
            switch (pc.UseDock)
            {
                case PaneDockStyle.PinnedLeft:
                    LeftDock.AddPane(pc);
                    break;
                case PaneDockStyle.PinnedRight:
                    RightDock.AddPane(pc);
                    break;
                case PaneDockStyle.PinnedTop:
                    TopDock.AddPane(pc);
                    break;
                case PaneDockStyle.PinnedBottom:
                    BottomDock.AddPane(pc);
                    break;
                case PaneDockStyle.Floating:
                    FloatContainer(pc);
                    break;

                case PaneDockStyle.Document: 
                    // The targeted overload clears the popup and runs DetachContainer again before
                    // docking pc into the MDI container.
                    var mdi = this.MdiContainer;
                    if (mdi != null)
                        DockPane(mdi, pc, PaneDockStyle.Document);
                    else
                        this.Root = this.Root.AddPane(pc);
                    break;
                case PaneDockStyle.Left:
                case PaneDockStyle.Right:
                case PaneDockStyle.Top:
                case PaneDockStyle.Bottom:
                case PaneDockStyle.Filled:
                    this.Root = this.Root.AddPane(pc);
                    break;
            }
        }

        /// <summary>
        /// Wraps a bare pane in a new PaneContainer, links the two in both directions, then docks
        /// that container by its UseDock.
        /// </summary>
        public void DockPane(Pane pane)
        {
            PaneContainer pcNew = new PaneContainer();
            // WithinReconfigure is raised while the dock, parent and pane are assigned.
            // Reconfigure is then called once explicitly, and the counter is lowered before
            // docking.
            ++pcNew.WithinReconfigure;
            pcNew.PaneDock = this;
            pcNew.ParentContainer = null;
            pcNew.Pane = pane;
            pane.PaneContainer = pcNew;
            pcNew.Reconfigure();
            --pcNew.WithinReconfigure;

            DockPane(pcNew);
        }

        /// <summary>
        /// Detaches pc and shows it in a new floating window. When rect is given, its location and
        /// size become the window's startup position, set before InitializeComponent.
        /// ToggleFloatingContainer passes the container's last visible bounds, so the container
        /// floats where it was last shown.
        /// </summary>
        public void FloatContainer(IPaneContainer pc, Rect? rect = null)
        {
            PaneContainer pc2 = (PaneContainer)pc;

            DetachContainer(pc);
            pc.LastDock = PaneDockStyle.Floating;
            FloatingPane window = new FloatingPane(pc);
            if (rect != null)
            {
                window.StartupLocation = rect.Value.Location;
                window.StartupSize = rect.Value.Size;
            }
            window.InitializeComponent();

            OpenFloating(window);
        }

        /// <summary>
        /// Owner is the Window that contains this dock. The Closed handler is attached before Open
        /// and removes the window from the list once it closes.
        /// </summary>
        protected void OpenFloating(FloatingPane window)
        {
            window.Owner = Window.GetWindow(this);

            _mFloatingPanes.Add(window);
            window.Closed += (sender, e) => { this._mFloatingPanes.Remove(((FloatingPane)sender)); };
            window.Open();
        }

        /// <summary>
        /// The last visible bounds and IsFloating are read before DetachContainer, which closes a
        /// floating window and removes the container from its place. A floating container returns
        /// to its LastStandardDock; any other container floats at the captured bounds.
        /// </summary>
        public void ToggleFloatingContainer(IPaneContainer pc)
        {
            PaneContainer pc2 = (PaneContainer)pc;
            Rect? rt = pc2.GetLastVisibleSize();
            bool isFloating = pc.IsFloating;
            CurrentPinned = null;
            DetachContainer(pc);
            if (isFloating)
            {
                pc.LastDock = pc.LastStandardDock;
                DockPane(pc);
            }
            else
            {
                FloatContainer(pc, rt);
            }
        }

        /// <summary>
        /// Unpins pc when it is pinned and pins it otherwise. When pc is a whole PinnedTabControl,
        /// every container in it is unpinned at once.
        /// </summary>
        public void TogglePinnedContainer(IPaneContainer pc)
        {
            bool isPinned = pc.IsPinned;
            CurrentPinned = null;

            if (pc is PinnedTabControl)
            {
                //This block was added to allow a whole container to be toggled at once
                // the normal flow for a pinned container got confused with grids in it
                PinnedTabControl ptc = pc as PinnedTabControl;
                // The loop runs over a snapshot because each DockPane call detaches a container
                // while the loop is still running.
                IPaneContainer[] containers = ptc.PaneContainers.ToArray();
                foreach (var ic in containers)
                {
                    // Each container is sent back to its last non-pinned dock.
                    ic.LastDock = ic.LastNonPinnedDock;
                    this.DockPane(ic);
                }
            }
            else
            {
                // Remove it so that calculation of the preferred dock position is not affected
                DetachContainer(pc);

                PaneDockStyle style = pc.UseDock;
                if (isPinned)
                {
                    // Restores the last standard dock. If none was recorded, the current pinned
                    // side maps to the matching edge; for example, PinnedLeft becomes Left.
                    pc.LastDock = pc.LastStandardDock;
                    if (pc.LastDock == null)
                    {
                        switch (style)
                        {
                            case PaneDockStyle.PinnedBottom: pc.LastDock = PaneDockStyle.Bottom; break;
                            case PaneDockStyle.PinnedLeft: pc.LastDock = PaneDockStyle.Left; break;
                            case PaneDockStyle.PinnedRight: pc.LastDock = PaneDockStyle.Right; break;
                            case PaneDockStyle.PinnedTop: pc.LastDock = PaneDockStyle.Top; break;
                        }
                    }
                    DockPane(pc);
                }
                else
                {
                    // A container inside another takes its parent's dock style, so it pins to the
                    // same side as its parent.
                    if (pc.ParentContainer != null)
                        style = pc.ParentContainer.UseDock;

                    // The floating case requires LastNonFloatingDock to have a value, because
                    // Nullable.Value throws when it is empty.
                    if (style == PaneDockStyle.Floating)
                        style = pc.LastNonFloatingDock.Value; // use preference if it has never been pinned

                    // Edge and pinned styles map to the matching pinned strip; for example, Left
                    // or PinnedLeft sets LastDock to PinnedLeft and adds pc to LeftDock.
                    switch (style)
                    {
                        case PaneDockStyle.PinnedLeft:
                        case PaneDockStyle.Left:
                            pc.LastDock = PaneDockStyle.PinnedLeft; LeftDock.AddPane(pc, PaneDockStyle.PinnedLeft); break;
                        case PaneDockStyle.PinnedRight:
                        case PaneDockStyle.Right:
                            pc.LastDock = PaneDockStyle.PinnedRight; RightDock.AddPane(pc, PaneDockStyle.PinnedRight); break;
                        case PaneDockStyle.PinnedTop:
                        case PaneDockStyle.Top:
                            pc.LastDock = PaneDockStyle.PinnedTop; TopDock.AddPane(pc, PaneDockStyle.PinnedTop); break;
                        case PaneDockStyle.PinnedBottom:
                        case PaneDockStyle.Bottom:
                            pc.LastDock = PaneDockStyle.PinnedBottom; BottomDock.AddPane(pc, PaneDockStyle.PinnedBottom); break;
                    }
                }
            }
        }
    }
}
