/*
 * Pairs a bitmap with a XAML canvas file and turns both into one base64 string and back. The
 * layout is a 4-byte PNG length, the PNG bytes, a 4-byte text length, then the canvas text in
 * UTF-8; Parse reads the fields in the same order. Load instead builds an overlay from a XAML file
 * holding only a canvas and leaves the image unset. The constructor always starts with an empty
 * canvas file and calls SaveToInternal on it.
 */
namespace BELRIDOR.AppLibrary
{
    using System.IO;
    using System.Text;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;
    using BELRIDOR.FoundationLibrary;
    using System;

    public class ImageOverlay
    {
        private BitmapSource _mImageSource;
        private XamlCanvasFile _mCanvas;

        public BitmapSource ImageSource
        {
            get { return _mImageSource; }
            set { _mImageSource = value; }
        }

        public XamlCanvasFile CanvasFile
        {
            get { return _mCanvas; }
            set { _mCanvas = value; }
        }

        public ImageOverlay()
        {
            _mCanvas = new XamlCanvasFile();
            _mCanvas.SaveToInternal();
        }

        /// <summary>
        /// Will contain the image and the canvas file, encoded as a base64 string
        /// </summary>
        public string SaveToString()
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            // ImageSource must be set before saving, because the frame is created from it.
            BitmapFrame frame = BitmapFrame.Create(_mImageSource);
            encoder.Frames.Add(frame);
            MemoryStream imageStream = new MemoryStream();
            encoder.Save(imageStream);
            imageStream.Flush();

            string s = CanvasFile.SaveToString();
            byte[] buffer = Encoding.UTF8.GetBytes(s);

            MemoryStream stm = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stm);

            // BinaryWriter writes each int as four little-endian bytes, which ReadInt32 in Parse
            // reads back.
            bw.Write((int)imageStream.Length);
            // GetBuffer returns the backing array, which can be longer than the data, so only
            // Length bytes are copied.
            bw.Write(imageStream.GetBuffer(), 0, (int)imageStream.Length);
            bw.Write(buffer.Length);
            bw.Write(buffer);
            bw.Flush();
            stm.Flush();

            string data = Convert.ToBase64String(stm.GetBuffer());
            return data;
        }


        /// <summary>
        /// Reads the image and the canvas file from a base64 string written by SaveToString
        /// </summary>
        public static ImageOverlay Parse(string x)
        {
            ImageOverlay res = new ImageOverlay();
            // When x.IsNull() is true, the result has no image and keeps the empty canvas from the
            // constructor.
            if (x.IsNull())
            {
                return res;
            }

            byte[] buffer = Convert.FromBase64String(x);

            MemoryStream stm = new MemoryStream(buffer);
            BinaryReader br = new BinaryReader(stm);

            int imageStreamLength = br.ReadInt32();
            byte[] imageStreamBuffer = br.ReadBytes(imageStreamLength);

            MemoryStream imageStream = new MemoryStream(imageStreamBuffer);
            // With BitmapCacheOption.None the frame can decode from imageStream on demand, so that
            // stream must stay undisposed while the image is in use. Only the first frame is
            // taken.
            PngBitmapDecoder decoder = new PngBitmapDecoder(imageStream, BitmapCreateOptions.None, BitmapCacheOption.None);
            BitmapFrame frame = decoder.Frames[0];
            res.ImageSource = frame;

            // The text length follows straight after the PNG bytes; this read order must match the
            // write order in SaveToString.
            int bufferLength = br.ReadInt32();
            byte[] charbuffer = br.ReadBytes(bufferLength);

            string s = Encoding.UTF8.GetString(charbuffer);
            // After loading the text, SaveToInternal is called again, as the constructor does for
            // the empty canvas.
            res.CanvasFile.Load(s);
            res.CanvasFile.SaveToInternal();

            return res;
        }

        /// <param name="url">this is the url of a file containing saved xaml canvas</param>
        /// <returns>ImageOverlay object</returns>
        public static ImageOverlay Load(IUrl url)
        {
            ImageOverlay res = new ImageOverlay();
            string s = FileSystem.Default.ReadString(url);
            object o = XamlReader.Parse(s);
            if (o is Page)
            {
                Page page = o as Page;
                Canvas c = page.Content as Canvas;
                if (c != null)
                {
                    // The page's content is cleared first, so the canvas is detached from the page
                    // before the canvas file takes it.
                    page.Content = null;
                    res.CanvasFile.Content = c;
                }
            }
            else if (o is Canvas)
            {
                res.CanvasFile.Content = o as Canvas;
            }
            else
            {
                throw new NotSupportedException();
            }

            return res;
        }


    }
}
