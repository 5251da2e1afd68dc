/*
 * Wraps one IUrl as a row object for result grids, reading each display property from the url on
 * demand. Most getters return an empty string, zero, MinValue or null when the url is null.
 * Setting Name or Extension moves the file on disk and then replaces the url. The read-only and
 * hidden setters write file attributes through the file system.
 */
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System;

namespace BELRIDOR.AppLibrary
{
	public class UIUrl : FrameworkPropertyHolder
	{
		public IUrl Url { get; private set; }
		public string Folder { get; set; }
		
		string _mImageText;

		public string PresetUIType { get; set; }
		public LogEntry Exception { get; set; }			// Set if there was a problem computing this UIUrl
		public string ExceptionMessage
		{
			get
			{
				return Exception != null ? Exception.Message : "";
			}
		}

		public string UIType 
		{
			get
			{
				// Lookup order is the preset type, then the type the url reports, then the generic
				// "File"; a null url yields an empty string.
				if (PresetUIType != null) return PresetUIType;
				if (Url == null) return "";
				var s = Url.LookupFileType();
				if (s != null) return s;
				return "File";
			}
		}
		public string ImageText 
		{
			get
			{
				// Falls back to the file name until text is set; passing null text to the
				// constructor keeps this fallback.
				if (_mImageText != null) return _mImageText;
				return Name;
			}
			set 
			{
				_mImageText = value;
			}
		}
		public System.Windows.Media.ImageSource ImageSource
		{
			get
			{
				if (Url == null) return null;
				return ImageLoader.Default.GetSmallImageSourceForExtension(Url);
			}
		}
		public string Extension
		{
			get
			{
				return Url != null ? Url.Extension : "";
			}
			set
			{
				// The file is moved first and the url is swapped only afterwards, so if the move
				// throws, the object still points at the old file.
				var newUrl = Url.ToExtension(value);
				FileSystem.Default.MoveFile(Url, newUrl);
				Url = newUrl;
			}
		}
		public string Title
		{
			get
			{
				return Url != null ?Url.TitleOrNameWithoutExtension: "";
			}
		}
		public string NoSchemeFolderPath
		{
			get
			{
				return Url != null ? Url.ToFolder().ToNoScheme() : "";
			}
		}
		public string FolderPath
		{
			get
			{
				return Url != null ? Url.ToFolderPath() : "";
			}
		}
		public string Name
		{
			get
			{
				return Url != null ? Url.Name : "";
			}
			set
			{
				var newUrl = Url.ToName(value);
				FileSystem.Default.MoveFile(Url, newUrl);
				Url = newUrl;
			}
		}
		public DateTime LastWriteTime
		{
			get { return Url != null ? Url.TryGetLastWriteTime() : DateTime.MinValue; }
		}
		public DateTime CreationTime
		{
			get { return Url != null ? Url.TryGetCreationTime() : DateTime.MinValue; }
		}
		public string UISize
		{
			get
			{
				if (Url == null) return "";
				if (!Url.DoesFileExist()) return "n/a";
				var x = Url.GetByteSize();
				// Only exactly one byte takes the singular form; 0 gives "0 bytes" and 2048 gives
				// "2048 bytes".
				if (x == 1) return "1 byte";
				return string.Format("{0} bytes", x);
			}
		}
		public long ByteSize
		{
			get
			{
				return Url != null ? Url.GetByteSize() : 0;
			}
		}
		public bool IsReadOnly
		{
			get { return Url != null ? Url.IsReadOnly() : true; }
			set { FileSystem.Default.SetReadOnly(Url, value); }
		}
		public bool IsHidden
		{
			get { return Url != null ? Url.IsHidden() : false; }
			set { FileSystem.Default.SetHidden(Url, value); }
		}
		public UIUrl(IUrl url) : this(url, null)
		{
		}
		public UIUrl(IUrl url, string text)
		{
			ImageText = text;
			Url = url;
			// Folder is captured once here as a file-system path and is not updated when Name or
			// Extension later moves the file.
			if (url != null) Folder = url.ToFolder().ToFileSystemPath();
		}
		public UIUrl(string url, string text) : this(new Url(url), text)
		{
		}

		public override string  ToString()
		{
			return Url != null ? Url.ToString() : "";
		}
	}
}
