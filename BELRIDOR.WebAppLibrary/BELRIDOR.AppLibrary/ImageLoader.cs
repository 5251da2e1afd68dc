using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Collections.Generic;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	//------------------------------------------------------------
	public class ImageLoader
	{
		static ImageLoader _smDefault;
		public static ImageLoader Default
		{
			get
			{
				if (_smDefault == null) _smDefault = new ImageLoader();
				return _smDefault;
			}
		}

		private Dictionary< string,ImageSource > _mSources = new Dictionary<string,ImageSource>();
		private Dictionary<string, ImageSource> _mTransparentSources = new Dictionary<string, ImageSource>();

		private ImageLoader()
		{
		}

		public Image Clone(Image src)
		{
			if (src == null) return null;
			return new Image
				{
					Source = src.Source
				,	Stretch = src.Stretch
				};
		}

		public Image Get(IUrl url)
		{
			return Get(GetSource(url));
		}
		
		public Image Get(ImageSource src)
		{
			return new Image
			{
				Stretch = Stretch.None
			,	Source	= src
			};
		}
		
		public ImageSource GetSource(IUrl url)
		{
			string urlString = url.ToFileSystemPath();
			ImageSource ret;
			if (_mSources.TryGetValue(urlString, out ret))
			{
				return ret;
			}

			BitmapImage bi = new BitmapImage();
			bi.UriSource = url.ToSystemUri();
#if SILVERLIGHT
			System.Windows.Resources.StreamResourceInfo i = System.Windows.Application.GetResourceStream(url.ToSystemUri()); //avoid debug output
#endif
			_mSources[urlString] = bi;
			return bi;
		}

		public Image GetTransparent(string src)
		{
			return GetTransparent(new Url(src));
		}

		public Image GetTransparent(IUrl url)
		{
			return new Image
			{
				Stretch = Stretch.None
			,	Source = GetTransparentSource(url)
			};
		}
		
		public ImageSource GetTransparentSource(string src)
		{
			return GetTransparentSource(new Url(src));
		}

		public ImageSource GetTransparentSource(IUrl url)
		{
			ImageSource ret;
			if (_mTransparentSources.TryGetValue(url.ToString(), out ret))
			{
				return ret;
			}

			ret = GetSource(url);
			_mTransparentSources[url.ToString()] = ret;
			return ret;
		}

		public ImageSource GetDisabledSource(ImageSource src)
		{
			return src;
		}

		public ImageSource Image_Document_Generic
		{
			get { return GetTransparentSource("embedded:BELRIDOR.WebAppLibrary/Support/DocumentImages/Document_Generic.bmp");}
		}

		public ImageSource Image_AccordionOverflowDropdownButton
		{
			get { return GetTransparentSource("embedded:BELRIDOR.WebAppLibrary/Support/Images/AccordionOverflowDropdownButton.bmp");}
		}

		public ImageSource Image_DropdownMenu
		{
			get { return GetTransparentSource("embedded:BELRIDOR.WebAppLibrary/Support/Images/DropdownMenu.bmp"); }
		}

		public ImageSource Image_Company16x16
		{
			get { return GetTransparentSource("embedded:BELRIDOR.AppLibrary/Support/Images/Company16x16.ico"); }
		}

		public ImageSource Image_Company64x64
		{
			get { return GetTransparentSource("embedded:BELRIDOR.AppLibrary/Support/Images/Company64x64.ico"); }
		}

		public ImageSource Image_Company128x128
		{
			get { return GetTransparentSource("embedded:BELRIDOR.AppLibrary/Support/Images/Company128x128.ico"); }
		}

		ImageSource _mImage_Application128x128 = null;
		public ImageSource Image_Application128x128
		{
			get { if (_mImage_Application128x128 == null) return Image_Company128x128; else return _mImage_Application128x128; }
			set { _mImage_Application128x128 = value; }
		}
	}
}
