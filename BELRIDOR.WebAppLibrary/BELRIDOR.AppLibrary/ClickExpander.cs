/*
 * A horizontal StackPanel pairs a header, drawn rotated to read vertically, with a content
 * presenter that starts collapsed. The Header and Content properties read and write the two
 * presenters' Content, so callers set what is shown without touching the presenters directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
    public class ClickExpander : StackPanel
    {
        public object Header
        {
            get { return this._mHeader.Content; }
            set { this._mHeader.Content = value; }
        }

        /// <summary>
        /// This is a new property on the panel and forwards to the second, initially collapsed
        /// presenter.
        /// </summary>
        public object Content
        {
            get { return this._mContent.Content; }
            set { this._mContent.Content = value; }
        }

        private ContentPresenter _mHeader;
        private ContentPresenter _mContent;

        public ClickExpander()
        {
            Orientation = Orientation.Horizontal;
            
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Stretch;
            
            Background = new SolidColorBrush(Colors.Red);

            TransformGroup transformGroup = null;
            RotateTransform rotateTransform = null;
            TranslateTransform translateTransform = null;

            _mHeader = new ContentPresenter();
            this.Children.Add(_mHeader);

            // The layout slot stays 22 wide because a RenderTransform changes only drawing, not
            // measuring.
            _mHeader.Width = 22;
            _mHeader.Content = "Click Me";

            //只能先旋转再平移
            transformGroup = new TransformGroup();

            rotateTransform = new RotateTransform();
            // With the default origin at the top-left, -90 degrees turns the header
            // counterclockwise, so its text runs upward from that corner.
            rotateTransform.Angle = -90.0;
            transformGroup.Children.Add(rotateTransform);

            translateTransform = new TranslateTransform();
            // The group applies children in order, so this shift acts after the rotation and moves
            // the header 10 right; applied first, the rotation would turn the offset (10,0) into
            // (0,-10), moving it up instead.
            translateTransform.X = 10.0;
            transformGroup.Children.Add(translateTransform);

            _mHeader.RenderTransform = transformGroup;

            _mContent = new ContentPresenter();
            // While collapsed, the content takes no space and only the header shows.
            _mContent.Visibility = Visibility.Collapsed;
            _mContent.VerticalAlignment = VerticalAlignment.Stretch;
            _mContent.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.Children.Add(_mContent);
        }
    }
}
