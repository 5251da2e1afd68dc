/*
 * Wraps an IUrl with display-ready properties that fall back to empty strings, DateTime.MinValue
 * or 0 when no URL is set. The Name and Extension setters move the file through FileSystem.Default
 * and then point Url at the new location, so later reads describe the renamed file. The IsReadOnly
 * and IsHidden setters change file attributes directly. Folder is computed once in the constructor
 * and is not changed by renames.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using BELRIDOR.FoundationLibrary;

// UIUrl is a property holder that is intended to wrap IUrls.
namespace BELRIDOR.AppLibrary
{
  public class UIUrl : FrameworkPropertyHolder
  {
    /// <summary>
    /// When this is null, ImageText falls back to Name.
    /// </summary>
    private string _mImageText;

    public IUrl Url { get; private set; }
    public string Folder { get; set; }
    public string PresetUIType { get; set; }
    public LogEntry Exception { get; set; }

    public string ExceptionMessage
    {
      get { if (this.Exception != null) return this.Exception.Message; else return ""; }
    }

    public string UIType
    {
      get
      {
        // The order of precedence is PresetUIType, then an empty string when there is no URL, then
        // the looked-up file type, then "File" when the lookup returns null.
        if (this.PresetUIType != null) return this.PresetUIType;
        else if (this.Url == null) return "";
        else
        {
          string t = Url.LookupFileType();
          if (t != null) return t;
          else return "File";
        }
      }
    }

    public string ImageText
    {
      // A wrapper made with UIUrl(url), which passes null text, reads as the file name here.
      get { if (this._mImageText != null) return this._mImageText; else return this.Name; }
      set { this._mImageText = value; }
    }

    public ImageSource ImageSource
    {
      get
      {
        if (Url == null) return null;
        else return null;
      }
    }

    public string Extension
    {
      get { if (Url == null) return ""; else return Url.Extension; }
      set
      {
        // Needs a non-null Url; the file is moved to the same name with the new extension before
        // Url is replaced.
        var target = Url.ToExtension(value);
        FileSystem.Default.MoveFile(Url, target);
        this.Url = target;
      }
    }

    public string Title
    {
      get { if (Url == null) return ""; else return Url.TitleOrNameWithoutExtension; }
    }

    public string Name
    {
      get { if (Url == null) return ""; else return Url.Name; }
      set
      {
        // Needs a non-null Url; the file on disk is moved first, and Url changes only after the
        // move returns.
        var target = Url.ToName(value);
        FileSystem.Default.MoveFile(Url, target);
        this.Url = target;
      }
    }

    public DateTime LastWriteTime
    {
      get { if (Url == null) return DateTime.MinValue; else return Url.TryGetLastWriteTime(); }
    }

    public DateTime CreationTime
    {
      get { if (Url == null) return DateTime.MinValue; else return Url.TryGetCreationTime(); }
    }

    public string UISize
    {
      get 
      {
        if (Url == null) return "";
        else if (!Url.DoesFileExist()) return "n/a";
        else {
          // For example, 1 gives "1 byte" and 2048 gives "2048 bytes"; a missing file gives "n/a",
          // and no URL gives an empty string.
          long i = Url.GetByteSize();
          if (i == 1) return "1 byte";
          else return i + " bytes";
        }
      }
    }

    public long ByteSize
    {
      get { if (Url == null) return 0; else return Url.GetByteSize(); }
    }

    public bool IsReadOnly
    {
      // With no URL this reports true, unlike IsHidden, which reports false.
      get { if (Url == null) return true; else return Url.IsReadOnly(); }
      set
      {
        FileSystem.Default.SetReadOnly(Url, value);
      }
    }

    public bool IsHidden
    {
      get { if (Url == null) return false; else return Url.IsHidden(); }
      set
      {
        FileSystem.Default.SetHidden(Url, value);
      }
    }

    public UIUrl(IUrl url)
      : this(url, null)
    {
    }

    public UIUrl(IUrl url, string text)
    {
      this.ImageText = text;
      this.Url = url;
      // Folder stays null when url is null; otherwise it holds the file system path of the URL's
      // folder.
      if (url != null) Folder = url.ToFolder().ToFileSystemPath();
    }

    /// <summary>
    /// The string is parsed into a Url before it is passed to the main constructor.
    /// </summary>
    public UIUrl(string url, string text)
      : this(new Url(url), text)
    {
    }

    public override string ToString()
    {
      if (Url == null) return ""; else return Url.ToString();
    }
  }
}
