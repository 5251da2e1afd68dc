/*
 * A user control keeps one selector as the single child of a Grid and fills it with an Accordion
 * built from the Panes collection. Reconfigure creates the Accordion once, installs it as that
 * child, then rebuilds its items as one AccordionItem per pane, with the pane's Caption as header
 * and the pane itself as content. When the selection changes, the selected pane's
 * InitializeComponent runs, so panes are set up as they are opened. Panes added after a rebuild
 * appear only after Reconfigure is called again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
    public class PaneSelector : UserControl
    {
        Accordion _mAccordion;
        Grid _mSelectorProxy;
        public Accordion Accordion
        {
            get { return _mAccordion; }
            set { _mAccordion = value; }
        }
        public Grid Body
        {
            get { return _mSelectorProxy; }
            set { _mSelectorProxy = value; }
        }

        ObservableCollection<Pane> _mPanes;
        public ObservableCollection<Pane> Panes { get { return _mPanes; } set { _mPanes = value; } }

        /// <summary>
        /// The getter treats Body's first child as the selector, so any other element placed first
        /// makes the cast fail.
        /// </summary>
        public ItemsControl Selector
        {
            get
            {
                return (Body.Children.Count == 0
                    ? null
                    : (ItemsControl)Body.Children[0]);
            }

            set
            {
                // Assigning the current selector returns early; assigning null removes the current
                // one and leaves Body empty.
                if (value == Selector) return;
                if (Selector != null)
                {
                    Body.Children.Remove(Selector);
                }
                if (value != null) Body.Children.Add(value);
            }
        }

        public PaneSelector()
        {
            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalAlignment = HorizontalAlignment.Stretch;

            //全部填充
            VerticalContentAlignment = VerticalAlignment.Stretch;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;

            this.Panes = new ObservableCollection<Pane>();

            _mSelectorProxy = new Grid();
            this.Content = this._mSelectorProxy;
        }

        public void Reconfigure()
        {
            //重新加载面板
            ReconfigureAsAccordion();
        }

        public void ReconfigureAsAccordion()
        {
            // The Accordion and its handler are made only once, so repeated calls never attach the
            // handler twice.
            if (Accordion == null)
            {
                Accordion = new Accordion();
                Accordion.HorizontalAlignment = HorizontalAlignment.Stretch;
                Accordion.VerticalAlignment = VerticalAlignment.Stretch;

                Accordion.VerticalContentAlignment = VerticalAlignment.Stretch;
                Accordion.HorizontalContentAlignment = HorizontalAlignment.Stretch;

                Accordion.BorderThickness = new Thickness(0.0);

                Accordion.SelectedItemsChanged += new NotifyCollectionChangedEventHandler(Accordion_SelectedItemsChanged);
            }

            Selector = Accordion;

            // Clearing each old item's content releases its pane before the items are dropped, so
            // the loop below can hand the same pane to a new item.
            foreach (object oldItem in Accordion.Items)
            {
                AccordionItem oldAccordionItem = oldItem as AccordionItem;
                if (oldAccordionItem != null) oldAccordionItem.Content = null;
            }
            Accordion.Items.Clear();

            // Items follow the order of Panes; an empty collection leaves an empty Accordion.
            foreach (Pane pane in this.Panes)
            {
                AccordionItem item = new AccordionItem();

                item.Header = pane.Caption;
                item.Content = pane;

                //全部填充
                item.HorizontalAlignment = HorizontalAlignment.Stretch;
                item.VerticalAlignment = VerticalAlignment.Stretch;

                item.VerticalContentAlignment = VerticalAlignment.Stretch;
                item.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                Accordion.Items.Add(item);
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return base.ArrangeOverride(finalSize);
        }

        void Accordion_SelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the single SelectedItem is used, and items whose content is not a Pane are
            // skipped; the pane is initialized again every time it becomes selected.
            AccordionItem item = Accordion.SelectedItem as AccordionItem;
            if (item == null) return;
            Pane outlookPane = item.Content as Pane;
            if (outlookPane == null) return;

            outlookPane.InitializeComponent();
        }
    }
}
