/*
 * Wraps a System.Uri together with a separately held query string and display metadata (title,
 * target, tag, open-as, type, known-folder flag), and does path arithmetic over file, web and
 * custom schemes such as embedded resources, isolated storage and entries inside zip archives.
 * Text enters through the string constructor, which rewrites app:, resources:, drive-letter and
 * backslash paths into file URLs and moves everything from the first '?' into the separate query;
 * ToString joins them again. Mutating members (Make*, Append*, Pop* and the property setters)
 * rebuild the inner Uri from path text and put the query and fragment back themselves, while To*
 * and Add* members clone first and change only the copy. Static properties compute special folders
 * on first read and cache them, several derived from one another, and file queries are handed to
 * FileSystem.Default.
 */
namespace BELRIDOR.FoundationLibrary
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Diagnostics;
	using System.IO;
	using System.IO.IsolatedStorage;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Net.Mime;
	using System.Net.Sockets;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Security.Permissions;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Dispatcher;
	using System.ServiceModel.Description;
	using System.Text;
	using System.Windows;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.XPath;
	using BELRIDOR.FoundationLibrary;

	public class Url : IUrl, IComparable
	{
		/// <summary>
		/// Holds scheme, host, path and fragment but never the query, which lives in _mQuery; null
		/// means an empty url, and most getters below test for null and answer "" or false instead
		/// of throwing.
		/// </summary>
		internal System.Uri _mInternalUri = null;
		/// <summary>
		/// Either null or text starting with '?', because the Query setter adds the mark; ToString
		/// appends it to the inner Uri text.
		/// </summary>
		private string _mQuery = null;

		/// <summary>
		/// Shared by every instance: parsed extension lists keyed by the exact string passed to
		/// GetExtensionList, so "zip;jar" is parsed once and then reused.
		/// </summary>
		static Dictionary<string,ExtensionList> _smExtensionLists = new Dictionary<string, ExtensionList>();

		/// <summary>
		/// Cached special-folder urls, filled by the matching static property on first read; where
		/// that property has a setter, assigning it replaces the cached value.
		/// </summary>
		private static IUrl _smCommonApplicationDataPath;
		private static IUrl _smCompanyTempPath;
		private static IUrl _smCompanySharedInstallPath;
		private static IUrl _smCodeBaseFolder;
		private static IUrl _smStartupPath;
		private static IUrl _smExecutablePath;
		private static IUrl _smUserApplicationDataPath;
		private static IUrl _smUserRoamingApplicationDataPath;
		private static IUrl _smUserDocumentsPath;
		private static IUrl _smUserPicturesPath;
		private static IUrl _smUserTempPath;
		private static IUrl _smTempPath;
		private static IUrl _smApplicationTempPath;
		private static IUrl _smCompanyRoamingUserApplicationDataPath;

		/// <summary>
		/// Builds a new dictionary from the query on every call using the UrlQuery parse method, so
		/// edits to the returned object change nothing until written back through
		/// SetUnescapedArgument.
		/// </summary>
		public CustomStringDictionary GetUnescapedDictionary()
		 {
			return new CustomStringDictionary(this.QueryWithoutQuestionMark, StringParseMethod.UrlQuery);
		 }

		/// <summary>
		/// Each Get*Argument call reparses the whole query; defv is handed to the dictionary as the
		/// value for a missing argument.
		/// </summary>
		public string GetUnescapedArgument(string argname, string defv = null) {
				return
					this.GetUnescapedDictionary().GetString(argname, defv);
			}

			public bool GetUnescapedArgumentBool(string argname, bool defv)
			{
				return this.GetUnescapedDictionary().GetBool(argname, defv);
			}

			public int GetUnescapedArgumentInt(string argname, int defv)
			{
				return this.GetUnescapedDictionary().GetInt(argname, defv);
			}

			public double GetUnescapedArgumentDouble(string argname, double defv)
			{
				return this.GetUnescapedDictionary().GetDouble(argname, defv);
			}

			public DateTime? GetUnescapedArgumentDate(string argname)
			{
				return this.GetUnescapedDictionary().GetDate(argname);
			}

			/// <summary>
			/// The typed overloads turn the value into text with Value.GetStringValue (fallback "")
			/// and defer to the string overload.
			/// </summary>
			public void SetUnescapedArgument(string argname, bool value)
			{
				this.SetUnescapedArgument(argname, Value.GetStringValue(value, ""));
			}

			/// <summary>
			/// Read, change, write back: the query is parsed, the key is set, and the serialized
			/// dictionary replaces the query through QueryWithoutQuestionMark, which adds the '?'.
			/// A null value is assigned to the key as is; SetArgument removes the key instead.
			/// </summary>
			public void SetUnescapedArgument(string argname, string value)
			{
				var args = this.GetUnescapedDictionary();
				args[argname] = value;
				this.QueryWithoutQuestionMark = args.ToString();
			}

			public void SetUnescapedArgument(string argname, int value)
			{
				this.SetUnescapedArgument(argname, Value.GetStringValue(value, ""));
			}

			public void SetUnescapedArgument(string argname, double value)
			{
				this.SetUnescapedArgument(argname, Value.GetStringValue(value, ""));
			}

			public void SetUnescapedArgument(string argname, DateTime value)
			{
				this.SetUnescapedArgument(argname, Value.GetStringValue(value, ""));
			}


			/// <summary>
			/// Memoizes parsing per distinct extensions string in the shared static cache.
			/// </summary>
			public static IExtensionList GetExtensionList(string extensions)
			{
				ExtensionList list = null;
				if(_smExtensionLists.TryGetValue(extensions,out list))
				{
					return list;
				}

				list = new ExtensionList(extensions);
				_smExtensionLists[extensions] = list;
				return list;
			}

			/// <summary>
			/// Without a ';' the string is one extension compared to Extension (already lowercased)
			/// through EqualsIgnoreCase, so "PNG" matches "a.png"; with a ';' the cached list
			/// decides, as in "png;jpg".
			/// </summary>
			public bool HasExtensionIn(string extensions)
			{
				if(extensions.IndexOf(';')==-1)
				{
					return this.Extension.EqualsIgnoreCase(extensions);
				}
				else
				{	
					return Url.GetExtensionList(extensions).ContainsExtension(this.Extension);
				}
			}

			public bool HasExtensionIn(IExtensionList extensions)
			{
				return extensions.ContainsExtension(this.Extension);
			}

			#region Xml

			public XElement ToAttributeElement()
			{
				return this.ToAttributeElement(null);
			}

			/// <summary>
			/// Stores the address relative to refurl's folder (see ToRelativeFile) in an Address
			/// attribute, so a document can be moved together with the files it points to;
			/// FromAttributeElement reverses this.
			/// </summary>
			public XElement ToAttributeElement(IUrl refurl)
			{
				XElement element = new XElement("Url");
				element.SetAttributeValue("Address", this.ToRelativeFile(refurl).ToString());
				this.WriteElement(element);
				return element;
			}

			/// <summary>
			/// KnownFolder is written only when true and Tag only when it is a string, since
			/// ReadElement reads Tag back as text; XElement.SetAttributeValue with a null value
			/// leaves no attribute, so unset properties produce none. OpenAsTemplate is not
			/// written.
			/// </summary>
			private void WriteElement(XElement root)
			{
				if (this.IsKnownFolder)
				{
					root.SetAttributeValue("KnownFolder", this.IsKnownFolder);
				}
				root.SetAttributeValue("OpenAs", this.OpenAs);
				if (this.Tag is string)
				{
					root.SetAttributeValue("Tag", this.Tag);
				}
				root.SetAttributeValue("Target", this.Target);
				root.SetAttributeValue("Title", this.Title);
				root.SetAttributeValue("UrlType", this.UrlType);
			}

			public XElement ToElement()
			{
				return this.ToElement(null);
			}

			/// <summary>
			/// Same as ToAttributeElement but the relative address becomes the element's text
			/// instead of an attribute.
			/// </summary>
			public XElement ToElement(IUrl refurl)
			{
				XElement element = new XElement("Url");
				element.Value = this.ToRelativeFile(refurl).ToString();
				this.WriteElement(element);
				return element;
			}

			public static IUrl FromAttributeElement(XElement le)
			{
				return Url.FromAttributeElement(le, null);
			}

			public static IUrl FromAttributeElement(XElement le, IUrl refurl)
			{
				// The Address attribute is turned into a url through GetResolvedUrl with refurl,
				// then all metadata is read from the same element.
				Url url = le.GetResolvedUrl("Address", refurl).ToUrl();
				url.ReadElement(le);
				return url;
			}

			public static IUrl FromElement(XElement le)
			{
				return Url.FromElement(le, null);
			}

			public static IUrl FromElement(XElement le, IUrl refurl)
			{
				// The element text is parsed; with a refurl it is resolved against refurl's folder
				// through ToResolved before the metadata is read.
				Url url = new Url(le.Value);
				if (refurl != null)
				{
					url = url.ToResolved(refurl);
				}
				url.ReadElement(le);
				return url;
			}

			/// <summary>
			/// Overwrites every stored metadata property, so attributes missing from le reset them
			/// to false or null rather than keeping earlier values; OpenAsTemplate is left alone.
			/// </summary>
			public void ReadElement(XElement le)
			{
				this.IsKnownFolder = le.GetBool("KnownFolder", false);
				this.Tag = le.GetString("Tag", null);
				this.Target = le.GetString("Target", null);
				this.Title = le.GetString("Title", null);
				this.OpenAs = le.GetString("OpenAs", null);
				this.UrlType = le.GetString("UrlType", null);
			}

			#endregion

			public override string ToString()
			{
				if (this._mInternalUri == null)
					return "";

				if (this.Scheme == JavascriptScheme)
				{
					return this.OriginalString;
				}

				if (this.Scheme == Uri.UriSchemeNews)
				{
					return this.ToInternalString();
				}

				if (this.Scheme == Uri.UriSchemeGopher)
				{
					return this.ToInternalString();
				}

				if (this.Scheme == Uri.UriSchemeMailto)
				{
					if (this.Query != null)
						return this.OriginalString + this.Query;
					return this.OriginalString;
				}

				if (this.Query != null)
				{
					return this.ToInternalString() + this.Query;
				}

				string text = this.ToInternalString();
				return text;
			}

			/// <summary>
			/// Uri text without the query, since the inner Uri never holds one.
			/// </summary>
			public string ToInternalString()
			{
				if (this._mInternalUri == null)
					return "";
				return this._mInternalUri.ToString();
			}


			/// <summary>
			/// Custom scheme names matched by exact string against Scheme throughout the class.
			/// </summary>
			static public string WithinZipScheme = "infilezip";
			static public string WithinEmbeddedZipScheme = "inembeddedzip";
			static public string EmbeddedScheme = "embedded";
			static public string ManifestScheme = "manifest";
			static public string IsolatedScheme = "isolated";
			static public string SystemPackScheme = "pack";
			static public string JavascriptScheme = "javascript";


			/**********************************************************************
			* Properties
			**********************************************************************/

			public bool IsKnownFolder { get; set; }
			public string Target { get; set; }
			public string Title { get; set; }
			public string OpenAs { get; set; }
			public bool OpenAsTemplate { get; set; }
			public string UrlType { get; set; }
			public object Tag { get; set; }

			/// <summary>
			/// Zip entries inside an embedded resource get their own scheme so ExtractZipFile can
			/// restore "embedded" for the archive; every other base uses infilezip.
			/// </summary>
			public string InZipScheme
			{
				get
				{
					if (this.Scheme == EmbeddedScheme)
						return WithinEmbeddedZipScheme;
					return WithinZipScheme;
				}
			}

			/// <summary>
			/// mailto and javascript urls have no path: Extension returns "", path getters return
			/// the whole original text, and MakePathOnly and MakeRelative leave them untouched.
			/// </summary>
			public bool HasNonPathScheme
			{
				get
				{
					return (this.Scheme == System.Uri.UriSchemeMailto || this.Scheme == JavascriptScheme);
				}
			}

			/// <summary>
			/// True only when the url's own extension is one of FileExtensions.Zip.Extensions; see
			/// IsWithinZipFile for entries inside an archive.
			/// </summary>
			public bool IsZipArchive
			{
				get
				{
					if(this.HasExtensionIn(FileExtensions.Zip.Extensions))
					{
						return true;
					}
					return false;
				}
			}


			public bool IsAbsoluteUri
			{
				get
				{
					return (_mInternalUri == null) ? false : _mInternalUri.IsAbsoluteUri;
				}
			}

			public string OriginalString
			{
				get
				{
					return (_mInternalUri == null) ? "" : _mInternalUri.OriginalString;
				}
			}

			/// <summary>
			/// Tests the original text, so only a url written as "#name" counts; an absolute url
			/// with a fragment does not.
			/// </summary>
			public bool IsFragmentOnly
			{
				get
				{
					return this.StartsWith("#");
				}
			}


			public string Extension
			{
				get
				{
					// Non-path schemes report no extension so ':' or '.' in a mailto address or
					// script is not mistaken for one.
					if(this.HasNonPathScheme)
					{
						return "";
					}
					// Works on unescaped text with the trailing slash removed; the part after the
					// index from GetExtensionIndex is lowercased invariantly, so if that index
					// marks the dot in "Report.TXT" the result is "txt".
					string path = this.UnescapedPathWithoutTrailingSlash;
					int index = path.GetExtensionIndex();
					if (index == -1)
						return "";
					return path.Substring(index + 1).ToLower(CultureInfo.InvariantCulture);
				}
				set
				{
					// Rebuilds the Uri from unescaped path text plus Fragment; the query stays in
					// _mQuery and is not affected.
					string path = this.UnescapedPathWithoutTrailingSlash;
					int index = path.GetExtensionIndex();

					string fullpath = path;

					// path doesn't have an extension...
					if (index == -1)
					{
						if(String.IsNullOrEmpty(value))
						{
							return; // no change
						}

						// stick in the new extension
						fullpath = string.Format("{0}.{1}{2}",
							path,
							value,
							this.Fragment);


						this._mInternalUri = Url.CreateSystemUri( fullpath);
						return;
					}

					// With an existing extension, everything from the dot on is replaced: "a.txt"
					// with "md" becomes "a.md".
					string namewithoutext = fullpath.Substring(0, index);

					fullpath = string.Format("{0}.{1}{2}",
							namewithoutext, value, this.Fragment);

					this._mInternalUri = Url.CreateSystemUri(fullpath);
				}
			}

			

			public string Fragment
			{
				get
				{
					// Returns the fragment with its '#' or "" when there is none; relative Uris do
					// not expose Fragment, so for them the original text from the first '#' is
					// taken.
					if (this._mInternalUri == null)
						return "";
					if (this.IsFragmentOnly)
					{
						return this.OriginalString;
					}
					if (!this.IsAbsoluteUri)
					{
						string source = this.OriginalString;
						int index = source.IndexOf('#');
						if (index == -1)
							return "";
						
						string frag = source.Substring(index, source.Length - index);
						return frag;
					}
					return this._mInternalUri.Fragment;
				}
				set
				{
					// Assigning null goes through MakePathOnly, which also clears the query, not
					// just the fragment.
					if(value==null)
					{
						this.MakePathOnly();
						return;
					}

					if(value.IsNull())
					{
						return;
					}

					// A leading '#' is added for values longer than one character ("top" becomes
					// "#top"), then the Uri is rebuilt from the path without fragment or query
					// plus that value.
					if (value.Length > 1 && value[0] != '#')
						value = '#' + value;
					this._mInternalUri = Url.CreateSystemUri(this.PathWithoutFragmentAndQuery + value);
				}
			}

			public string Host
			{
				get
				{
					// Relative urls have no host, so "" is returned instead of letting System.Uri
					// throw.
					if (!this.IsAbsoluteUri)
						return "";
					return this._mInternalUri.Host;
				}
			}

			public bool IsAnchorName
			{
				get
				{
					return this.StartsWith("#");
				}
			}

			public bool IsEmpty
			{
				get
				{
					// A url whose inner Uri exists but was built from "" (as after a failed parse)
					// also counts as empty.
					return (_mInternalUri == null || this.OriginalString.IsNull());
				}
			}

			public bool EndsWithSlashLike
			{
				get
				{
					return this.PathWithoutFragmentAndQuery.EndsWithSlashLike();
				}
			}

			public bool IsLocalFile
			{
				get
				{
					// Only absolute file-scheme urls are local; relative paths count as not local
					// even when they name files.
					return (this.IsAbsoluteUri && _mInternalUri.IsFile);
				}
			}

			public bool IsRoot
			{
				get
				{
					// Text starting with "/" is root-relative: IsRelative returns false for it
					// although it is not an absolute Uri either.
					return this.StartsWith("/");
				}
			}

			public bool IsRelative
			{
				get
				{
					if (this.IsRoot)
						return false;
					return !this.IsAbsoluteUri;
				}
			}

			public string[] Segments
			{
				get
				{
					// System.Uri.Segments throws for a relative Uri, so this and the members using
					// it (TopSegment, GetPlainSegmentAt, the absolute branch of ToFolderPath) need
					// an absolute url.
					return this._mInternalUri.Segments;
				}
			}

			public bool IsWithinZipFile
			{
				get
				{
					return this.Scheme == WithinZipScheme || this.Scheme == WithinEmbeddedZipScheme;
				}
			}

			public string Name
			{
				get
				{
					try
					{
						string path = this.UnescapedPathWithoutTrailingSlash;
						if (path.IsNull())
							return "";
						if (path.EndsWithSlashLike())
							return Path.GetFileName(Path.GetDirectoryName(path));
						return Path.GetFileName(path);
					}
					catch (Exception)
					{
						return "";
					}
				}
				set
				{
					bool wasFolder = this.EndsWithSlashLike;
					this._mInternalUri = Url.CreateSystemUri(this.ToFolderPath());
					if (wasFolder)
					{
						this.AppendFolder(value);
					}
					else
					{
						this.AppendFile(value);
					}
				}
			}


			public string NameWithoutExtension
			{
				get
				{
					string name = this.Name;
					// Cuts at the last dot only: "a.tar.gz" gives "a.tar" and ".gitignore" gives
					// "".
					int pos = name.LastIndexOf('.');
					if (pos >= 0)
					{
						return name.Substring(0, pos);
					}
					return name;
				}
				set
				{
					// Keeps the extension as Extension reports it, already lowercased, so renaming
					// "Report.TXT" to "new" yields "new.txt"; the result is always appended as a
					// file.
					string ext = this.Extension;
					string path = this.ToFolderPath();
					this._mInternalUri = Url.CreateSystemUri(path);
					if (!ext.IsNull())
					{
						this.AppendFile(value + "." + ext);
					}
					else
					{
						this.AppendFile(value);
					}
				}
			}

			public string FolderPathWithTrailingSlash
			{
				get
				{
					string path = this.PathWithoutFragmentAndQuery;
					// Adds "/" unless the path already ends with a slash-like character or the
					// scheme has no path.
					if (!this.HasNonPathScheme && !(path.EndsWithSlashLike()))
					{
						return path + "/";
					}
					return path;
				}
			}


			public string FileSystemFolderPathWithTrailingSlash
			{
				get
				{
					// File-system form with a trailing backslash, built from ToFileSystemPath.
					string path = this.ToFileSystemPath();
					if (!this.HasNonPathScheme && !(path.EndsWithSlashLike()))
					{
						return path + "\\";
					}
					return path;
				}
			}


			public string PathWithoutTrailingSlash
			{
				get
				{
					string path = this.PathWithoutFragmentAndQuery;
					// Drops one trailing slash-like character; non-path schemes are returned
					// unchanged.
					if (!this.HasNonPathScheme && path.EndsWithSlashLike())
					{
						return path.Subtract(1);
					}
					return path;
				}
			}

			public string FragmentWithoutHash
			{
				get
				{
					// Fragment without its '#'; the setter sends empty values to Fragment = null,
					// which also removes the query.
					string frag = this.Fragment;
					if (frag == null)
						return null;
					if (frag.StartsWith("#"))
					{
						return frag.ToEndFrom(1);
					}
					return frag;
				}
				set
				{
					if (value.IsNull())
					{
						this.Fragment = null;
						return;
					}
					this.Fragment = "#" + value;
				}
			}


			public string PathWithoutFragmentAndQuery
			{
				get
				{

					// Three cases: non-path schemes return the whole original text, relative urls
					// are cut at '#' or, when both '#' and '?' occur, at whichever comes first,
					// and absolute urls use the Uri text, or the original text up to '#' when
					// there is a fragment or Uri query.
					if (this._mInternalUri == null)
						return "";
					if (this.HasNonPathScheme)
					{
						return this.OriginalString;
					}

					if (!this.IsAbsoluteUri)
					{
						string source = this.OriginalString;
						int index = source.IndexOf('#');
						int index2 = source.IndexOf('?');
						if (index >= 0 && index2 >= 0)
							index = Math.Min(index,index2);
						if (index == -1)
							return source;
						source = source.Substring(0, index);
						return source;
					}
					if (this.Fragment.IsNull() && this._mInternalUri.Query.IsNull())
						return this._mInternalUri.ToString();
					string pathfragment = this._mInternalUri.OriginalString.UpToCharacter('#');
					return pathfragment;
				}
			}

			public string QueryWithoutQuestionMark
			{
				get
				{
					// Returns null rather than "" when there is no query, so callers building
					// dictionaries must accept null.
					string query = this.Query;
					if (query.IsNull())
						return null;
					if (query.StartsWith("?"))
					{
						return query.ToEndFrom(1);
					}
					return query;
				}
				set
				{
					// An empty value clears the query; any other value gets the '?' added by the
					// Query setter.
					if (value.IsNull())
					{
						this.Query = null;
						return;
					}
					this.Query = "?" + value;
				}
			}

			public int Port
			{
				get
				{
					// Relative urls report 0 instead of letting System.Uri throw.
					if (!this.IsAbsoluteUri)
						return 0;
					return this._mInternalUri.Port;
				}
			}

			public string Query
			{
				get
				{
					return this._mQuery;
				}
				set
				{
					// Only null clears; any other value, "" included, is stored with a leading
					// '?', so "a=1" becomes "?a=1".
					if (value!=null && !value.StartsWith("?"))
					{
						value = '?' + value;
					}
					this._mQuery = value;
				}
			}

			public string Scheme
			{
				get
				{
					// "" for every relative or root-relative url, which the code tests for with ==
					// "".
					if (!this.IsAbsoluteUri)
						return "";
					return this._mInternalUri.Scheme;
				}
				set
				{
					string query = this._mQuery;
					this._mQuery = null;
					this._mInternalUri = Url.CreateSystemUri(value + ":" + this.ToNoScheme());
					this._mQuery = query;
				}
			}

			/// <summary>
			/// the title, or the name if the title is not present
			/// </summary>
			public string TitleOrName
			{
				get
				{
					if (this.Title.IsNull())
						return this.Name;
					return this.Title;
				}
			}

			/// <summary>
			/// the title, or the name without extension if the title is not present
			/// </summary>
			public string TitleOrNameWithoutExtension
			{
				get
				{
					if (this.Title.IsNull())
						return this.NameWithoutExtension;
					return this.Title;
				}
			}

			public string TopSegment
			{
				get
				{
					if (this.Segments.Length == 0)
						return "";

					if (this.Segments[0] == "/")
					{
						if (this.Segments.Length == 1)
							return "";

						string dd = this.Segments[1];
						if (dd.EndsWith("/"))
						{
							dd = dd.Subtract(1);
						}
						return dd;
					}

					{
						string dd = this.Segments[0];
						if (dd.EndsWith("/"))
						{
							dd = dd.Subtract(1);
						}
						return dd;
					}
				}
			}

			public string UnescapedPathWithoutTrailingSlash
			{
				get
				{
					// Unescaped path with at most one trailing slash-like character removed; used
					// by Extension and Name.
					string path = this.UnescapedPathWithoutFragmentAndQuery;
					if (path.EndsWithSlashLike())
					{
						return path.Subtract(1);
					}
					return path;
				}
			}

			public string UnescapedPathWithoutFragmentAndQuery
			{
				get
				{
					// Uri.UnescapeDataString decodes every escape, so "a%20b" becomes "a b".
					return System.Uri.UnescapeDataString(this.PathWithoutFragmentAndQuery);
				}
			}


			/**********************************************************************
			 * Constructors
			 **********************************************************************/

			public Url()
			{
			}


			public Url(IUrl other)
			{
				// Copies the query and all metadata and shares the same System.Uri object; this is
				// safe to share because every change in this class replaces _mInternalUri rather
				// than altering the Uri. The cast means other must be a Url.
				this.Query = other.Query;
				this.IsKnownFolder = other.IsKnownFolder;
				this.Title = other.Title;
				this.Target = other.Target;
				this.Tag = other.Tag;
				this.OpenAs = other.OpenAs;
				this.OpenAsTemplate = other.OpenAsTemplate;
				this.UrlType = other.UrlType;
				this._mInternalUri = ((Url)other)._mInternalUri;

			}

			public Url(IUrl parent,IUrl other)
			{
				this.Query = other.Query;
				this.Title = other.Title;
				this.Tag = other.Tag;
				this.Target = other.Target;
				this.OpenAs = other.OpenAs;
				this.OpenAsTemplate = other.OpenAsTemplate;
				this.UrlType = other.UrlType;
				// The path is rebuilt from other's Uri text without query, made absolute against
				// parent (nothing changes if it already is), and IsKnownFolder is copied last;
				// MakeAbsolute keeps the query copied before it.
				this._mInternalUri = Url.CreateSystemUri(  ((Url)other).ToInternalString());
				this.MakeAbsolute(parent);
				this.IsKnownFolder = other.IsKnownFolder;
			}

			public Url(IUrl parent, string othersrc)
			{

				// othersrc goes through the full string constructor first, so app:, drive-letter
				// and query splitting apply before the result is made absolute against parent.
				Url other = new Url(othersrc);

				this.Query = other.Query;
				this.Title = other.Title;
				this.Tag = other.Tag;
				this.Target = other.Target;
				this.OpenAs = other.OpenAs;
				this.OpenAsTemplate = other.OpenAsTemplate;
				this.UrlType = other.UrlType;
				this._mInternalUri = Url.CreateSystemUri(other.ToInternalString() );
				this.MakeAbsolute(parent);
				this.IsKnownFolder = other.IsKnownFolder;


			}

			public Url(IUrl parent, string fileName,string ext)
			{
			
				// A non-null ext is joined with a dot, so ("report", "txt") parses "report.txt"; a
				// null ext uses fileName alone.
				Url other = null;
				if (ext != null)
					other = new Url(fileName + "." + ext);
				else
					other = new Url(fileName);
				
				this.Query = other.Query;
				this.Title = other.Title;
				this.Tag = other.Tag;
				this.Target = other.Target;
				this.OpenAs = other.OpenAs;
				this.OpenAsTemplate = other.OpenAsTemplate;
				this.UrlType = other.UrlType;
				this._mInternalUri = Url.CreateSystemUri( other.ToInternalString());
				this.MakeAbsolute(parent);
				this.IsKnownFolder = other.IsKnownFolder;
			}

			public Url(string parentSrc, string otherSrc)
			{

				// Unlike the other constructors, otherSrc up to '?' goes straight to
				// CreateSystemUri without the string constructor's drive-letter or app: rewriting;
				// the full parse below only supplies the query, which is set after MakeAbsolute.
				parentSrc = Url.PatchBadUrlSource(parentSrc);
				otherSrc = Url.PatchBadUrlSource(otherSrc);

				this._mInternalUri = Url.CreateSystemUri(otherSrc.UpToCharacter('?'));

				var other = new Url(otherSrc);

				this.MakeAbsolute(new Url(parentSrc));
				this.Query = other.Query;
			}

			/**
			 * Construct a URL with a system URI object
			 */

			public Url(Uri uri) : this((uri!=null) ? uri.ToString() : "")
			{
			}


			public Url(string pstr, bool isFolder)
				: this(pstr)
			{
				// Parses pstr like the single-string constructor, then marks the result as a known
				// folder.
				this.IsKnownFolder = true;

			}

		

			/**
			 * Construct a URL with just a string
			 */

			public Url(string pstrarg)
			{

				// Only embedded-scheme text is changed here (backslashes become slashes); a null
				// source yields an empty relative Uri.
				string pstr = Url.PatchBadUrlSource(pstrarg);

				if (pstr == null)
				{
					this._mInternalUri = Url.CreateSystemUri("");
					return;
				}
				// "app:" is resolved under CodeBaseFolder and "resources:" under
				// CodeBaseFolder/Resources, so "resources:icons/a.png" becomes
				// "<codebase>/Resources/icons/a.png" joined by AddSegment.
				if (pstr.StartsWith("app:"))
				{
					pstr = pstr.Substring(4, pstr.Length - 4);
					pstr = Url.AddSegment(Url.CodeBaseFolder, pstr);
				}
				else if (pstr.StartsWith("resources:"))
				{
					pstr = pstr.Substring(10, pstr.Length - 10);
					pstr = Url.AddSegment("Resources", pstr);
					pstr = Url.AddSegment(Url.CodeBaseFolder, pstr);
				}

				if (!pstr.StartsWith("file:") && !pstr.StartsWith("javascript:") && !pstr.StartsWith("ftp:") &&  
					!pstr.StartsWith("gopher:") && !pstr.StartsWith("http:") && !pstr.StartsWith("https:") &&
					!pstr.StartsWith("mailto:") && !pstr.StartsWith("news:"))
				{
					if (pstr.Length > 0 && pstr[0] == '\\')
					{
						string str = Url.EscapeFileSystemSource(pstr);
						pstr = "file://" + str;
					}
					else if (pstr.Length > 2 && pstr[1] == ':')
					{
						string str = pstr.Substring(2);
						str = Url.EscapeFileSystemSource(str);
						str = pstr.Substring(0, 2) + str;
						pstr = "file://" + str;
					}
				}

				{

					// Everything from the first '?' is moved into Query, so the inner Uri never
					// holds a query; ToString, the Scheme setter and the rebuild steps all rely on
					// this split.
					int index = pstr.IndexOf('?' );
					if (index >= 0)
					{
						string addedQuery = pstr.Substring(index);
						pstr = pstr.Substring(0, index);
						this.Query = addedQuery;
					}

				}
				// A parse failure leaves an empty relative Uri instead of throwing; a query split
				// off above stays set.
				try
				{
					this._mInternalUri = Url.CreateSystemUri( pstr);
				}
				catch (Exception)
				{
					this._mInternalUri = Url.CreateSystemUri( "");
				}
			}


			/**
			 * Construct a URL with a special folder in it
			 */

			public Url(Environment.SpecialFolder folder)
			{
				// Environment.GetFolderPath returns "" for a folder absent on this system; the url
				// then stays empty, which is what the fallback chains in the folder properties
				// test for with IsEmpty.
				string path = Environment.GetFolderPath(folder);
				if (path.IsNull())
					return;

				this._mInternalUri = Url.CreateSystemUri("file://" + path);
				this.IsKnownFolder = true;
			}


			public Url Clone()
			{
				// Deep enough for this class: metadata and query are copied, and the shared Uri is
				// never changed in place.
				return new Url(this);
			}

			public static Url CreateWithTitle(string pstr, string title)
			{
				return new Url(pstr) { Title = title };
			}

			public static Url CreateWithinZip(IUrl zip,IUrl rel)
			{
				return new Url(zip, rel) { Scheme = zip.InZipScheme };
			}



			public static bool TryParse(string src, out Url url)
			{
				url = null;
				Uri dummyUri;
				// Validates the raw text only; the constructor still applies its own rewriting
				// afterwards and never throws on bad input itself.
				bool okay = Uri.TryCreate(src, UriKind.RelativeOrAbsolute, out dummyUri);
				if(!okay)
					return false;

				url = new Url(src);
				return true;
			}


			/**********************************************************************
			 * Methods
			 ***********************************************************************/

			public string GetNameHashCode()
			{
				// Name without extension, an underscore, then the hex string hash of the
				// lowercased full url, so urls differing only in case share a code.
				return this.NameWithoutExtension + "_" + this.ToString().ToLower().GetHashCode().ToString("x");
			}

			public bool StartsWith(string prefix)
			{
				return this.OriginalString.StartsWith(prefix);
			}

			public IUrl AddFile(string f)
			{
				// Add* methods clone first, so the url they are called on is unchanged.
				Url anchor = this.Clone();
				anchor.AppendFile(f);
				return anchor;
			}

			public IUrl AddFile(string f,string ext)
			{
				Url u = this.Clone();
				if (ext != null)
					u.AppendFile(f + "." + ext);
				else
					u.AppendFile(f);

				return u;
			}

			public IUrl AddFolder(string f)
			{
				Url anchor = this.Clone();
				anchor.AppendFolder(f);
				return anchor;
			}

			public IUrl AddWithinZipFile(string f)
			{
				Url anchor = this.Clone();
				anchor.Scheme = this.InZipScheme;
				anchor.AppendFile(f);
				return anchor;
			}

			public IUrl AddWithinZipFile(IUrl f)
			{
				return this.AddWithinZipFile(f.ToString());
			}

			public void AppendFile(string str,string extension)
			{
				// str is escaped but extension is appended as given; the path is rebuilt without
				// fragment and the fragment put back, while this url's own query in _mQuery is
				// untouched.
				str = str.EscapeUriSegment();
				string fragment = this.Fragment;
				string text1 = this.ToPathOnly().ToString();
				text1 = Url.AddSegment(text1, str);
				text1 += ".";
				text1 += extension;
				this._mInternalUri = Url.CreateSystemUri(text1);
				this.Fragment = fragment;
			}


			public void AppendFile(string f)
			{
				f = f.EscapeUriSegment();
				string fragment = this.Fragment;
				string text1 = this.ToPathOnly().ToString();
				text1 = Url.AddSegment(text1, f);
				this._mInternalUri = Url.CreateSystemUri(text1);

				// The old fragment is restored only when the newly built Uri ended up without one.
				if( string.IsNullOrEmpty(this.Fragment))
				{
					this.Fragment = fragment;
				}
				
			}


			public void AppendFolder(string str)
			{
				str = str.EscapeUriSegment();
				string fragment = this.Fragment;
				string text1 = this.ToPathOnly().ToString();
				text1 = Url.AddSegment(text1, str);
				
				// The trailing slash marks the result as a folder, so a later AppendFile lands
				// inside it and ToFolderPath keeps it.
				if(!text1.EndsWithSlashLike())
				{
					text1 += "/";
				}

				this._mInternalUri = Url.CreateSystemUri(text1);
				this.Fragment = fragment;
			}

			public string GetFileNameAndExtension()
			{
				try
				{
					// Same rule as Name: unescaped, trailing slash dropped, any exception answered
					// with "".
					string path = this.UnescapedPathWithoutTrailingSlash;
					if (path == null)
						return "";
					if (path.Length > 0 && path.EndsWithSlashLike())
						return Path.GetFileName(Path.GetDirectoryName(path));
					return Path.GetFileName(path);
				}
				catch (Exception)
				{
					return "";
				}
			}

			public string GetPlainSegmentAt(int i)
			{
				if (this._mInternalUri == null)
					return null;
				string segment = this.Segments[i];
				if (segment.EndsWith("/"))
				{
					return segment.Subtract(1);
				}
				return segment;
			}

			public bool IsPrefixOf(IUrl longurl)
			{
				// Plain case-insensitive text prefix test of longurl's full text, query included,
				// against this path; a trailing slash on this url is kept so the match covers a
				// whole folder name.
				string str = longurl.ToString();
				string str2 = this.PathWithoutTrailingSlash;
				if (this.EndsWithSlashLike)
				{
					str2 += "/";
					return str.StartsWithIgnoreCase(str2);
				}
				return str.StartsWithIgnoreCase(str2);
			}
			/**
			 * Make this URL absolute in relation to another given URL
			 * The argument URL should be interpreted as a folder.
			 * "Absolute" URLs cannot be made absolute.
			 */

			public bool MakeAbsolute(IUrl other)
			{

				// Returns false and changes nothing when this is already absolute or other is null
				// or empty.
				if (this._mInternalUri != null && this._mInternalUri.IsAbsoluteUri)
					return false;

				if (other == null)
					return false;

				if (other.IsEmpty)
					return false;

				// Every branch below rebuilds the Uri from path text alone, so query and fragment
				// are saved here and reapplied at the end.
				string query = this.Query;
				string fragment = this.Fragment;

				string text1 = other.PathWithoutFragmentAndQuery;
				string text2 = this.PathWithoutFragmentAndQuery;

				// A root-relative "/x/y" loses its leading slash so it is appended under other's
				// path instead of replacing it.
				if(this.IsRoot)
					text2 = text2.Substring(1);

				// These schemes are not resolved by System.Uri, so leading ".." segments against
				// them must be handled by hand below.
				bool embedded = other.Scheme == Url.IsolatedScheme || other.Scheme == Url.EmbeddedScheme || other.Scheme == Url.WithinZipScheme || other.Scheme == Url.WithinEmbeddedZipScheme || other.Scheme == Url.ManifestScheme;

				if (embedded || other.IsRelative)
				{
					// Leading ".." parts are counted and the same number of trailing parts removed
					// from other's path: if other splits into a, b, c and this into "..", "x.png",
					// the result is a/b/x.png, prefixed with other's scheme and ':' for embedded
					// bases.
					if (!this.IsAbsoluteUri && text2.StartsWith(".."))
					{
						StringList parts = new StringList(text2,StringParseMethod.Path);

						int parentCount = 0;
						foreach (string s in parts)
						{
							if (s != "..")
								break;
							parentCount++;
						}

						Uri otherUri;
						if (Uri.TryCreate(text1, UriKind.RelativeOrAbsolute, out otherUri))
						{
							string s = otherUri.OriginalString;
							if(otherUri.IsAbsoluteUri)
							{
								s = otherUri.GetComponents(System.UriComponents.Path, System.UriFormat.Unescaped);
							}
							if(s.EndsWithSlashLike())
							{
								s = s.Substring(0,s.Length-1);
							}

							StringList otherparts = new StringList(s, StringParseMethod.Path);
							int c = otherparts.Count - parentCount;
							// More ".." parts than other has segments cannot be resolved, so the
							// url is left unchanged and false returned.
							if (c < 0)
								return false;
							StringList list = new StringList();
							for (int i = 0; i < c; i++)
							{
								list.Add(otherparts[i]);
							}
							for (int i = parentCount; i < parts.Count; i++)
							{
								// .. must be at start
								list.Add(parts[i]);
							}

							if (!embedded)
								this._mInternalUri = Url.CreateSystemUri(list.ToString("/"));
							else
								this._mInternalUri = Url.CreateSystemUri(other.Scheme + ":" + list.ToString("/"));

							this.Query = query;
							this.Fragment = fragment;
							return true;
						}

						return false;
					}
				}

				// A "#name" url takes other's whole address and keeps its own fragment.
				if (this.IsAnchorName)
				{
					this._mInternalUri = Url.CreateSystemUri(other.ToString());
					this.Query = query;
					this.Fragment = fragment;
					return true;
				}

				{
					string urlPathText = Url.AddSegment(text1, text2);
					this._mInternalUri = Url.CreateSystemUri(urlPathText);
					this.Query = query;
					this.Fragment = fragment;
					return true;
				}

			}


			private void SetPathSource(string newsrc)
			{
				// Replaces only the path while keeping the current query and fragment.
				string query = this.Query;
				string fragment = this.Fragment;
				this._mInternalUri = Url.CreateSystemUri(newsrc);
				this.Query = query;
				this.Fragment = fragment;
			}

			/// <summary>
			/// Rewrites this url relative to other, treated as a folder; returns false and changes
			/// nothing for null or empty other, non-path schemes, or paths it cannot relate.
			/// </summary>
			public bool MakeRelative( IUrl other)
			{
				if (other == null)
					return false;
				if (other.IsEmpty)
					return false;

				if (this.HasNonPathScheme)
				{
					return false;
				}

				string qstr = this.Query;

				string fstr = this.Fragment;

				string path1 = this.PathWithoutFragmentAndQuery;
				string path2 = other.PathWithoutTrailingSlash;
				string path1noslash = this.PathWithoutTrailingSlash;


				// Two relative urls are related by text only: other "docs" and this "docs/a/b.txt"
				// give "a/b.txt"; anything not under other is left as it is.
				if (!this.IsAbsoluteUri)
				{
					if (other != null && other.IsPrefixOf(this))
					{
						if (path1.Length <= path2.Length)
							return false;
						path2 += "/";
						string strA = path1.Substring(path2.Length);
						this._mInternalUri = Url.CreateSystemUri(strA,false);
						this.Query = qstr;
						this.Fragment = fstr;
						return true;
					}
					return false;
				}

				if (path2 == path1noslash)
				{
					this._mInternalUri = Url.CreateSystemUri( this.Fragment);
					this.Query = qstr;
					return true;
				}

				path2 += "/";

				// You don't want the path2 prefix to consume a path segment that's not actually there, so
				// try to avoid that by making sure you have a trailing slash
				if (path1.EndsWith("/"))
				{
					path1noslash += "/";
				}

				try
				{
					// The inner Uri is replaced only after all parsing succeeded, so a failure
					// leaves the url unchanged and returns false.
					Uri urlPath1 =  Url.CreateSystemUri(path1noslash);
					Uri urlPath2 = Url.CreateSystemUri(path2);
					Uri urlNew = urlPath2.MakeRelativeUri(urlPath1);
					this._mInternalUri = Url.CreateSystemUri(urlNew.ToString(),false);
					this.Query = qstr;
					this.Fragment = fstr;
					return true;
				}
				catch (Exception)
				{
				}

				return false;
			}

			public void MakeRelativeRoot( IUrl other)
			{
				// Prefixes "/" whenever the url is still relative afterwards, including when
				// MakeRelative returned false because this was relative but not under other.
				this.MakeRelative(other);
				if(this.IsRelative)
				{
					SetPathSource("/" + ToString() );
				}
			}

			public void MakeRelative( )
			{
				if (!this.IsAbsoluteUri)
					return;
				
				string path = this._mInternalUri.AbsolutePath;

				string fragment = this.Fragment;

				this._mInternalUri = Url.CreateSystemUri(path + fragment);
			}

			public void PopFile()
			{
				this._mInternalUri = Url.CreateSystemUri(this.ToFolderPath());
			}

			public bool PopLeft()
			{

				string fragment = this.Fragment;

				// Keeps the text after the index from GetFirstPathSlashIndex and puts the fragment
				// back; with no slash it returns false unchanged, and an url with no inner Uri
				// throws NotSupportedException.
				if (this._mInternalUri != null)
				{
					int index = this.PathWithoutFragmentAndQuery.GetFirstPathSlashIndex();
					if (index == -1)
						return false;
					string text = this.PathWithoutFragmentAndQuery.Substring(index + 1);
					this._mInternalUri = Url.CreateSystemUri(text);
					this.Fragment = fragment;
					return true;
				}
				throw new NotSupportedException();
			}

			public void Resolve(IUrl other)
			{
				if (this.IsEmpty)
				{
					return;
				}

				if (this.IsAbsoluteUri)
				{
					return;
				}

				if (this.IsAnchorName)
				{
					this._mInternalUri = Url.CreateSystemUri(other.PathWithoutFragmentAndQuery + this.OriginalString);
					return;
				}

				this.MakeAbsolute(other.ToFolder());

			}

			public void SetFolderName(string f)
			{
				string ext = Path.GetFileName(this.UnescapedPathWithoutFragmentAndQuery);
				string fragment = this.Fragment;
				string text1 = this.ToFolderPath();
				this._mInternalUri = Url.CreateSystemUri(text1);
				string str2 = this.ToFolderPath();
				this._mInternalUri = Url.CreateSystemUri(str2);
				this.AppendFolder(f);
				this.AppendFile(ext);
				this.Fragment = fragment;
			}

			public IUrl ToPopLeft()
			{

				Url u = this.Clone();
				u.PopLeft();
				return u;
			}

			public void MakeFileOnly()
			{
				// Keeps only the unescaped last segment, parsed as is; the query is cleared and
				// the fragment dropped.
				this._mInternalUri = Url.CreateSystemUri(this.Name);
				this.Query = null;
			}

			/// <summary>
			/// removes the fragment and query, leaving only the path
			/// </summary>
			public void MakePathOnly()
			{
				// mailto and javascript urls keep their text and query, since their path is their
				// whole text.
				if (this.HasNonPathScheme)
				{
					return;
				}
				this._mInternalUri = Url.CreateSystemUri(this.PathWithoutFragmentAndQuery);
				this.Query = null;
			}


			/**
			 * Special Folders
			 */

			public static char[] BadFileChars
			{
				get
				{
					return Path.GetInvalidFileNameChars();
				}
			}

			public static char[] BadPathChars
			{
				get
				{
					return Path.GetInvalidPathChars();
				}
			}

			public static IUrl ApplicationTempPath
			{
				get
				{

					// Built on first read as CompanyTempPath/ProgramFileSystemFolder/; changing
					// CompanyTempPath after this has been read does not update the cached value.
					if (Url._smApplicationTempPath == null)
					{
						IUrl anchor = CompanyTempPath.AddFolder(GlobalVariables.ProgramFileSystemFolder);
						Url._smApplicationTempPath = anchor;
					}
					return Url._smApplicationTempPath;
				}
				set
				{
					Url._smApplicationTempPath = value;
				}
			}

			public static IUrl CodeBaseFolder
			{
				get
				{
					// Without an assigned value nothing is cached: each read builds a url from
					// RelativeSearchPath when the domain has one, otherwise uses StartupPath.
					if (Url._smCodeBaseFolder == null)
					{
						if (AppDomain.CurrentDomain.RelativeSearchPath != null)
						{
							return new Url(AppDomain.CurrentDomain.RelativeSearchPath);
						}
						else
							return Url.StartupPath;
					}
					return Url._smCodeBaseFolder;
				}
				set
				{
					Url._smCodeBaseFolder = value;
				}
			}

			public static IUrl CommonApplicationDataPath
			{
				get
				{
					if (Url._smCommonApplicationDataPath != null)
						return Url._smCommonApplicationDataPath;

					// CommonApplicationData/Company/, computed once and cached until the setter
					// replaces it.
					Url anchor = new Url(Environment.SpecialFolder.CommonApplicationData);
					anchor.AppendFolder(GlobalVariables.Company);
					Url._smCommonApplicationDataPath = anchor;
					return Url._smCommonApplicationDataPath;

				}
				set
				{
					Url._smCommonApplicationDataPath = value;
				}
			}

			public static IUrl CompanyTempPath
			{
				get
				{
					if (Url._smCompanyTempPath == null)
					{
						// UserTempPath/Company/, cached on first read and used by
						// ApplicationTempPath.
						IUrl anchor = UserTempPath.AddFolder(GlobalVariables.Company);
						Url._smCompanyTempPath = anchor;
					}
					return Url._smCompanyTempPath;
				}
				set
				{
					Url._smCompanyTempPath = value;
				}
			}

			public static IUrl CompanySharedInstallPath
			{
				get
				{
					if (Url._smCompanySharedInstallPath == null)
					{
						// ProgramFiles/Company/, cached on first read.
						Url._smCompanySharedInstallPath = new Url(Environment.SpecialFolder.ProgramFiles); 
						Url._smCompanySharedInstallPath = Url._smCompanySharedInstallPath.AddFolder(GlobalVariables.Company);
					}
					return Url._smCompanySharedInstallPath;
				}
				set
				{
					Url._smCompanySharedInstallPath = value;
				}
			}

			public static IUrl CompanyRoamingUserApplicationDataPath
			{
				get
				{
					if (Url._smCompanyRoamingUserApplicationDataPath == null)
					{
						// Roaming ApplicationData/Company/, cached on first read.
						Url._smCompanyRoamingUserApplicationDataPath = new Url(Environment.SpecialFolder.ApplicationData);
						Url._smCompanyRoamingUserApplicationDataPath = Url._smCompanyRoamingUserApplicationDataPath.AddFolder(GlobalVariables.Company);
					}
					return Url._smCompanyRoamingUserApplicationDataPath;
				}
				set
				{
					Url._smCompanyRoamingUserApplicationDataPath = value;
				}
			}


			public static IUrl ApplicationResourcesPath
			{
				get
				{
					// Recomputed on every read from ExecutablePath: the executable's folder plus
					// Resources/.
					return Url.ExecutablePath.ToFolder().AddFolder("Resources");
				}
			}

			public static IUrl ExecutablePath
			{
				get
				{
					if (Url._smExecutablePath == null)
					{
						// Uses GlobalVariables.ApplicationAssembly's location when set, else the
						// entry assembly's, else, when there is no entry assembly, the location of
						// the assembly that called this getter; the first result found is cached.
						if (GlobalVariables.ApplicationAssembly != null)
						{
							Url._smExecutablePath = new Url(GlobalVariables.ApplicationAssembly.Location);
							return Url._smExecutablePath;
						}


						if (Assembly.GetEntryAssembly() == null)
						{
							Url._smExecutablePath = new Url(Assembly.GetCallingAssembly().Location);
						}
						else
						{
							Url._smExecutablePath = new Url(Assembly.GetEntryAssembly().Location);
						}
					}
					return Url._smExecutablePath;
				}
				set
				{
					Url._smExecutablePath = value;
				}
			}

			public static IUrl StartupPath
			{
				get
				{
					if (Url._smStartupPath == null)
					{
						// AppDomain.BaseDirectory is a drive path, so the string constructor turns
						// it into a file url, a folder url when it ends with a separator.
						Url._smStartupPath = new Url(AppDomain.CurrentDomain.BaseDirectory);
					}
					return Url._smStartupPath;
				}
				set
				{
					Url._smStartupPath = value;
				}
			}

			public static IUrl UserApplicationDataPath
			{
				get
				{
					if (Url._smUserApplicationDataPath == null)
					{
						// Local application data, or UserTempPath/AppData/ when that folder is
						// missing, then Company and ProgramFileSystemFolder added, and the result
						// cached.
						IUrl anchor = new Url(Environment.SpecialFolder.LocalApplicationData);
						if (anchor.IsEmpty || !anchor.DoesFolderExist())
						{
							anchor = UserTempPath.AddFolder("AppData");
						}
						Url._smUserApplicationDataPath = anchor.AddFolder(GlobalVariables.Company).AddFolder(GlobalVariables.ProgramFileSystemFolder);
					}
					return Url._smUserApplicationDataPath;
				}
				set
				{
					Url._smUserApplicationDataPath = value;
				}
			}


			public static IUrl UserDocumentsCompanyPath
			{
				get
				{
					// Not cached: built from UserDocumentsPath on every read.
					return UserDocumentsPath.AddFolder(GlobalVariables.Company);
				}
			}


			public static IUrl UserDocumentsApplicationPath
			{
				get
				{
					return UserDocumentsCompanyPath.AddFolder(GlobalVariables.ProgramFileSystemFolder);
				}
			}

			public static IUrl UserDocumentsPath
			{
				get
				{
					if (Url._smUserDocumentsPath == null)
					{
						// Each candidate is kept only when it is non-empty and exists: Personal,
						// then Desktop, then UserTempPath/Documents/ as the final fallback.
						IUrl anchor = new Url(Environment.SpecialFolder.Personal);
						if (anchor.IsEmpty || !anchor.DoesFolderExist())
						{
							anchor = new Url(Environment.SpecialFolder.Personal);
						}

						if (anchor.IsEmpty || !anchor.DoesFolderExist())
						{
							anchor = new Url(Environment.SpecialFolder.Desktop);
						}
						if (anchor.IsEmpty || !anchor.DoesFolderExist())
						{
							anchor = UserTempPath.AddFolder("Documents");
						}

						Url._smUserDocumentsPath = anchor;
					}
					return Url._smUserDocumentsPath;
				}
				set
				{
					Url._smUserDocumentsPath = value;
				}
			}


			public static IUrl UserPicturesPath
			{
				get
				{
					if (Url._smUserPicturesPath == null)
					{
						// Same fallback pattern: MyPictures, then Personal, then Desktop, then
						// UserTempPath/Pictures/.
						IUrl anchor = new Url(Environment.SpecialFolder.MyPictures);
						if (anchor.IsEmpty || !anchor.DoesFolderExist())
						{
							anchor = new Url(Environment.SpecialFolder.Personal);
						}

						if (anchor.IsEmpty || !anchor.DoesFolderExist())
						{
							anchor = new Url(Environment.SpecialFolder.Personal);
						}

						if (anchor.IsEmpty || !anchor.DoesFolderExist())
						{
							anchor = new Url(Environment.SpecialFolder.Desktop);
						}

						if (anchor.IsEmpty || !anchor.DoesFolderExist())
						{
							anchor = UserTempPath.AddFolder("Pictures");
						}

						Url._smUserPicturesPath = anchor;
					}
					return Url._smUserPicturesPath;
				}
				set
				{
					Url._smUserPicturesPath = value;
				}
			}


			public static IUrl UserRoamingApplicationDataPath
			{
				get
				{
					if (Url._smUserRoamingApplicationDataPath == null)
					{
						// Roaming ApplicationData/Company/ProgramFileSystemFolder/ with no
						// existence check, unlike the local variant.
						Url._smUserRoamingApplicationDataPath = new Url(Environment.SpecialFolder.ApplicationData).AddFolder(GlobalVariables.Company).AddFolder(GlobalVariables.ProgramFileSystemFolder);
					}
					return Url._smUserRoamingApplicationDataPath;
				}
				set
				{
					Url._smUserRoamingApplicationDataPath = value;
				}
			}

			public static IUrl UserTempPath
			{
				get
				{
					// A copy of TempPath taken on first read; there is no setter, and later
					// changes to TempPath do not reach this value.
					if (Url._smUserTempPath == null)
					{
						Url._smUserTempPath = new Url(Url.TempPath);
					}
					return Url._smUserTempPath;
				}
			}

			public static IUrl TempPath
			{
				get
				{
					if (Url._smTempPath == null)
					{
						// Path.GetTempPath ends with a separator, so the parsed url is a folder
						// url.
						string tempPath = Path.GetTempPath();
						Url._smTempPath = new Url(tempPath);
					}
					return Url._smTempPath;
				}
				set
				{
					Url._smTempPath = value;
				}
			}



			// Custom methods


			public static Uri CreateSystemUri(string src)
			{
				return new Uri(src, UriKind.RelativeOrAbsolute);
			}

			public static Uri CreateSystemUri(string src, bool unescapeFileSystemChars)
			{
				// MakeRelative passes false so text already escaped by Uri.MakeRelativeUri is not
				// unescaped again.
				if(unescapeFileSystemChars)
				src = src.UnescapeUriSegment();
				return new Uri(src, UriKind.RelativeOrAbsolute);
			}



			public static string EscapeUrlSource(string src)
			{
				// Empty input is returned as is; otherwise backslashes become slashes before the
				// two escaping passes.
				if (src.IsNull())
					return src;

				string outs = src.Replace('\\', '/');
				outs = Uri.EscapeUriString(outs);
				outs = outs.EscapeUriSegment();
				return outs;
			}

			public static string EscapeFileSystemSource(string src)
			{
				if (src.IsNull())
					return src;

				// Used by the string constructor on drive-letter and backslash paths: slashes are
				// normalized, then each segment escaped.
				string outs = src.Replace('\\', '/');

				outs = outs.EscapeUriSegment();
				return outs;
			}

			public static string PatchBadUrlSource(string src)
			{
				if (src.IsNull())
					return src;

				// Only embedded-scheme text gets backslashes turned into slashes; all other text,
				// including file paths, is returned unchanged.
				if(src.HasUrlScheme(EmbeddedScheme))
				{
					return src.Replace('\\', '/');
				}

				return src;
			}

			public static string AddSegment(IUrl url, string str)
			{
				// The url's query and fragment are removed first so the segment lands on the path.
				return Url.AddSegment(url.ToPathOnly().ToString(), str);
			}

			public static string AddSegment(string source, string segment)
			{
				// Joins with exactly one divider: ("a/", "/b") gives "a/b", ("c:\x", "y") gives
				// "c:\x\y" because a source containing a backslash uses backslashes, and an empty
				// source returns the segment alone.
				if (source.IsNull())
					return segment;

				if (segment.StartsWithSlashLike())
				{
					segment = segment.Substring(1);
				}


				if (source.EndsWithSlashLike())
				{
					return source + segment;
				}

				string divider = "/";
				if(source.IndexOf('\\')>=0)
				{
					divider = "\\";
				}
				return source + divider + segment;
			}



			public static bool EqualPaths(string path1, string path2)
			{
				if (path1 == null && path2 == null)
					return true;

				if (path1 == null || path2 == null)
					return false;

				// Both strings are parsed, so "C:\A.txt" and "c:\a.txt" compare equal through the
				// case-insensitive Equals.
				Url url1 = new Url(path1);
				Url url2 = new Url(path2);

				return Url.EqualPaths(url1, url2);
			}


			public static bool EqualPaths(IUrl url1, IUrl url2)
			{
				if (url1 == null && url2 == null)
					return true;

				if (url1 == null || url2 == null)
					return false;

				// Two nulls are equal, one null is not; otherwise Equals compares full text
				// including query and fragment.
				return url1.Equals(url2);
			}


			public static IUrl GetRelative(IUrl url, IUrl parent)
			{
				// Returns null rather than throwing when either argument is null.
				if (url == null || parent == null)
					return null;
				return url.ToRelative(parent);
			}

			public static int CompareFileVersion(IUrl url1, IUrl url2)
			{
				if (url1 == null && url2 == null)
					return 0;

				// If either side is null the result is -1, whichever side it is.
				if (url1 == null || url2 == null)
					return -1;

				// Reads file version resources from disk; only major, minor and build parts are
				// compared in that order, so 2.1.5 against 2.3.0 gives -1 at the minor part.
				// FileVersionInfo.GetVersionInfo throws for a missing file.
				System.Diagnostics.FileVersionInfo fileVersion1 = System.Diagnostics.FileVersionInfo.GetVersionInfo(url1.ToFileSystemPath());
				System.Diagnostics.FileVersionInfo fileVersion2 = System.Diagnostics.FileVersionInfo.GetVersionInfo(url2.ToFileSystemPath());

				// check most major
				if (fileVersion1.FileMajorPart < fileVersion2.FileMajorPart)
					return -1;
				if (fileVersion1.FileMajorPart > fileVersion2.FileMajorPart)
					return 1;

				if (fileVersion1.FileMinorPart < fileVersion2.FileMinorPart)
					return -1;
				if (fileVersion1.FileMinorPart > fileVersion2.FileMinorPart)
					return 1;

				if (fileVersion1.FileBuildPart < fileVersion2.FileBuildPart)
					return -1;
				if (fileVersion1.FileBuildPart > fileVersion2.FileBuildPart)
					return 1;
				return 0;
			}

			#region URLIntbuilderAndHelpers

			public bool DoesExist()
			{
				// File-system queries from here on hand this url to FileSystem.Default, which
				// decides how each scheme is accessed.
				return this.DoesFolderExist() || this.DoesFileExist();
			}

			public void BackupFile()
			{
				// Backs up only when the file exists, so calling this for a new file does nothing.
				if(this.DoesFileExist())
				FileSystem.Default.BackupFile(this);
			}

			public bool DoesFileExist()
			{
				return FileSystem.Default.DoesFileExist(this);
			}

			public bool DoesFolderExist()
			{
				return FileSystem.Default.DoesFolderExist(this);
			}

			public bool IsReadOnly()
			{
				return FileSystem.Default.IsReadOnly(this);
			}

			public bool IsHidden()
			{
				return FileSystem.Default.IsHidden(this);
			}

			public Int64 GetByteSize()
			{
				return FileSystem.Default.GetByteSize(this);
			}

			public DateTime GetCreationTime()
			{
				return FileSystem.Default.GetCreationTime(this);
			}

			public DateTime GetLastAccessTime()
			{
				return FileSystem.Default.GetLastAccessTime(this);
			}
			
			public DateTime GetLastWriteTime()
			{
				return FileSystem.Default.GetLastWriteTime(this);
			}

			public bool IsZipArchiveFor(IUrl url)
			{
				if (!url.IsWithinZipFile)
				{
					return false;
				}

				IUrl zipIUrl;
				url.ExtractZipFile(out zipIUrl);
				bool res =  this.Equals(zipIUrl);
				return res;
			}

			public void SetCreationTime(DateTime d)
			{
				FileSystem.Default.SetCreationTime(this, d);
			}

			public void SetLastAccessTime(DateTime d)
			{
				FileSystem.Default.SetLastAccessTime(this, d);
			}
			
			public void SetLastWriteTime(DateTime d)
			{
				FileSystem.Default.SetLastWriteTime(this, d);
			}

			public Int64 TryGetByteSize()
			{
				return FileSystem.Default.TryGetByteSize(this);
			}

			public DateTime TryGetCreationTime()
			{
				return FileSystem.Default.TryGetCreationTime(this);
			}

			public DateTime TryGetLastAccessTime()
			{
				return FileSystem.Default.TryGetLastAccessTime(this);
			}

			public DateTime TryGetLastWriteTime()
			{
				return FileSystem.Default.TryGetLastWriteTime(this);
			}

			#endregion
			
			public IUrl ExtractZipFile(out IUrl zip)
			{
				// Returns the entry path inside the archive and passes the archive url out: an
				// archive itself gives itself with a null entry, and a url outside the zip schemes
				// gives null for both.
				if (this.IsZipArchive)
				{
					zip = this;
					return null;
				}

				zip = null;

				if (!this.IsWithinZipFile)
					return null; // plain path url

				string src = this.ToString();
				string extension = null;
				string realrest = null;
				int zipPos = -1;

				// The first extension whose ".ext/" occurs after position 0 with non-empty text
				// after it wins; a match ending the url is skipped.
				foreach (string ext in new ExtensionList(FileExtensions.Zip.Extensions))
				{
					string extfix = "." + ext + "/";
					zipPos = src.IndexOf(extfix);
					if (zipPos > 0)
					{
						// found it!
						realrest = src.Substring(zipPos + extfix.Length);
						if(realrest.Length != 0)
						{
							extension = extfix;
							break;
						}
					}
				}

				if (extension == null)
					return null; // no in-Zip URL

				// extract the zip file
				string otherzip = src.Substring(0,zipPos + extension.Length-1);
				Url zipfile = new Url(otherzip);
				if(zipfile.Scheme==WithinEmbeddedZipScheme)
				{
					zipfile.Scheme = EmbeddedScheme;
				}
				else
				{
					zipfile.Scheme = "file";
				}
				Url url = new Url(realrest);

				zip = zipfile;
				return url;
			}


			public System.IO.IsolatedStorage.IsolatedStorageFileStream CreateIsolatedStream()
			{
				// Requires the isolated scheme, since GetIsolatedStorage throws otherwise; the
				// folder is created first and FileMode.Create replaces any existing file.
				IsolatedStorageFile isf = this.GetIsolatedStorage();

				string folder = this.ToExpandedIsolatedFolder();
				if (!folder.IsNull())
				{
					isf.CreateDirectory(folder);
				}
				

				return new IsolatedStorageFileStream(this.ToExpandedIsolatedPath(), FileMode.Create, isf);

			}

			public bool DoesIsolatedStreamExist()
			{
				// Answers false when persistent storage is off or the file cannot be opened; on a
				// url without the isolated scheme GetIsolatedStorage throws, since it is called
				// outside the try.
				if (!PersistentStorage.IsEnabled)
					return false;
				IsolatedStorageFile isf = this.GetIsolatedStorage();

				string folder = this.ToExpandedIsolatedFolder();

				try
				{
					using (IsolatedStorageFileStream openstream = new IsolatedStorageFileStream(this.ToExpandedIsolatedPath(), FileMode.Open, System.IO.FileAccess.Read, isf))
					{
						return true;
					}
				}
				catch (Exception)
				{
					return false;
				}

			}

			public System.IO.IsolatedStorage.IsolatedStorageFileStream GetIsolatedStream()
			{
				// Creates the folder too, then opens the file read-only; a missing file makes the
				// stream constructor throw.
				IsolatedStorageFile isf = this.GetIsolatedStorage();

				string folder = this.ToExpandedIsolatedFolder();
				if(!folder.IsNull())
				{
					isf.CreateDirectory(folder);
				}
				return new IsolatedStorageFileStream(this.ToExpandedIsolatedPath(), FileMode.Open, FileAccess.Read, isf);

			}

			public IsolatedStorageFile GetIsolatedStorage()
			{
				if (!this.HasIsolatedScheme())
					throw new NotSupportedException();

				// Office add-ins use the per-assembly user store and everything else the
				// per-domain user store, so both kinds of host see different files.
				if (GlobalVariables.ApplicationType == ApplicationType.OfficeAddIn)
				{
					return IsolatedStorageFile.GetUserStoreForAssembly();
				}
				return IsolatedStorageFile.GetUserStoreForDomain();
			}


			public bool HasIsolatedScheme()
			{
				if (this.Scheme == IsolatedScheme)
				{
					return true;
				}

				return false;
			}

			public string ToExpandedIsolatedPath()
			{
				if (!this.HasIsolatedScheme())
					return this.ToString();

				// Strips the "isolated:" scheme and turns the rest into a store-relative path:
				// "isolated:settings/a.xml" gives "settings\a.xml".
				string rest = this.ToNoScheme();

				Url isolatedpath = new Url(rest);
				return isolatedpath.ToFileSystemPath();
			}

			public string ToExpandedIsolatedFolder()
			{
				// For non-isolated urls this is simply ToFolderPath; otherwise the folder part of
				// the expanded path, "" for a file at the store root so callers skip
				// CreateDirectory.
				if (!this.HasIsolatedScheme())
					return this.ToFolderPath();

				Url isolatedpath = new Url(this.ToExpandedIsolatedPath());

				return isolatedpath.ToFolder().ToFileSystemPath();
			}


			public Url ToAbsolute(IUrl other)
			{
				// To* methods clone first and change only the copy.
				Url u = this.Clone();
				u.MakeAbsolute(other);
				return u;
			}


			public IUrl ToExtension(string ext)
			{
				Url u = this.Clone();
				u.Extension = ext;
				return u;
			}

			public Url ToFileOnly()
			{
				// Unlike MakeFileOnly, the name is escaped again before parsing, so names with
				// spaces give a valid relative url.
				return new Url(this.Name.EscapeUriSegment());
			}

			public string ToRelativeFileSystemPath(IUrl parent)
			{
				return this.ToRelative(parent).ToFileSystemPath();
			}

			public string ToFileSystemPath()
			{
				if (this._mInternalUri == null)
					return "";
				if (!this.IsAbsoluteUri)
				{
					string text1 = this.OriginalString.Replace('/', '\\');
					text1 = text1.UnescapeUriSegment();
					return text1;
				}

				if (this.IsWithinZipFile)
				{
					return this.ToPathOnly().ToString();
				}

				if (!this.IsLocalFile)
				{
					return this.ToString();
				}

				return this._mInternalUri.LocalPath;
	
			}

			public IUrl ToFolder()
			{
				return new Url(this.ToFolderPath());
			}

			public IUrl ToKnownFolder()
			{
				// The folder copy is marked as a known folder.
				Url u = this.ToFolder() as Url;
				u.IsKnownFolder = true;
				return u;
			}
			/**
			 * Returns a folder path
			 */

			public string ToFolderPath()
			{
				if (this.IsEmpty)
					return "";

				if (!this.IsAbsoluteUri)
				{
					int lastslash = this.OriginalString.GetLastPathSlashIndex();

					if (lastslash == -1)
						return "";

					return this.OriginalString.Substring(0, lastslash);
				}



				int segmentcount = this.Segments.Length;
				List<string> plist = new List<string>(segmentcount);
				for (int i = 0; i < segmentcount - 1; i++)
				{
					plist.Add(this.Segments[i]);
				}

				string path =  string.Join("", plist.ToArray());
				if(path=="")
				{
					return "";
				}

				return (new UriBuilder () {
					Scheme = this._mInternalUri.Scheme,
					Port = this._mInternalUri.Port,	
					Host = this._mInternalUri.Host,
					Path = path
				}).Uri.ToString();
			}


			public IUrl ToName(string name)
			{
				Url u = this.Clone();
				// Copy with its last segment renamed through the Name setter.
				u.Name = name;
				return u;
			}

			public IUrl ToNameKeepingExtension(string name)
			{
				Url u = this.Clone();
				// Copy renamed through NameWithoutExtension, which keeps the lowercased extension.
				u.NameWithoutExtension = name;
				return u;
			}


			public IUrl ToScheme(string name)
			{
				// With the same scheme the url itself is returned, not a copy, so changes by the
				// caller reach the original.
				if(this.Scheme == name)
				{ 
					return this;
				}

				Url u = this.Clone();
				u.Scheme = name;
				return u;
			}

			
			public IUrl ToPathWithoutTrailingSlash()
			{
				// Results built from path text are new urls without metadata; only an url with no
				// trailing slash, fragment or query comes back as a clone keeping it.
				string str = this.PathWithoutFragmentAndQuery;
				if (str.EndsWithSlashLike())
				{
					return new Url(str.Subtract(1));
				}

				if(this.Fragment.IsNull() && this.Query.IsNull())
				{
					return this.Clone();
				}

				return new Url(str);
			}
			
			public string ToPathWithoutTrailingSlashString()
			{
				return this.ToPathWithoutTrailingSlash().ToString();
			}


			public string ToNoScheme()
			{
				if (this.Scheme == "")
				{
					return this.ToString();
				}

				string textsource = this.ToString();
				int schemelength = this.Scheme.Length;

				return textsource.Substring(schemelength + 1, textsource.Length - (schemelength + 1));

			}



			/**
			 * Remove query/fragment
			 * Don't make folder
			 */

			public Url ToPathOnly()
			{
				// The copy loses its query and fragment; non-path schemes come back unchanged.
				Url u = this.Clone();
				u.MakePathOnly();
				return u;
			}

			public Url ToRelative(IUrl other)
			{
				if(other == null)
				{
					// A null base gives an unchanged copy rather than throwing.
					return this.Clone();
				}

				Url u = this.Clone();
				u.MakeRelative(other);
				return u;
			}


			public Url ToRelativeRoot(IUrl other)
			{
				if (other == null)
				{
					return this.Clone();
				}

				Url u = this.Clone();
				u.MakeRelativeRoot(other);
				return u;
			}


			public Url ToRelativeFile(IUrl other)
			{
				if (other == null)
				{
					return this.Clone();
				}

				if(!this.ToPathOnly().Equals(other))
				{
					return this.ToRelative(other.ToFolder() );
				}

				// if this has a Fragment, then the relative is the fragment...
				if(this.Fragment.IsNull())
				{
					return new Url("#");
				}

				return new Url(this.Fragment);
			}

			public string[] ToRelativeSegments(IUrl other)
			{
				// The relative text loses one trailing slash and is split by
				// StringParseMethod.Path; with a null other the full text is split.
				IUrl z = this.ToRelative(other);
				string zstr = z.ToString();

				if(zstr.EndsWithSlashLike())
				{
					zstr = zstr.Subtract(1);
				}

				StringList zlist = new StringList(zstr, StringParseMethod.Path);

				return zlist.ToArray();

			}
			public Url ToReplacedPrefix(IUrl oldUrl, IUrl newUrl)
			{
				// Replaces every occurrence of the old text by the new with string.Replace,
				// case-sensitive, after dropping one trailing slash from each; the result is a new
				// url without metadata.
				string source = this.ToString();
				string oldstr = oldUrl.ToString();
				if(oldstr.EndsWithSlashLike())
				{
					oldstr = oldstr.Subtract(1);
				}

				string newstr = newUrl.ToString();
				if(newstr.EndsWithSlashLike())
				{
					newstr = newstr.Subtract(1);
				}

				
				source = source.Replace(oldstr, newstr);
				return new Url(source);
			}

			/**
			 * Don't touch this Url, but resolve a new Url without changing the input Url
			 */
			public Url ToResolved(IUrl srcfile)
			{
				// srcfile names a file: Resolve works against its folder, so relative links are
				// read as relative to the document containing them.
				if (this.IsEmpty)
				{
					return this.Clone();
				}

				Url u = this.Clone();
				u.Resolve(srcfile);
				return u;
			}


			/**
			 * Convert a URL into segments (removing all things to do with scheme)
			 * removing query and the fragment
			 */

			public string[] ToSegments()
			{
				// The scheme is cut off first, then the remaining text is split into path parts.
				return new Url(this.ToNoScheme()).ToRelativeSegments(null);
			}



			public System.Uri ToSystemUri()
			{
				// Embedded urls become WPF pack URIs: the top segment names the assembly and the
				// text left after PopLeft is the component path; the "$exe$" name is replaced by
				// the application assembly's module name up to its last dot, or left empty when
				// there is no application assembly.
				if (this.Scheme == EmbeddedScheme )
				{
					string embeddedAssemblyName = this.TopSegment;
					string remainder = this.ToPopLeft().ToString();
					string packUriText = string.Format("pack://application:,,,/{0};component/{1}", embeddedAssemblyName, remainder);
					if(embeddedAssemblyName == "$exe$")
					{
						if (GlobalVariables.ApplicationAssembly != null)
						{
							embeddedAssemblyName = GlobalVariables.ApplicationAssembly.ManifestModule.ScopeName.UpToLastCharacter('.');
							packUriText = string.Format("pack://application:,,,/{0};component/{1}", embeddedAssemblyName, remainder);
						}
						else
						{
							packUriText = string.Format("pack://application:,,,/;component/{0}", remainder);
						}

					}

					Uri sysUri = new Uri(packUriText);
					return sysUri;
				}

				// The inner Uri never holds the query, so a new Uri is parsed from ToString when
				// there is one; otherwise the inner Uri itself is returned.
				if(!this.Query.IsNull())
				{
					return new System.Uri(this.ToString());
				}

				return this._mInternalUri;
			}

			public Url ToUrl()
			{
				return this.Clone();
			}

			public IUrlList ToUrlList()
			{
				// A list holding just this url.
				IUrlList list = new IUrlList(this);
				return list;
			}

			/**
			 * No Root, useful for creating a element that you can append back to something else
			 */

			public Url ToNoRoot()
			{
				// Only root-relative urls change: the leading "/" is dropped and the result is a
				// new url without metadata.
				if (!this.IsRoot)
				{
					return this.Clone();
				}
				string text = this.ToString();
				text = text.Substring(1);
				return new Url(text);
			}

			public IUrl AddExtension(string extension)
			{
				Url u = this.Clone();
				// Stacks extensions: "a.tar" becomes "a.tar.gz", while "a" simply gets "a.gz".
				if (u.Extension.IsNull())
				{
					u.Extension = extension;
				}
				else
				{
					u.Extension = u.Extension + "." + extension;
				}
				return u;
			}

			public IUrl FindStopFile(string name)
			{
				Url u = new Url(this);
				while (!u.IsEmpty && !u.Equals("file:///"))
				{
					u.AppendFile(name);
					if (u.DoesFileExist())
					{
						return u;
					}
					u.PopFile();
					u.PopFile();
				}

				return null;
			}

			#region ConvertToString
			
			public string ToUIString()
			{
				// Never adds the modified mark, since addMod is false.
				return this.ToUIString(false,false);
			}

			public string ToUIModifiedString(bool isMod)
			{
				return this.ToUIString(isMod, true);
			}

			private string ToUIString(bool isMod, bool addMod)
			{
				if (this.IsEmpty)
					return "";

				string modstr = "";
				string path = this.ToFolder().ToFileSystemPath();
				string name = this.Name;
				if (isMod)
				{
					if (addMod)
					{
						modstr = "*";
					}
				}

				// just file name
				if (path.IsNull())
				{
					return name  + modstr;
				}

				// form path from file system
				if (this.IsLocalFile || this.IsWithinZipFile)
				{
					return string.Format("{0}{1} - {2}", name, modstr, path);
				}

				// form path from internet object
				if(this._mInternalUri.IsAbsoluteUri)
				{
					if (this.Host.IsNull())
					{
						return string.Format("{0}{1} - {2}", name, modstr, path);
					}
					return string.Format("//{0}/{1}{2} - {3}", this.Host, name, modstr, path);
				}
				else // otherwise just show the name suffixed with the path
				{
					return string.Format("{0}{1} - {2}", name, modstr, path);
				}
			}


			#endregion

			#region Compare

			public bool EqualsRootNormalized(IUrl other)
			{
				if(other == null)
				{
					return false;
				}

				// Treats "/a/b" and "a/b" as equal by dropping the leading slash from a
				// root-relative side before the case-insensitive comparison.
				if(this.IsRoot && other.IsRoot) // same type of path
				{
					return this.Equals(other);
				}
				
				// copy without root?
				IUrl u1 = this;
				if(u1.IsRoot)
				{
					u1 = u1.ToNoRoot();
				}

				// copy without root?
				IUrl u2 = other;
				if(u2.IsRoot)
				{
					u2 = u2.ToNoRoot();
				}

				// check if same
				return u1.Equals(u2);
			}


			#endregion
	
			#region Compare

			public int CompareTo(IUrl other)
			{
				// Culture-sensitive comparison of the full text, so ordering depends on case even
				// though Equals ignores it.
				return this.ToString().CompareTo(other.ToString());
			}

			public int CompareTo(object obj)
			{
				if (obj is IUrl)
				{
					IUrl other = (IUrl)obj;
					return this.ToString().CompareTo(other.ToString());
				}

				// Objects that are not urls always sort before this one.
				return -1;
			}

			public override bool Equals(object other)
			{
				if ((other is IUrl) || (other is string))
				{
					string srcthis = ToString();
					string srcother = other.ToString();
					return srcthis.EqualsIgnoreCase(srcother);
				}
				return false;
			}

			public bool EqualsPath(IUrl other)
			{
				if (other == null)
					return false;

				// Ignores one trailing slash, the query and the fragment on both sides before
				// comparing.
				return this.ToPathWithoutTrailingSlash().Equals(other.ToPathWithoutTrailingSlash());
			}

			public override int GetHashCode()
			{
				// Lowercased text keeps this consistent with the case-insensitive Equals.
				return this.ToString().ToLower().GetHashCode();
			}

			#endregion

#region Arguments

/// <summary>
/// Parses the query with the Ampersand method, unlike GetUnescapedDictionary which uses UrlQuery; a
/// new dictionary is built on each call.
/// </summary>
public CustomStringDictionary GetDictionary()
 {
	return new CustomStringDictionary(this.QueryWithoutQuestionMark, StringParseMethod.Ampersand);
 }

public string GetArgument(string argname, string defv) 
			{
				return
					this.GetDictionary().GetString(argname, defv);
			}

			public bool GetArgumentBool(string argname, bool defv)
			{
				return this.GetDictionary().GetBool(argname, defv);
			}

			public int GetArgumentInt(string argname, int defv)
			{
				return this.GetDictionary().GetInt(argname, defv);
			}

			public double GetArgumentDouble(string argname, double defv)
			{
				return this.GetDictionary().GetDouble(argname, defv);
			}

			public DateTime? GetArgumentDate(string argname)
			{
				return this.GetDictionary().GetDate(argname);
			}

			public void SetArgument(string argname, bool value)
			{
				this.SetArgument(argname, Value.GetStringValue(value, ""));
			}

			public void SetArgument(string argname, string value)
			{
				// Read, change, write back as in SetUnescapedArgument, except that a null value
				// removes the key instead of storing it.
				var args = this.GetDictionary();
				if (value == null)
					args.Remove(argname);
				else
					args[argname] = value;
				this.QueryWithoutQuestionMark = args.ToString();
			}

			public void SetArgument(string argname, int value)
			{
				this.SetArgument(argname, Value.GetStringValue(value,""));
			}

			public void SetArgument(string argname, double value)
			{
				this.SetArgument(argname, Value.GetStringValue(value,""));
			}

			public void SetArgument(string argname, DateTime value)
			{
				this.SetArgument(argname, Value.GetStringValue(value,""));
			}

			#endregion
		
	}



}
