/*
 * Holds a bitmap together with a drawing overlay, and loads, scales and saves them through URLs.
 * Load picks its path from the source: a bitmap already carried in the URL tag, a drawing file
 * that supplies only the overlay, a PNG whose text metadata holds a serialized overlay, or any
 * other format decoded by BitmapImage. Save writes the plain bitmap unless the target is a PNG
 * with overlay shapes. In that case it flattens the image and canvas into one bitmap and stores
 * the overlay text under the same metadata query that Load reads. The parameterless constructor
 * leaves ImageSource and Overlay null, so Load or the bitmap constructor must run before Scale,
 * Width or Save.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;
using System.Windows.Controls;


using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
  public class ImageDocument : DependencyObject
  {
    BitmapSource _mImageSource;
    public BitmapSource ImageSource
    {
      get { return _mImageSource; } set { _mImageSource = value; }
    }



    ImageOverlay _mOverlay;
    public ImageOverlay Overlay
    {
      get { return _mOverlay; } set { _mOverlay = value; }
    }
    public ImageDocument()
    {
    }

    public ImageDocument(BitmapSource src) : this()
    {
      Overlay = new ImageOverlay();
      ImageSource = src;
    }

    public IUrl SourceUrl { get; set; }

    public void Load(IUrl url)
    {
      SourceUrl = url;
      Overlay = new ImageOverlay();

      // A bitmap in the tag is used directly, so no file is mapped or decoded.
      if (url.Tag is BitmapSource)
      {
        ImageSource = url.Tag as BitmapSource;
        return;
      }

      MemoryStream source = FileSystem.Default.MapFile(url);

      // Only the overlay is replaced here, so ImageSource keeps whatever it held before this call.
      if (url.HasExtensionIn(FileExtensions.RalrarexDrawing.Extensions))
      {
        Overlay = ImageOverlay.Load(url);
        return;
      }

      if (url.HasExtensionIn("png"))
      {
        PngBitmapDecoder dec = new PngBitmapDecoder(source, BitmapCreateOptions.None, BitmapCacheOption.None);

        BitmapFrame f = dec.Frames[0];
        ImageSource = f;
        // The decoded frame is the flattened picture that Save writes, so an image carried by the
        // overlay takes its place when present.
        if (f.Metadata != null)
        {
          string s = (f.Metadata as BitmapMetadata).GetQuery(@"/Text/_NorreVel") as string;
          Overlay = ImageOverlay.Parse(s);

          if (Overlay.ImageSource != null)
            ImageSource = Overlay.ImageSource;
        }
        return;
      }

      BitmapImage image = new BitmapImage();

      image.BeginInit();

      image.StreamSource = source;

      image.EndInit();

      ImageSource = image;
    }


    public BitmapSource Scale(double sx, double sy)
    {
      TransformedBitmap transform = new TransformedBitmap();
      transform.BeginInit();
      transform.Source = ImageSource;

      transform.Transform = new ScaleTransform(sx, sy);
      transform.EndInit();

      BitmapSource b = transform;

      return b;
    }

    public BitmapSource ScaleToWidth(double newWidth)
    {
      double oldHeight = ImageSource.Height;
      double oldWidth = ImageSource.Width;

      
      // Uniform scaling keeps the aspect ratio, so an 800x600 image scaled to width 400 gets sx =
      // sy = 0.5 and becomes 400x300.
      double sx = newWidth / oldWidth;
      double sy = sx;

      return Scale(sx, sy);
    }

    public BitmapSource ScaleToHeight(double newHeight)
    {
      double oldHeight = ImageSource.Height;
      double oldWidth = ImageSource.Width;

      double sy = newHeight / oldHeight;
      double sx = sy;

      return Scale(sx, sy);
    }


    public void Save(IUrl url)
    {
      SourceUrl = url;

      if(!url.HasExtensionIn("png"))
      {
        ImageSource.Save(url);
        return;
      }

      // With no shapes on the canvas there is nothing to flatten, and the PNG is written without
      // overlay metadata.
      if(Overlay.CanvasFile.Content.Children.Count == 0)
      {
        ImageSource.Save(url);
        return;
      }

      // The overlay needs an image before it is serialized below, so it takes the current one if
      // it has none.
      if (Overlay.ImageSource == null)
        Overlay.ImageSource = ImageSource;

      Overlay.CanvasFile.UnparseInternal();

      Canvas c = Overlay.CanvasFile.Content.Clone<Canvas>();

      Size imgSize = new Size (ImageSource.Width, ImageSource.Height);

      // The grid is built and laid out by hand because it is never shown, so Measure and Arrange
      // give it the image's size before rendering.
      Grid grid = new Grid { Height = imgSize.Height, Width = imgSize.Width };

      System.Windows.Controls.Image i = new System.Windows.Controls.Image();
      // No stretching and top-left alignment keep image pixels at the same coordinates as the
      // canvas shapes drawn over them.
      i.Stretch = Stretch.None;
      i.VerticalAlignment = System.Windows.VerticalAlignment.Top;
      i.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      i.Source = ImageSource;

      grid.Children.Add(i);
      grid.Children.Add(c);

      grid.Measure(imgSize);
      grid.Arrange(new Rect(imgSize));

      BitmapSource source2 = grid.RenderToBitmap();

      BitmapMetadata extension = new BitmapMetadata("png");

      extension.SetQuery(@"/Text/_NorreVel", Overlay.SaveToString());

      BitmapFrame outputFrame = BitmapFrame.Create(source2, null, extension, null);

      PngBitmapEncoder encoder = new PngBitmapEncoder();
      encoder.Frames.Add(outputFrame);

      MemoryStream stream = new MemoryStream();
      encoder.Save(stream);
      stream.Flush();

      FileSystem.Default.WriteUrl(stream, url);
    }

    public double Width
    {
      // Rounded to whole device-independent units.
      get { return Math.Round(ImageSource.Width); }
    }

    public double Height
    {
      get { return Math.Round(ImageSource.Height); }
    }
  }
 
}
