/*
 * Lays out children as if turned a quarter turn: measuring swaps their desired width and height,
 * and arranging places each one at the left edge at a height derived from its width. The
 * two-argument constructor adds one element with a RotateTransform of the given angle.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
    public class RotatePanel : Panel
    {

        public RotatePanel()
        {
        }
        public RotatePanel(UIElement ui, double angle)
        {
            TransformGroup g = new TransformGroup();
            RotateTransform r = new RotateTransform();
            r.Angle = angle;
            
            g.Children.Add(r);
            
            ui.RenderTransform = g;
            Children.Add(ui);
        }
        /// <summary>
        /// Reports the largest desired height as the panel width and the largest desired width as
        /// the panel height.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (Children.FirstOrDefault() == null)
                return base.MeasureOverride (availableSize);
            
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
            }
            var height = Children.Max(child => child.DesiredSize.Width);
            var width = Children.Max(child => child.DesiredSize.Height);
            return new Size(width, height);
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                // Each child keeps its unrotated desired size; its top sits at half the panel
                // height plus half its width, e.g. height 100 and width 60 give 50 + 30 = 80.
                child.Arrange(new Rect(0, finalSize.Height/2+child.DesiredSize.Width/2, child.DesiredSize.Width, child.DesiredSize.Height));
            }

            return finalSize;
        }
    }
}
