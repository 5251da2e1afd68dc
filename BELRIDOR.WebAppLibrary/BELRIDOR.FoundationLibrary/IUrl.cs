/*
 * Defines the full contract of a location value: path parts, scheme, host, port, fragment and
 * query as strings; tests of kind such as local, relative, zip-contained or root; builders that
 * add or swap parts; conversions to relative, absolute, file-system and XML forms; and file-system
 * lookups for times, sizes and existence. Many conversions return the concrete Url rather than
 * IUrl, tying implementers to that class there. Named arguments can be read with typed fallbacks
 * and written back.
 */
using System;
using System.IO.IsolatedStorage;
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary
{
	public interface IUrl : IComparable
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

		/// <summary>
		/// The two extension checks accept either a raw string or an IExtensionList.
		/// </summary>
		string GetNameHashCode();
		bool HasExtensionIn (string s);
		bool HasExtensionIn (IExtensionList s);
		bool IsPrefixOf(IUrl longer);
		bool EqualsRootNormalized (IUrl other);

		/// <summary>
		/// Builders that extend the path by an extension, folder, file or zip-internal entry, each
		/// returning an IUrl for the caller to keep.
		/// </summary>
		IUrl AddExtension(string anExtension);
		IUrl AddFolder (string folderPath);
		IUrl AddFile(string path);
		IUrl AddFile(string name, string extension);
		IUrl AddWithinZipFile(string path);
		IUrl AddWithinZipFile(IUrl path);

		/// <summary>
		/// These conversions are typed to the concrete Url class while the group below returns
		/// IUrl; changing either return type changes every implementer.
		/// </summary>
		Url Clone();
		Url ToPathOnly();
		Url ToResolved(IUrl srcfile);
		Url ToAbsolute(IUrl parent);
		string ToRelativeFileSystemPath(IUrl parent);
		Url ToNoRoot();
		Url ToRelative(IUrl parent);
		Url ToRelativeFile(IUrl parent);
		Url ToRelativeRoot (IUrl parent);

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

		/// <summary>
		/// Both ToElement and ToAttributeElement have an overload taking an extra reference
		/// location.
		/// </summary>
		XElement ToElement();
		XElement ToElement(IUrl refurl);
		XElement ToAttributeElement();
		XElement ToAttributeElement(IUrl refurl);

		Url ToReplacedPrefix(IUrl root,IUrl srcfile);

		IUrlList ToUrlList();

		/// <summary>
		/// Isolated-storage members return System.IO.IsolatedStorage types.
		/// </summary>
		bool HasIsolatedScheme();
		string ToExpandedIsolatedFolder();
		string ToExpandedIsolatedPath();
		IsolatedStorageFile GetIsolatedStorage();
		IsolatedStorageFileStream CreateIsolatedStream();
		IsolatedStorageFileStream GetIsolatedStream();

		string ToFileSystemPath();
		string ToFolderPath();
		/// <summary>
		/// Declaring ToString with new here hides Object.ToString for calls made through an IUrl
		/// reference; a single public override in a class satisfies both.
		/// </summary>
		new string ToString();
		string ToUIString();
		string ToUIModifiedString(bool isModified);
		string ToNoScheme();
       	Uri ToSystemUri();
		string[] ToSegments();

		/// <summary>
		/// ExtractZipFile returns one location and hands back the archive through its out
		/// parameter.
		/// </summary>
		bool IsZipArchiveFor (IUrl file);
		IUrl ExtractZipFile(out IUrl zip);
		string InZipScheme{get;}

		DateTime GetLastAccessTime();
		DateTime GetLastWriteTime();
		DateTime GetCreationTime();

		/// <summary>
		/// Each Get time method has a Try twin; both return a non-nullable DateTime, so neither can
		/// report absence as null.
		/// </summary>
		DateTime TryGetLastAccessTime();
		DateTime TryGetLastWriteTime();
		DateTime TryGetCreationTime();

		/// <summary>
		/// This overload sits beside the CompareTo(object) inherited from IComparable, so
		/// implementers must provide both.
		/// </summary>
		int CompareTo(IUrl obj);
		bool EqualsPath(IUrl obj);
		long GetByteSize();
		long TryGetByteSize();
		bool DoesFolderExist();
		bool DoesFileExist();
		bool DoesExist();
		bool IsReadOnly();
		bool IsHidden();

		/// <summary>
		/// Argument readers take a fallback value def, except GetArgumentDate, which takes none and
		/// returns a nullable DateTime; the setters are overloaded by value type.
		/// </summary>
		IUrl FindStopFile(string name);
		string GetArgument(string name,string def);
		int GetArgumentInt(string name,int def);
		bool GetArgumentBool(string name,bool def);
		double GetArgumentDouble(string name,double def);
		System.Nullable<DateTime> GetArgumentDate(string name);
		void SetArgument(string name,string val);
		void SetArgument(string name,int val);
		void SetArgument(string name,bool val);
		void SetArgument(string name,double val);
		void SetArgument(string name,DateTime val);
	}
}
