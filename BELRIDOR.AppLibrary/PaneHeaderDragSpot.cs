/*
 * A button whose constructor calls a virtual, empty InitializeComponent so subclasses can add
 * content; such an override runs before the subclass's own constructor body.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class PaneHeaderDragSpot : Button
    {
        public PaneHeaderDragSpot()
        {
            InitializeComponent();
        }
        protected virtual void InitializeComponent()
        {
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
        }
    }
}
