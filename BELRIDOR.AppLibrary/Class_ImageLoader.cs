/*
 * Converts and caches images for WPF. Icons, bitmaps and shell file-type icons are loaded through
 * System.Drawing or the Win32 shell, turned into WPF ImageSource objects, and kept in per-instance
 * dictionaries keyed by URL or extension. Those caches are shared across callers only because
 * everyone goes through the single Default instance. Bitmap paths funnel into GetImageSource and
 * CreateBitmapSourceFromHBitmap, which mark one colour transparent (Magenta by default) and copy
 * the pixels through a GDI handle; .ico URLs are routed to GetIconFrame instead. A small helper
 * class also exposes a WPF window's handle as a Windows Forms owner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using BELRIDOR.FoundationLibrary;

using Stretch = System.Windows.Media.Stretch;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Image = System.Windows.Controls.Image;

namespace BELRIDOR.AppLibrary
{
  public class ImageLoader
  {
    private static ImageLoader _smDefault;

    /// <summary>
    /// Private, so the only instance is the one Default creates on first access.
    /// </summary>
    ImageLoader() {}

    public static ImageLoader Default
    {
      get
      {
        if (null == _smDefault)
          _smDefault = new ImageLoader();
        return _smDefault;
      }
    }

    /// <summary>
    /// Icon frames are keyed by URL text with the requested size appended, so "a.ico" at size 16 is
    /// stored under "a.ico16".
    /// </summary>
    Dictionary<string, BitmapFrame> _mIcoFrames = new Dictionary<string, BitmapFrame>();
    /// <summary>
    /// Large shell icons keyed by extension, with "folder" for URLs that have none. Every file
    /// sharing an extension gets the icon fetched for the first one.
    /// </summary>
    Dictionary<string, ImageSource> _mExtensions = new Dictionary<string, ImageSource>();
    /// <summary>
    /// Small icons keyed by extension, by the full URL text for "exe", and by "folder" for folders;
    /// SetIconForExtension can fill entries ahead of time.
    /// </summary>
    Dictionary<string, ImageSource> _mSmallExtensions = new Dictionary<string, ImageSource>();
    Dictionary<string, ImageSource> _mSources = new Dictionary<string, ImageSource>();
    Dictionary<string, ImageSource> _mTransparentSources = new Dictionary<string, ImageSource>();

    ImageSource _mImage_Application128x128;

    public ImageSource Image_AccordionOverflowDropdownButton {get {return GetTransparentSource("embedded:BELRIDOR.AppLibrary/Support/Images/AccordionOverflowDropdownButton.bmp");}}
    public ImageSource Image_DropdownMenu {get {return GetTransparentSource("embedded:BELRIDOR.AppLibrary/Support/Images/DropdownMenu.bmp");}}
    public ImageSource Image_Document_Generic {get {return GetTransparentSource("embedded:BELRIDOR.AppLibrary/Support/DocumentImages/Document_Generic.bmp");}}

    /// <summary>
    /// Retrieve an icon frame from the specified Url. This is often an *.ico file.
    /// </summary>
    public BitmapFrame GetIconFrame(IUrl url) {return GetIconFrame(url, 0);}
    /// <summary>
    /// A size of 0 means "take the first frame". Otherwise the last frame whose pixel width equals
    /// size wins, falling back to the first frame when none match; for example, with frames 16, 32
    /// and 48 and size 32, the 32-wide frame is returned.
    /// </summary>
    public BitmapFrame GetIconFrame(IUrl url, int size)
    {
      var key = url.ToString() + size;
      BitmapFrame f = null;
      if (_mIcoFrames.TryGetValue(key, out f))
        return f;
      System.Drawing.Icon i = null;
      // Embedded and manifest URLs have no file on disk, so the icon is read from the stream
      // FileSystem opens; other schemes are read by path.
      if (url.Scheme == Url.EmbeddedScheme || url.Scheme == Url.ManifestScheme)
      {
        var file = FileSystem.Default.OpenFile(url);
        i = new System.Drawing.Icon(file);
      }
      else
      {
        i = new System.Drawing.Icon(url.ToFileSystemPath());
      }

      // The GDI icon is re-serialized to .ico bytes so IconBitmapDecoder can expose its frames to
      // WPF.
      var ms = new MemoryStream();
      i.Save(ms);
      var ibd = new IconBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);
      var result = ibd.Frames[0];
      foreach (var fr in ibd.Frames)
        if (size > 0 && fr.PixelWidth == size)
          result = fr;
      _mIcoFrames[key] = result;
      return result;
    }
    /// <summary>
    /// Retrieve the "associated" icon from a file system path [like ~/.exe].
    /// </summary>
    public BitmapFrame GetFileSystemIconFrame(IUrl url)
    {
      // Not cached: each call asks Windows again for the icon associated with the file and returns
      // its first frame.
      var i = System.Drawing.Icon.ExtractAssociatedIcon(url.ToFileSystemPath());
      var ms = new MemoryStream();
      i.Save(ms);
      var ibd = new IconBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);
      var result = ibd.Frames[0];
      return result;
    }

    /// <summary>
    /// Encodes the WPF image as BMP in memory and reads it back as a GDI bitmap. Position is reset
    /// to 0 because Save leaves the stream at its end. The cast throws InvalidCastException if s is
    /// not a BitmapSource.
    /// </summary>
    public System.Drawing.Bitmap GetWindowsFormBitmap(System.Windows.Media.ImageSource s)
    {
      MemoryStream ms = new MemoryStream();
      var dummyMs = new BmpBitmapEncoder();
      dummyMs.Frames.Add(BitmapFrame.Create((BitmapSource)s));
      dummyMs.Save(ms);
      ms.Position = 0;
      var b = (System.Drawing.Bitmap) System.Drawing.Image.FromStream(ms);
      return b;
    }
    /// <summary>
    /// Runs the same BMP round trip as GetWindowsFormBitmap, then goes through an HICON and the
    /// .ico format, so the result is a BitmapImage decoded from icon bytes.
    /// </summary>
    public ImageSource GetIconSource(System.Windows.Media.ImageSource s)
    {
      MemoryStream ms = new MemoryStream();
      var dummyMs = new BmpBitmapEncoder();
      dummyMs.Frames.Add(BitmapFrame.Create((BitmapSource)s));
      dummyMs.Save(ms);
      ms.Position = 0;
      var b = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(ms);
      var loDummy = b.GetHicon();
      var ms2 = new MemoryStream();
      var i = System.Drawing.Icon.FromHandle(loDummy);
      i.Save(ms2);
      ms2.Position = 0;
      var bi = new BitmapImage();
      bi.BeginInit();
      bi.StreamSource = ms2;
      bi.EndInit();
      return bi;
    }
    // Large Image Source. Typically a 32x32 icon.
    public ImageSource GetLargeImageSourceForExtension(IUrl url)
    {
      var ext = url.Extension;
      if (ext == "")
        ext = "folder";
      ImageSource src = null;
      if (_mExtensions.TryGetValue(ext, out src))
        return src;
      // Only misses reach the shell, and the result is stored under the normalized key, so
      // "folder" holds whatever the first extensionless URL produced.
      src = GetLargeImageSourceForExtension1(url);
      _mExtensions[ext] = src;
      return src;
    }
    public ImageSource GetLargeImageSourceForExtension1(IUrl url)
    {
      var ext = url.Extension;
      // An application-supplied app:Extensions/<ext>.ico, read at 32x32, takes priority over the
      // shell icon.
      var path = new Url(string.Format("app:Extensions/{0}.ico", ext));
      if (path.DoesFileExist())
      {
        using (var loIcon = new System.Drawing.Icon(path.ToFileSystemPath(), new System.Drawing.Size(32, 32)))
        {
          using (var bitmap = loIcon.ToBitmap())
          {
            bitmap.Tag = new Url(url);
            return GetImageSource(bitmap);
          }
        }
      }
      var shinfo = new SHFILEINFO();
      var file = url.ToFileSystemPath();
      // SHGFI_USEFILEATTRIBUTES lets the shell pick an icon from the name alone, so the file need
      // not exist.
      Win32.SHGetFileInfo(file, 0, ref shinfo, (uint) Marshal.SizeOf(shinfo), Win32.SHGFI_LARGEICON | Win32.SHGFI_ICON | Win32.SHGFI_USEFILEATTRIBUTES);
      System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
      System.Drawing.Bitmap bmp = icon.ToBitmap();
      bmp.Tag = new Url(url);
      return (GetImageSource(bmp));
    }
    // Small Image for Extension. Typically a 16x16 icon.
    public Image GetSmallImageForExtension(IUrl url)
    {
      return new Image { Stretch = Stretch.None, Source = GetSmallImageSourceForExtension(url) };
    }
    public ImageSource GetSmallImageSourceForExtension(IUrl url)
    {
      var ext = url.Extension;
      // Executables each carry their own icon, so they are cached per full URL rather than sharing
      // the "exe" key.
      if (ext == "exe")
        ext = url.ToString();
      // This check comes after the exe rule, so a folder-like URL always ends up under "folder".
      if (url.EndsWithSlashLike || url.DoesFolderExist())
        ext = "folder";
      ImageSource src = null;
      if (_mSmallExtensions.TryGetValue(ext, out src))
        return src;
      src = GetSmallImageSourceForExtension1(url);
      _mSmallExtensions[ext] = src;
      return src;
    }
    /// <summary>
    /// Loads a 16x16 icon from url and overwrites the small-icon cache entry for ext, so later
    /// lookups skip the shell. ext must match the key GetSmallImageSourceForExtension would
    /// compute.
    /// </summary>
    public void SetIconForExtension(string ext, IUrl url)
    {
      using (var loFile = FileSystem.Default.OpenFile(url))
      {
        var loIcon = new System.Drawing.Icon(loFile, 16, 16);
        var lo = loIcon.ToBitmap();
        lo.Tag = new Url(url);
        _mSmallExtensions[ext] = GetImageSource(lo);
      }
    }
    public ImageSource GetSmallImageSourceForExtension1(IUrl url)
    {
      var ext = url.Extension;
      // Folders use the image of a new ViewCloseFolderCommand instead of a shell icon.
      if (url.EndsWithSlashLike || url.DoesFolderExist())
        return new ViewCloseFolderCommand().ImageSource;
      var shinfo = new SHFILEINFO();
      var file = url.ToFileSystemPath();
      Win32.SHGetFileInfo(file, 0, ref shinfo, (uint) Marshal.SizeOf(shinfo), (Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON | Win32.SHGFI_USEFILEATTRIBUTES));
      System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
      System.Drawing.Bitmap bmp = icon.ToBitmap();
      bmp.Tag = new Url(url);
      return GetImageSource(bmp);
    }
    /// <summary>
    /// A WPF element can have only one parent, so the copy is a new Image that shares the same
    /// Source and stretch settings. Returns null for null input.
    /// </summary>
    public Image Clone(Image src)
    {
      if (null == src) return null;
      return new Image {Source = src.Source, Stretch = src.Stretch, StretchDirection = src.StretchDirection};
    }
    // Gets an image from the specified source.
    public Image Get(IUrl url)
    {
      // Unlike GetSource, this builds a new BitmapImage on every call and caches nothing.
      var loDummy = new Image();
      loDummy.Stretch = Stretch.None;
      var loBitmapImage2 = new BitmapImage();
      loBitmapImage2.BeginInit();
      loBitmapImage2.UriSource = url.ToSystemUri();
      loBitmapImage2.EndInit();
      loDummy.Source = loBitmapImage2;
      return loDummy;
    }
    public Image Get(ImageSource src)
    {
      return new Image {Stretch = Stretch.None, Source = src};
    }
    public ImageSource GetImageSource(System.Drawing.Bitmap bm)
    {
      return GetImageSource(bm, System.Drawing.Color.Magenta);
    }
    // Converts a Bitmap to an ImageSource. The specified color is set to be
    // transparent first (typically Magenta for icons).
    public ImageSource GetImageSource(System.Drawing.Bitmap bm, System.Drawing.Color clr)
    {
      // MakeTransparent changes the caller's bitmap in place before the copy is made.
      bm.MakeTransparent(clr);
      return CreateBitmapSourceFromHBitmap(bm);
    }
    public ImageSource CreateBitmapSourceFromHBitmap(System.Drawing.Bitmap bm)
    {
      // GetHbitmap creates a GDI object that this method owns. The finally block deletes it once
      // WPF has its own source, including when creation throws.
      var hBitmap = bm.GetHbitmap();
      try
      {
        var loSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bm.Width, bm.Height));
        return loSource;
      }
      finally
      {
        DeleteObject(hBitmap);
      }
    }
    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);
    // Gets an image source from the specified source.
    public ImageSource GetSource(IUrl url)
    {
      // Relative URLs are resolved against the startup path first, so the same file reached by
      // different relative forms shares one cache entry.
      url = url.ToAbsolute(Url.StartupPath);
      var key = url.ToFileSystemPath();
      ImageSource src = null;
      if (_mSources.TryGetValue(key, out src))
        return src;
      var loSource2 = new BitmapImage();
      loSource2.BeginInit();
      loSource2.UriSource = url.ToSystemUri();
      loSource2.EndInit();
      _mSources[key] = loSource2;
      return loSource2;
    }
    // Gets an image from the specified source whose transparent color is Magenta.
    public Image GetTransparent(string src)
    {
      return GetTransparent(new Url(src));
    }
    public Image GetTransparent(IUrl url)
    {
      return new Image { Stretch = Stretch.None, Source = GetTransparentSource(url) };
    }
    // Gets an image source from the specified source whose transparent color is Magenta.
    public ImageSource GetTransparentSource(string src)
    {
      return GetTransparentSource(new Url(src));
    }
    public ImageSource GetTransparentSource(IUrl url, System.Drawing.Color clr)
    {
      url = url.ToAbsolute(Url.StartupPath);
      ImageSource lo = null;
      // Entries are keyed by the absolute URL alone, so one cached image serves every colour
      // passed for that URL.
      if (_mTransparentSources.TryGetValue(url.ToString(), out lo))
        return lo;
      System.Drawing.Bitmap bmp = null;
      if (url.Scheme == Url.EmbeddedScheme || url.Scheme == Url.ManifestScheme)
      {
        var file = FileSystem.Default.OpenFile(url);
        bmp = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(file);
        bmp.MakeTransparent(clr);
      }
        else
      {
        bmp = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(url.ToFileSystemPath());
        bmp.MakeTransparent(clr);
      }
      lo = CreateBitmapSourceFromHBitmap(bmp);
      _mTransparentSources[url.ToString()] = lo;
      return lo;
    }

    public ImageSource GetTransparentSource(IUrl url)
    {
      // Icons keep their own transparency and go through GetIconFrame at size 0, which gives the
      // first frame.
      if (url.HasExtensionIn("ico"))
        return GetIconFrame(url);
      return GetTransparentSource(url, System.Drawing.Color.Magenta);
    }
    public ImageSource GetTransparentSource(IUrl url, int size)
    {
      if (url.HasExtensionIn("ico"))
        return GetIconFrame(url, size);
      // size applies only to icons; bitmaps ignore it and use the same Magenta cache entry.
      return GetTransparentSource(url, System.Drawing.Color.Magenta);
    }
    

    // Lowers saturation of a source to 0%.
    public ImageSource GetDisabledSource(ImageSource src)
    {
      // Converts to a 32-bit float greyscale format; src must be a BitmapSource or the cast
      // throws.
      var lo = new FormatConvertedBitmap();
      lo.BeginInit();
      lo.DestinationFormat = PixelFormats.Gray32Float;
      lo.Source = (BitmapSource) src;
      lo.EndInit();
      return lo;
    }
    public ImageSource Image_Company16x16 { get { return GetTransparentSource("embedded:BELRIDOR.AppLibrary/Support/Images/Company16x16.ico"); } }
    public ImageSource Image_Company64x64 { get { return GetTransparentSource("embedded:BELRIDOR.AppLibrary/Support/Images/Company64x64.ico"); } }
    public ImageSource Image_Company128x128 { get { return GetTransparentSource("embedded:BELRIDOR.AppLibrary/Support/Images/Company128x128.ico"); } }
    /// <summary>
    /// Falls back to Image_Company128x128 until a value is set; assigning null restores the
    /// fallback.
    /// </summary>
    public ImageSource Image_Application128x128 { get { return null == _mImage_Application128x128 ? Image_Company128x128 : _mImage_Application128x128; } set { _mImage_Application128x128 = value; } }
  }

  /// <summary>
  /// Lets a WPF Window act as the owner for Windows Forms APIs that expect IWin32Window. The handle
  /// is captured once at construction, and WindowInteropHelper gives IntPtr.Zero if the window has
  /// no native handle yet.
  /// </summary>
  public class Win32Window : System.Windows.Forms.IWin32Window
  {
    public IntPtr Handle {get;set;}

    public Win32Window(Window refw)
    {
      var helper = new WindowInteropHelper(refw);
      Handle = helper.Handle;
    }
  }

}
