/*
 * Shows a 2-wide black bar on a Canvas to mark a drop position: Set moves it to the rectangle's
 * top left and gives it the rectangle's height, or hides it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
    public class DropTargetCaret : Border
    {
        public DropTargetCaret()
        {
            Width = 2;
            Background = Brushes.Black;
            // Hidden from hit testing, so mouse and drag input reaches the elements beneath it.
            IsHitTestVisible = false;
            Visibility = Visibility.Hidden;
        }

        public void Set(Rect? rect)
        {
            if (rect == null || rect.Value.IsEmpty)
            {
                Visibility = Visibility.Hidden;
                return;
            }
            Canvas.SetLeft(this, rect.Value.X);
            Canvas.SetTop(this, rect.Value.Y);
            Height = rect.Value.Height;
            Visibility = Visibility.Visible;
        }
    }
}
