using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Shows an image document: the image with its overlay canvas of shapes on top, scaled, under a
    /// selection layer that selects, moves and sizes the shapes of the overlay.
    /// </summary>
    public class ImageView : Grid
    {
        Grid _mContent;
        Image _mImage;
        Canvas _mOverlayCanvas;
        ScaleTransform _mScaleTransform;
        ImageDocument _mImageDocument;

        public Image Image
        {
            get { return _mImage; }
        }
        public Canvas OverlayCanvas
        {
            get { return _mOverlayCanvas; }
        }
        public SelectionLayer SelectionLayer { get; private set; }
        public double Scale
        {
            get { return _mScaleTransform.ScaleX; }
            set
            {
                _mScaleTransform.ScaleX = value;
                _mScaleTransform.ScaleY = value;
            }
        }
        public ImageDocument ImageDocument
        {
            get { return _mImageDocument; }
            set
            {
                _mImageDocument = value;
                SelectionLayer.RemoveFrames();
                _mContent.Children.Remove(_mOverlayCanvas);
                _mImage.Source = value != null ? value.ImageSource : null;
                if (value != null && value.Overlay != null)
                    _mOverlayCanvas = value.Overlay.CanvasFile.Content;
                else
                    _mOverlayCanvas = new Canvas();
                _mContent.Children.Add(_mOverlayCanvas);
                SelectionLayer.SelectionRoot = _mOverlayCanvas;
            }
        }
        public ImageView()
        {
            _mImage = new Image();
            _mImage.Stretch = Stretch.None;
            _mImage.HorizontalAlignment = HorizontalAlignment.Left;
            _mImage.VerticalAlignment = VerticalAlignment.Top;
            _mOverlayCanvas = new Canvas();
            _mContent = new Grid();
            _mContent.Children.Add(_mImage);
            _mContent.Children.Add(_mOverlayCanvas);
            _mScaleTransform = new ScaleTransform(1, 1);
            _mContent.LayoutTransform = _mScaleTransform;
            SelectionLayer = new SelectionLayer(_mContent);
            SelectionLayer.EnableSelection = true;
            SelectionLayer.Focusable = true;
            SelectionLayer.SelectionRoot = _mOverlayCanvas;
            Children.Add(SelectionLayer);
        }
    }
}
