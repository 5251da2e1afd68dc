/*
 * Grid that hosts an ImageView inside a ScrollViewer whose scroll bars appear only when the image
 * is larger than the visible area. Image and ImageDocument pass straight through to the inner
 * view.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class ImageEditorView : Grid
    {
        ImageView _mImageView;
        ScrollViewer _mScrollView;

        public Image Image
        {
            get { return _mImageView.Image; }
        }
        public ImageView ImageView
        {
            get { return _mImageView; }
        }
        public ImageDocument ImageDocument
        {
            get { return _mImageView.ImageDocument; }
            set { _mImageView.ImageDocument = value; }
        }
        public ImageEditorView()
        {
            _mScrollView = new ScrollViewer();
            _mScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            _mScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Children.Add(_mScrollView);
            _mImageView = new ImageView();
            // The 16-unit margin leaves space around the image inside the scrolled area.
            _mImageView.Margin = new Thickness(16);
            _mScrollView.Content = _mImageView;
        }
    }
}
