/*
 * A grid that holds, for one PaneDock, a root container and a pinned-tab target panel in the same
 * cell. The target panel is added last, so it draws above the container.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class PaneDockBody : Grid
    {
        private PaneDockRootContainer _mBottomDock = null;
        private PaneDock _mPaneDock = null;
        private PinnedTabTargetPanel _mTopDock = null;

        public PaneDockRootContainer BottomDock { get { return _mBottomDock; } }

        public PinnedTabTargetPanel TopDock { get { return _mTopDock; } }

        public PaneDockBody(PaneDock dock)
        {
            _mPaneDock = dock;

            _mBottomDock = new PaneDockRootContainer(dock);
            Children.Add(_mBottomDock);

            _mTopDock = new PinnedTabTargetPanel(dock);
            Children.Add(_mTopDock);
        }
    }

}
