/*
 * Declares the URL abstraction the libraries pass around: path and name parts, scheme, host, port,
 * fragment and query. It also declares conversions between relative, absolute, file-system,
 * zip-internal and isolated-storage forms. Transforms return a URL value, some typed as IUrl and
 * some as the concrete Url, so a caller that needs Url members must use one of the second kind. It
 * further covers file queries (existence, times, size, attributes), XElement serialization, and
 * typed get and set of query arguments in escaped and unescaped forms.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary
{
  /// <summary>
  /// Inheriting System.IComparable means an implementer needs CompareTo(object) as well as the
  /// CompareTo(IUrl) declared below.
  /// </summary>
  public interface IUrl : System.IComparable
  {
    string PathWithoutFragmentAndQuery { get; }
    string PathWithoutTrailingSlash { get; }
    string FolderPathWithTrailingSlash { get; }
    string FileSystemFolderPathWithTrailingSlash { get; }
    string Extension { get; }
    string Name { get; }
    string NameWithoutExtension { get; }
    string TopSegment { get; }
    bool IsKnownFolder { get; }
    bool EndsWithSlashLike { get; }
    bool IsLocalFile { get; }
    bool IsWithinZipFile { get; }
    bool IsZipArchive { get; }
    bool IsRelative { get; }
    bool IsAnchorName { get; }
    bool IsEmpty { get; }
    bool IsRoot { get; }
    bool OpenAsTemplate { get; }
    object Tag { get; }
    string OpenAs { get; }
    string Target { get; }
    string Title { get; }
    string TitleOrName { get; }
    string TitleOrNameWithoutExtension { get; }
    string UrlType { get; }


    string Scheme { get; }
    string Host { get; }
    int Port { get; }
    string Fragment { get; }
    string FragmentWithoutHash { get; }
    string Query { get; }
    string QueryWithoutQuestionMark { get; }

    string GetNameHashCode();
    bool HasExtensionIn(string s);
    bool HasExtensionIn(IExtensionList s);
    bool IsPrefixOf(IUrl longer);
    bool EqualsRootNormalized(IUrl other);

    IUrl AddExtension(string anExtension);
    IUrl AddFolder(string folderPath);
    IUrl AddFile(string path);
    IUrl AddFile(string name, string extension);

    IUrl AddWithinZipFile(string path);
    IUrl AddWithinZipFile(IUrl path);
    /// <summary>
    /// From Clone to ToRelativeRoot every method returns the concrete Url, except
    /// ToRelativeFileSystemPath, which returns a string. All the Add methods above return IUrl.
    /// </summary>
    Url Clone();
    Url ToPathOnly();
    Url ToResolved(IUrl srcfile);
    Url ToAbsolute(IUrl parent);
    string ToRelativeFileSystemPath(IUrl parent);
    Url ToNoRoot();
    Url ToRelative(IUrl parent);
    Url ToRelativeFile(IUrl parent);
    Url ToRelativeRoot(IUrl parent);

    IUrl ToFolder();
    IUrl ToPopLeft();
    IUrl ToKnownFolder();
    IUrl ToPathWithoutTrailingSlash();
    Url ToFileOnly();
    Url ToUrl();
    IUrl ToNameKeepingExtension(string nameWithoutExtension);
    IUrl ToName(string nameWithExtension);
    IUrl ToExtension(string newext);
    IUrl ToScheme(string s);


    XElement ToElement();
    XElement ToElement(IUrl refurl);
    XElement ToAttributeElement();
    XElement ToAttributeElement(IUrl refurl);
    Url ToReplacedPrefix(IUrl root, IUrl srcfile);
    IUrlList ToUrlList();

    bool HasIsolatedScheme();

    string ToExpandedIsolatedFolder();
    string ToExpandedIsolatedPath();
    System.IO.IsolatedStorage.IsolatedStorageFile GetIsolatedStorage();
    System.IO.IsolatedStorage.IsolatedStorageFileStream CreateIsolatedStream();
    System.IO.IsolatedStorage.IsolatedStorageFileStream GetIsolatedStream();
    bool DoesIsolatedStreamExist();

    string ToFileSystemPath();
    string ToFolderPath();
    /// <summary>
    /// A public override of object.ToString in the implementing class satisfies this member.
    /// </summary>
    string ToString();
    string ToUIString();
    string ToUIModifiedString(bool isModified);
    string ToNoScheme();
    System.Uri ToSystemUri();
    string[] ToSegments();

    bool IsZipArchiveFor(IUrl file);
    IUrl ExtractZipFile(out IUrl zip);
    string InZipScheme { get; }

    System.DateTime GetLastAccessTime();
    System.DateTime GetLastWriteTime();
    System.DateTime GetCreationTime();
    /// <summary>
    /// Each Try form keeps the return type of its plain counterpart and has no out flag, so
    /// whatever it does on failure has to show in the returned DateTime or long itself.
    /// </summary>
    System.DateTime TryGetLastAccessTime();
    System.DateTime TryGetLastWriteTime();
    System.DateTime TryGetCreationTime();

    int CompareTo(IUrl obj);
    bool EqualsPath(IUrl obj);
    long GetByteSize();
    long TryGetByteSize();

    bool DoesFolderExist();
    bool DoesFileExist();
    bool DoesExist();
    void BackupFile();
    bool IsReadOnly();
    bool IsHidden();

    IUrl FindStopFile(string name);

    /// <summary>
    /// Get arguments
    /// </summary>
    string GetArgument(string name, string def);
    /// <summary>
    /// Each getter takes a fallback def, except the Date getters. Those return a nullable DateTime,
    /// so they have no caller-chosen fallback and can return null.
    /// </summary>
    int GetArgumentInt(string name, int def);
    bool GetArgumentBool(string name, bool def);
    double GetArgumentDouble(string name, double def);
    System.DateTime? GetArgumentDate(string name);

    /// <summary>
    /// Set arguments
    /// </summary>
    void SetArgument(string name, string val);
    /// <summary>
    /// The overload is picked by argument type: SetArgument("n", 3) goes to the int form, and
    /// SetArgument("n", 3.0) goes to the double form.
    /// </summary>
    void SetArgument(string name, int val);
    void SetArgument(string name, bool val);
    void SetArgument(string name, double val);
    void SetArgument(string name, System.DateTime val);


    /// <summary>
    /// Get unescaped arguments
    /// </summary>
    string GetUnescapedArgument(string name, string def = null);
    /// <summary>
    /// Only the unescaped string getter has an optional def, defaulting to null. C# takes that
    /// default from the type a call is made through, so a class declaring another default gives a
    /// different result when called directly.
    /// </summary>
    int GetUnescapedArgumentInt(string name, int def);
    bool GetUnescapedArgumentBool(string name, bool def);
    double GetUnescapedArgumentDouble(string name, double def);
    System.DateTime? GetUnescapedArgumentDate(string name);

    /// <summary>
    /// Set unescaped arguments
    /// </summary>
    void SetUnescapedArgument(string name, string val);
    void SetUnescapedArgument(string name, int val);
    void SetUnescapedArgument(string name, bool val);
    void SetUnescapedArgument(string name, double val);
    void SetUnescapedArgument(string name, System.DateTime val);
  }
}
