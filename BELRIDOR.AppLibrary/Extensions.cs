/*
 * Saves a WPF BitmapSource to a URL in several steps: it picks an image encoder from the URL's
 * extension, encodes the bitmap as a single frame into an in-memory stream, and hands that stream
 * to the default file system to write to the URL.
 */
namespace BELRIDOR.AppLibrary {
    using System;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using BELRIDOR.AppLibrary;
    using BELRIDOR.FoundationLibrary;
    ///////////////////////////////////////////////////////////////////////////////////////////
    
    public static class ExtensionMethods_BitmapSource {
        /// <summary>Saves bitmap to a URL</summary>
        public static void Save(this BitmapSource self, IUrl url) {
            // The null value never reaches use, because the extension checks below either assign
            // an encoder or throw.
            BitmapEncoder encoder = null;

            // File type determines encoder to use
            if (url.HasExtensionIn("gif")) { encoder = new GifBitmapEncoder(); }
            else if (url.HasExtensionIn("png")) { encoder = new PngBitmapEncoder(); }
            else if (url.HasExtensionIn("jpg;jpeg")) { encoder = new JpegBitmapEncoder(); }
            else if (url.HasExtensionIn("bmp")) { encoder = new BmpBitmapEncoder(); }
            else if (url.HasExtensionIn("tif;tiff")) { encoder = new TiffBitmapEncoder(); }
            else { throw new Exception("Unsupported image extension"); }

            // Encode as a frame and place in stream
            encoder.Frames.Add(BitmapFrame.Create(self));
            // The memory stream is disposed when the using block ends, after WriteUrl has been
            // given it.
            using (var stream = new System.IO.MemoryStream()) {
                encoder.Save(stream);
                stream.Flush();
                FileSystem.Default.WriteUrl(stream, url);
            } // using
        } // Save
    } // ExtensionMethods_BitmapSource
} // namespace
