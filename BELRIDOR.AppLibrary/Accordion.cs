using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

using fdn = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// A DockPanel with the overflow bar at the bottom and a grid above it. Row 0 shows the
    /// selected item's panel, row 1 is the splitter, and row 2 stacks the item headers that fit;
    /// the remaining items go to the overflow bar.
    /// </summary>
    public class Accordion : DockPanel
    {
        #region RoutedEvents
        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        public static readonly RoutedEvent ItemSelectedEvent = EventManager.RegisterRoutedEvent(
            "ItemSelectedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Accordion));

        // Provide CLR accessors for the event
        public event RoutedEventHandler ItemSelected
        {
            add { AddHandler(ItemSelectedEvent, value); }
            remove { RemoveHandler(ItemSelectedEvent, value); }
        }
        #endregion

        // This method raises the ItemSelected event
        public ItemSelectedEventRoutedEventArgs RaiseItemSelectedEvent(AccordionItem ai)
        {
            ItemSelectedEventRoutedEventArgs newEventArgs = new ItemSelectedEventRoutedEventArgs(Accordion.ItemSelectedEvent, this, ai);

            RaiseEvent(newEventArgs);

            return newEventArgs;
        }

        public event SelectionChangedEventHandler SelectionChanged;

        #region Controls
        public Grid SplitterPanel { get; internal set; }
        public AccordionBody BodyPanel { get; internal set; }
        public AccordionItemsBody BodyItemsPanel { get; internal set; }
        public GridSplitter Splitter { get; internal set; }
        public AccordionOverflowBar OverflowBar { get; internal set; }
        #endregion
        #region Properties
        List<AccordionItem> _mItems = new List<AccordionItem>();
        public IList<AccordionItem> Items
        {
            get
            {
                return _mItems;
            }
        }
        #endregion
        #region Selected
        public AccordionItem Selected
        {
            get
            {
                // Search
                foreach (AccordionItem ai in _mItems)
                {
                    if (ai.IsChecked == true)
                    {
                        return ai;
                    }
                }

                return null;
            }

            set
            {
                // Setting the current item again does nothing. Setting null unchecks every item
                // and empties the body.
                if (value == Selected)
                {
                    return;
                }

                // Set everything to false except for the item we want selected
                foreach (AccordionItem ai in _mItems)
                {
                    ai.IsChecked = ai == value ? true : false;
                }

                // Set...
                SetItem(Selected);
            }
        }
        #endregion
        #region Create
        public Accordion()
        {
            // Create
            OverflowBar = new AccordionOverflowBar();

            // Setup
            DockPanel.SetDock(OverflowBar, Dock.Bottom);
            Children.Add(OverflowBar);

            // Create
            SplitterPanel = new Grid();

            // Setup
            DockPanel.SetDock(SplitterPanel, Dock.Bottom);
            Children.Add(SplitterPanel);

            // Create
            BodyPanel = new AccordionBody();
            // Reconfigure resizes these parts itself, so their size changes are ignored while the
            // counter is raised to avoid re-entry.
            BodyPanel.SizeChanged += OnPartSizeChanged;

            // Create
            BodyItemsPanel = new AccordionItemsBody();
            BodyItemsPanel.SizeChanged += OnPartSizeChanged;

            // Intercept any CHX clicks
            this.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnItemChecked), true);

            // Go
            Setup();
        }

        void OnPartSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_mWithinReconfigure > 0)
            {
                return;
            }

            Reconfigure();
        }

        void OnItemChecked(object sender, RoutedEventArgs e)
        {
            // Make sure this is one of our accordion items
            AccordionItem ai = e.OriginalSource as AccordionItem;
            AccordionOverflowButton aob = e.OriginalSource as AccordionOverflowButton;

            if (aob != null)
            {
                ai = aob.AccordionItem;
            }

            if (ai == null)
            {
                return;
            }

            // Skip while we are still loading
            var sel = Custom.GetInLoad(this);
            // Checks made while the accordion is loading change nothing and raise no events.
            if (sel > 0)
            {
                return;
            }

            // Do not change if we're within the reconfigure
            if (_mWithinReconfigure > 0)
            {
                return;
            }

            // Only if we cannot have more that one thing selected at a time
            AccordionItem osel = SetItem(ai);
            AccordionItem nsel = Selected;

            if (this.SelectionChanged != null)
            {
                // Old
                List<AccordionItem> ls = new List<AccordionItem>();

                if (osel != null)
                {
                    ls.Add(osel);
                }

                // New
                List<AccordionItem> newly = new List<AccordionItem>();

                if (nsel != null)
                {
                    newly.Add(nsel);
                }

                // Go
                SelectionChanged(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, ls, newly));
            }

            // Raise Select Event
            RaiseItemSelectedEvent(Selected);
        }
        #endregion
        #region Manage
        /// <summary>
        /// Sets the item to be the selected item in the body panel
        /// </summary>
        /// <param name="sel"></param>
        AccordionItem SetItem(AccordionItem sel)
        {
            // Unchecks every item except sel, remembering the last checked one, and shows the
            // selected item's panel in the body. While the counter is above zero, OnItemChecked
            // and OnPartSizeChanged return early.
            AccordionItem oldsel = null;

            // This should never actually be mult-thread but just in case and we use a flag within reconfigure
            // it's important to protect that
            try
            {
                _mWithinReconfigure++;

                // This is the *focused* selected item
                if (sel != null)
                {
                    // Uncheck everything else
                    foreach (AccordionItem ai in _mItems)
                    {
                        if (ai != sel)
                        {
                            if (ai.IsChecked == true)
                            {
                                // Hold onto the old selected
                                oldsel = ai;
                            }

                            ai.IsChecked = false;
                        }
                    }
                }

                // Hook ownership of the selected item so we can see changes in the selected item correctly
                if (Selected != null)
                {
                    // The body is only replaced when it does not already hold the panel. A
                    // selected item with a null Panel leaves the body empty.
                    if (!BodyPanel.Children.Contains(Selected.Panel))
                    {
                        BodyPanel.Children.Clear();

                        if (Selected.Panel != null)
                        {
                            BodyPanel.Children.Add(Selected.Panel);
                        }
                    }
                } else
                {
                    BodyPanel.Children.Clear();
                }

            } finally
            {
                _mWithinReconfigure--;
            }

            return oldsel;
        }
        #endregion
        #region Methods
        public void Clear()
        {
            foreach (AccordionItem ai in _mItems)
            {
                // Panels are detached from the items before the body that holds them is emptied.
                ai.Panel = null;
            }

            // This has to be done *before* we clear the items list
            BodyPanel.Children.Clear();

            _mItems.Clear();

            // Go
            Reconfigure();
        }
        #endregion
        #region Update
        public void Add(AccordionItem e)
        {
            _mItems.Add(e);

            // Skip if we have not yet completed loading
            if (Custom.GetInLoad(this) > 0)
            {
                return;
            }

            // Update
            Reconfigure();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            Reconfigure();
        }

        int _mWithinReconfigure = 0;
        public void Reconfigure()
        {
            try
            {
                _mWithinReconfigure++;

                Reconfigure1();
            } finally
            {
                _mWithinReconfigure--;
            }
        }

        /// <summary>
        /// Example: height 400 and item height 30 give (400 − 30) / 2 = 185 and round(185 / 30) = 6
        /// rows. With 10 items, 4 go to the overflow bar. The header rows then take 180 and the
        /// body gets 400 − (180 + splitter + overflow height), floored at 0.
        /// </summary>
        protected void Reconfigure1()
        {
            // Initial
            double iih = GDP.Default.IconHolderSize;
            double oh = GDP.Default.IconHolderSize;
            double sh = GDP.Default.SplitterSize;

            double ll = ActualHeight;

            // Cut off overflow
            ll -= iih;

            // Check
            if (ll <= 0)
            {
                // The layout is left as is when the height does not exceed one icon holder.
                return;
            }

            if (_mItems.Count == 0)
            {
                BodyItemsPanel.Children.Clear();
                OverflowBar.Clear();
                OverflowBar.ContextMenu.Items.Clear();
                return;
            }

            // Import the overflow bar
            OverflowBar.Height = oh;

            // Set the next
            if (_mItems[0].Height > 0)
            {
                // The first item's height becomes the row height for all items; every visible item
                // is then set to it below, so the value stays consistent.
                iih = _mItems[0].Height;
            }

            // Check and update if more
            if (OverflowBar.Height > 0)
            {
                oh = OverflowBar.Height;
            }

            // Adjust visible size
            ll /= 2;

            // Size
            double th = Math.Round(ll / iih);

            // Upper - sometimes it thinks there is more room for an item that isn't really there
            th = Math.Min(th, _mItems.Count);

            // Default    
            double visibleItemCount = 0;

            // Based on
            if (_mItems.Count > 0)
            {
                visibleItemCount = Math.Round(ll / iih);

                // Check
                if (Splitter.IsDragging)
                {
                    Point p = Mouse.GetPosition(this);

                    ll = ActualHeight - (p.Y + oh);
                    visibleItemCount = Math.Round(ll / iih);
                }
            }

            // Lower
            visibleItemCount = Math.Min(th, visibleItemCount);
            visibleItemCount = Math.Max(visibleItemCount, 0);

            double hs = visibleItemCount * iih;

            // Format the panel
            double hm = ActualHeight - (hs + sh + oh);
            hm = Math.Max(hm, 0);

            // Draw the panel
            SplitterPanel.RowDefinitions[0].Height = new GridLength(hm, GridUnitType.Star);
            SplitterPanel.RowDefinitions[1].Height = new GridLength(sh, GridUnitType.Pixel);
            SplitterPanel.RowDefinitions[2].Height = new GridLength(hs, GridUnitType.Pixel);

            // Clear current
            BodyItemsPanel.Children.Clear();

            // Add the items that fit
            for (int i = 0; i < visibleItemCount; i++)
            {
                AccordionItem ai = _mItems[i];
                ai.Height = iih;
                BodyItemsPanel.Children.Add(ai);
            }

            // Clear the overflow
            OverflowBar.Clear();

            // Check if there are too many
            for (int i = (int) visibleItemCount; i < _mItems.Count; i++)
            {
                AccordionItem ai = _mItems[i];

                // Add here
                OverflowBar.Add(ai);
            }

            // Update menu
            OverflowBar.ContextMenu.Items.Clear();
            // The menu lists all items, not only the overflowed ones. The two-way binding keeps
            // each menu check mark in step with its item's IsChecked.
            foreach (AccordionItem ai in _mItems)
            {
                // Add
                MenuItem mi = new MenuItem();
                mi.Tag = ai;
                mi.Header = ai.Content;
                mi.IsCheckable = true;
                mi.Click += (object md, RoutedEventArgs rea) =>
                {
                    Selected = (AccordionItem) mi.Tag;
                };
                mi.Icon = ai.Icon;

                // Blind bind for now, this should be consistent we think against the AI in the overlow
                // so someone doing *that* action would see the context menu updated thereafter
                Binding b = new Binding("IsChecked");
                b.Source = ai;
                b.Mode = BindingMode.TwoWay;
                mi.SetBinding(MenuItem.IsCheckedProperty, b);

                OverflowBar.ContextMenu.Items.Add(mi);
            }
        }

        /// <summary>
        /// Builds the three grid rows and a new Splitter on every call. The row heights set here
        /// are replaced by Reconfigure1.
        /// </summary>
        public void Setup()
        {
            // Setup
            SplitterPanel.Children.Clear();
            SplitterPanel.RowDefinitions.Clear();
            BodyItemsPanel.Children.Clear();

            // 1. Body
            RowDefinition rdb = new RowDefinition();
            rdb.Height = new GridLength(100, GridUnitType.Star);
            SplitterPanel.RowDefinitions.Add(rdb);

            SplitterPanel.Children.Add(BodyPanel);

            Grid.SetRow(BodyPanel, 0);

            // 2. Splitter
            RowDefinition rds = new RowDefinition();
            rds.Height = new GridLength(100, GridUnitType.Pixel);
            SplitterPanel.RowDefinitions.Add(rds);

            Splitter = new GridSplitter();
            Splitter.Height = 5;
            Splitter.VerticalAlignment = VerticalAlignment.Stretch;
            Splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
            SplitterPanel.Children.Add(Splitter);

            Grid.SetRow(Splitter, 1);

            // 3. Accordion stack
            RowDefinition rda = new RowDefinition();
            rda.Height = new GridLength(GDP.Default.SplitterSize, GridUnitType.Star);
            SplitterPanel.RowDefinitions.Add(rda);

            SplitterPanel.Children.Add(BodyItemsPanel);

            Grid.SetRow(BodyItemsPanel, 2);
        }
        #endregion
    }
}
