/*
 * A toggle button that acts as a pinned tab. Checking it clears the dock's target panel and docks
 * this tab's pane container there, on the side where the enclosing PinnedTabControl is docked;
 * unchecking removes it again. A close button in the template raises the bubbling CloseTab event.
 * The icon source is kept in a field and pushed into the template's PART_Icon whenever the
 * template is applied or the source changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PinnedTabItem : ToggleButton
    {
        /// <summary>
        /// The three attached properties default to 0, Left and true, and each change re-measures
        /// the parent.
        /// </summary>
        public static readonly DependencyProperty XHeaderAngleProperty;
        private ImageSource _mImageSource = null;
        public static readonly RoutedEvent CloseTabEvent;
        public static readonly DependencyProperty TabStripPlacementProperty;
        public static readonly DependencyProperty ShowMarginProperty;
        
        #region Explicit constructors

        static PinnedTabItem()
        {
            XHeaderAngleProperty = DependencyProperty.RegisterAttached("XHeaderAngle", typeof (double),
                                                                       typeof (PinnedTabItem),
                                                                       new FrameworkPropertyMetadata((double)0,
                                                                                                     FrameworkPropertyMetadataOptions.AffectsParentMeasure
                                                                                                         , null, null));
            CloseTabEvent = EventManager.RegisterRoutedEvent("CloseTab", RoutingStrategy.Bubble,
                                                             typeof (RoutedEventHandler),
                                                             typeof (PinnedTabItem));
            TabStripPlacementProperty = DependencyProperty.RegisterAttached("TabStripPlacement", typeof (Dock),
                                                                            typeof (PinnedTabItem),
                                                                            new FrameworkPropertyMetadata(Dock.Left, 
                                                                                FrameworkPropertyMetadataOptions.AffectsParentMeasure , null, null));

            ShowMarginProperty = DependencyProperty.RegisterAttached("ShowMargin", typeof(bool),
                                                            typeof(PinnedTabItem),
                                                            new FrameworkPropertyMetadata(true,
                                                                FrameworkPropertyMetadataOptions.AffectsParentMeasure, null, null));



            // Points the default style key at this type so the theme's PinnedTabItem style is
            // used.
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata(typeof (PinnedTabItem));
            DefaultStyleKeyProperty.OverrideMetadata(typeof (PinnedTabItem), metadata);
        }

        /// <summary>
        /// The dock is required, because TargetPanel reads through PaneDock.
        /// </summary>
        public PinnedTabItem(PaneDock dock)
        {
            PaneDock = dock;
        }
        #endregion

        #region Event registration

        public event RoutedEventHandler CloseTab
        {
            add { AddHandler(CloseTabEvent, value); }
            remove { RemoveHandler(CloseTabEvent, value); }
        }

        private void closeButton_Click(object sender,
                                       RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CloseTabEvent,this));
        }

        #endregion

        #region Parent overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The close part is optional; without it no CloseTab event is raised.
            Button closeButton = GetTemplateChild("PART_CloseButton") as Button;
            if (closeButton != null)
                closeButton.Click += new RoutedEventHandler(closeButton_Click);

            if (Icon != null)
            {
                // Applies an image source that was set before the template existed.
                Icon.Source = _mImageSource;
            }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);


            // Clearing first removes whatever another tab docked, so only one pane shows at a
            // time.
            TargetPanel.Children.Clear();

            // A tab without a container leaves the panel empty.
            if (PaneContainer == null)
            {
                return;
            }

            ((PaneContainer)PaneContainer).MinHeight = 200;
            ((PaneContainer)PaneContainer).MinWidth = 200;

            // Docks the container along the side given by TargetDockStyle.
            TargetPanel.DockChild((PaneContainer)PaneContainer, TargetDockStyle);
       }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
        }

        protected void OnPreviewItemChecked(object sender, RoutedEventArgs e)
        {
            // Events raised by this tab are ignored; any other checked item unchecks it.
            if (e.OriginalSource == this)
            {
                return;
            }

            IsChecked = false;
        }
        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);

            // Docking a null child undocks the pane, and this is done only while the panel is in a
            // tree.
            if (TargetPanel.Parent != null)
            {
                /* no event */
                TargetPanel.DockChild(null, TargetDockStyle);
            }
        }
        #endregion
        
        #region Properties
        public double XHeaderAngle
        {
            get
            {
                return (double)GetValue(XHeaderAngleProperty);
            }
            set
            {
                SetValue(XHeaderAngleProperty, value);
            }
        }
        private static object XHeaderAngleReadCallBack(DependencyObject d, object value)
        {
            return value;
        }

        public IPaneContainer PaneContainer { get; set; }

        public PaneDock PaneDock { get; set; }

        /// <summary>
        /// Null before the template is applied; a PART_Icon that is not an Image throws on the
        /// cast.
        /// </summary>
        public Image Icon
        {
            get
            {
                Image icon = (Image)GetTemplateChild("PART_Icon");
                return icon;
            }
        }

        public ImageSource ImageSource {
            get
            {
                return _mImageSource;
            }
            set
            {
                _mImageSource = value;
                if (Icon != null)
                {
                    Icon.Source = _mImageSource;
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree and yields null when the tab is not inside a PinnedTabControl.
        /// </summary>
        public PinnedTabControl PinnedTabControl
        {
            get
            {
                return this.FindVisualAncestor<PinnedTabControl>();
            }
        }


        /// <summary>
        /// DockPanel.GetDock throws ArgumentNullException when there is no enclosing
        /// PinnedTabControl.
        /// </summary>
        public Dock TargetDockStyle
        {
            get
            {
                return DockPanel.GetDock(PinnedTabControl);
            }
        }

        /// <summary>
        /// Every tab of the same dock shares this one panel.
        /// </summary>
        public PinnedTabTargetPanel TargetPanel
        {
            get
            {
                return PaneDock.CenterDock.TopDock;
            }
        }

        public Dock TabStripPlacement
        {
            get
            {
                return (Dock)GetValue(TabStripPlacementProperty);
            }
            set
            {
                SetValue(TabStripPlacementProperty, value);
            }
        }
        private static object TabStripPlacementReadCallBack(DependencyObject d, object value)
        {
            return value;
        }

        public bool ShowMargin
        {
            get
            {
                return (bool)GetValue(ShowMarginProperty);
            }
            set
            {
                SetValue(ShowMarginProperty, value);
            }
        }
        private static object ShowMarginReadCallBack(DependencyObject d, object value)
        {
            return value;
        }

       #endregion
    }
}
