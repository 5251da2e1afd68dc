/*
 * Shows the docking targets while a pane is dragged, using one shared window whose toggle buttons
 * mark where the pane may dock. SetTarget moves and sizes the window over the outer container and
 * shows the four outer buttons. SetInnerTarget places a highlight over an inner container and
 * shows the centre group. As the pointer moves, SetTargetDock hit-tests the buttons in screen
 * coordinates and checks the one under the pointer. SelectedPaneDockStyle then gives the dock side
 * from that button's Tag, and SelectedTarget gives the container it applies to. Open hides every
 * target before showing the window, so nothing appears until a target is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary {
    /// <summary>
    /// This window holds the selects for the bull eyes
    /// </summary>
    public partial class PaneDragTargetWindow : Window {
        #region Static
        /// <summary>
        /// Created on first access to Default and reused after that.
        /// </summary>
        private static PaneDragTargetWindow _smDefault;
        public static PaneDragTargetWindow Default {
            get {
                if (_smDefault == null) {
                    _smDefault = new PaneDragTargetWindow();
                }
                return _smDefault;
            }
        }
        #endregion
        #region Fields
        private ToggleButton _mCurrentDock;
        private IPaneContainer _mSelected;
        private IPaneContainer _mSelectedInner;
        #endregion
        #region Properties
        /// <summary>
        /// The setter unchecks the previous button and checks the new one, so at most one target is
        /// checked through this property.
        /// </summary>
        public ToggleButton CurrentDock { 
            get { return _mCurrentDock; }
            set {
                if (value == _mCurrentDock) {
                    return;
                }
                if (_mCurrentDock != null) {
                    _mCurrentDock.IsChecked = false;
                }
                _mCurrentDock = value;
                if (_mCurrentDock != null) {
                    _mCurrentDock.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Reads the dock style that the constructor stored in the button's Tag; null when no
        /// button is under the pointer.
        /// </summary>
        public PaneDockStyle? SelectedPaneDockStyle {
            get {
                if (_mCurrentDock != null) {
                    return (PaneDockStyle)_mCurrentDock.Tag;
                }
                return null;
            }
        }
        /// <summary>
        /// Buttons in the inner group apply to the container passed to SetInnerTarget, and outer
        /// buttons apply to the container passed to SetTarget; the result is null when nothing is
        /// checked.
        /// </summary>
        public IPaneContainer SelectedTarget {
            get {
                if (_mCurrentDock == _mTargetDockPaneBottom) {
                    return _mSelectedInner;
                }
                if (_mCurrentDock == _mTargetDockPaneTop) {
                    return _mSelectedInner;
                }
                if (_mCurrentDock == _mTargetDockPaneLeft) {
                    return _mSelectedInner;
                }
                if (_mCurrentDock == _mTargetDockPaneRight) {
                    return _mSelectedInner;
                }
                if (_mCurrentDock == _mTargetDockPaneInto) {
                    return _mSelectedInner;
                }
                if (_mCurrentDock == _mTargetDockLeft) {
                    return _mSelected;
                }
                if (_mCurrentDock == _mTargetDockRight) {
                    return _mSelected;
                }
                if (_mCurrentDock == _mTargetDockTop) {
                    return _mSelected;
                }
                if (_mCurrentDock == _mTargetDockBottom) {
                    return _mSelected;
                }
                return null;
            }
        }

        /// <summary>
        /// FindTargetDock tests buttons in this list's order: the outer buttons first, then the
        /// inner group.
        /// </summary>
        private List<ToggleButton> _mTargets = new List<ToggleButton>();
        #endregion
        #region Constructor
        public PaneDragTargetWindow() {
            InitializeComponent();
            _mTargets.Add(_mTargetDockLeft);
            _mTargets.Add(_mTargetDockRight);
            _mTargets.Add(_mTargetDockTop);
            _mTargets.Add(_mTargetDockBottom);


            _mTargets.Add(_mTargetDockPaneBottom);
            _mTargets.Add(_mTargetDockPaneTop);
            _mTargets.Add(_mTargetDockPaneLeft);
            _mTargets.Add(_mTargetDockPaneRight);
            _mTargets.Add(_mTargetDockPaneInto);

            // The inner centre button maps to Filled, meaning the pane is docked into the target
            // container.
            _mTargetDockLeft.Tag = PaneDockStyle.Left;
            _mTargetDockRight.Tag = PaneDockStyle.Right;
            _mTargetDockTop.Tag = PaneDockStyle.Top;
            _mTargetDockBottom.Tag = PaneDockStyle.Bottom;

            _mTargetDockPaneLeft.Tag = PaneDockStyle.Left;
            _mTargetDockPaneRight.Tag = PaneDockStyle.Right;
            _mTargetDockPaneTop.Tag = PaneDockStyle.Top;
            _mTargetDockPaneBottom.Tag = PaneDockStyle.Bottom;
            _mTargetDockPaneInto.Tag = PaneDockStyle.Filled;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Converts each button's top-left corner to screen coordinates and tests the point against
        /// the button's actual size. The first match in _mTargets wins, and null means no match.
        /// Example: a 30x30 button whose corner is at screen (100,200) contains (110,215).
        /// </summary>
        public ToggleButton FindTargetDock(Point screen) {
            foreach (ToggleButton button in _mTargets) {
                Point loc = button.PointToScreen(new Point(0, 0));
                Rect bounds = new Rect(loc, new Size(button.ActualWidth, button.ActualHeight));
                if (bounds.Contains(screen)) {
                    return button;
                }
            }
            return null;
        }
        public void Open() {
            _mTargetDockLeft.Visibility = Visibility.Hidden;
            _mTargetDockRight.Visibility = Visibility.Hidden;
            _mTargetDockTop.Visibility = Visibility.Hidden;
            _mTargetDockBottom.Visibility = Visibility.Hidden;
            _mTargetCenter.Visibility = Visibility.Hidden;
            Show();
        }
        /// <summary>
        /// Places _mInnerTarget over the container in this window's own coordinates by converting
        /// its corner to screen coordinates and back; a null container hides the centre targets.
        /// </summary>
        public void SetInnerTarget(IPaneContainer el) {
            _mSelectedInner = el;
            var el2 = el as PaneContainer;
            if (el == null) {
                _mTargetCenter.Visibility = Visibility.Hidden;
                return;
            }
            Point loc = el2.PointToScreen(new Point(0, 0));
            loc = this.PointFromScreen(loc);
            Canvas.SetLeft(_mInnerTarget, loc.X);
            Canvas.SetTop(_mInnerTarget, loc.Y);
            _mInnerTarget.Width = el2.ActualWidth;
            _mInnerTarget.Height = el2.ActualHeight;
            _mTargetCenter.Visibility = Visibility.Visible;

        }
        /// <summary>
        /// Clears any checked target first, so a dock choice made for the previous container is not
        /// reported for this one.
        /// </summary>
        public void SetTarget(IPaneContainer el) {
            _mSelected = el;
            var el2 = el as PaneContainer;
            CurrentDock = null;
            _mTargetDockLeft.IsChecked = false;
            _mTargetDockRight.IsChecked = false;
            _mTargetDockTop.IsChecked = false;
            _mTargetDockBottom.IsChecked = false;
            if (el == null) {
                _mTargetDockLeft.Visibility = Visibility.Hidden;
                _mTargetDockRight.Visibility = Visibility.Hidden;
                _mTargetDockTop.Visibility = Visibility.Hidden;
                _mTargetDockBottom.Visibility = Visibility.Hidden;
                return;
            }
            // Moves and sizes the window to cover the container's screen area before showing the
            // outer buttons.
            Point loc = el2.PointToScreen(new Point(0, 0));
            Left = loc.X;
            Top = loc.Y;
            Width = el2.ActualWidth;
            Height = el2.ActualHeight;
            _mTargetDockLeft.Visibility = Visibility.Visible;
            _mTargetDockRight.Visibility = Visibility.Visible;
            _mTargetDockTop.Visibility = Visibility.Visible;
            _mTargetDockBottom.Visibility = Visibility.Visible;
        }
        public void SetTargetDock(Point screen) {
            CurrentDock = FindTargetDock(screen);
        }
        #endregion
    }
}
