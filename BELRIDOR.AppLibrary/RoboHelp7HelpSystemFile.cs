/*
 * Reads a compiled help output folder. Cache points both the content and root folders at the base
 * folder. The glossary, index, full-text search and table-of-contents files are built on first use
 * from the whxdata subfolder; each is given those two folders and loaded once. LookupDefaultTopic
 * finds the start topic written in whstart.js.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.Common;

namespace BELRIDOR.AppLibrary
{
	public class RoboHelp7HelpSystemFile : HelpSystemFile
	{
		public IUrl DataFolder
		{
			get 
			{
				return BaseFolder.AddFolder("whxdata");
			}
		}

		private RoboHelp7GlossaryHelpSystemFile _mGlossaryFile;
		public RoboHelp7GlossaryHelpSystemFile GlossaryFile
		{
			get
			{
				// When no URL is found, the field stays null and the property returns null. The
				// lookup is then tried again on the next read, as in the other three sub-file
				// properties.
				if (_mGlossaryFile == null)
				{
					IUrl url = Root.GetUrl("glossary", DataFolder);
					if (url != null)
					{
						_mGlossaryFile = new RoboHelp7GlossaryHelpSystemFile();
						_mGlossaryFile.RootFolder = RootFolder;
						_mGlossaryFile.ContentFolder = this.ContentFolder;
						_mGlossaryFile.Load(url);
					}
				}
				return  _mGlossaryFile;
			}
		}

		private RoboHelp7IndexHelpSystemFile _mIndexFile;
		public RoboHelp7IndexHelpSystemFile IndexFile
		{
			get
			{
				if (_mIndexFile == null)
				{
					IUrl url = Root.GetUrl("index", DataFolder);
					if (url != null)
					{
						_mIndexFile = new RoboHelp7IndexHelpSystemFile();
						_mIndexFile.RootFolder = RootFolder;
						_mIndexFile.ContentFolder = this.ContentFolder;
						_mIndexFile.Load(url);
					}
				}
				return _mIndexFile;
			}
		}

		private RoboHelp7SearchDatabaseHelpSystemFile _mSearchDatabaseFile;
		public RoboHelp7SearchDatabaseHelpSystemFile SearchDatabaseFile
		{
			get
			{
				if (_mSearchDatabaseFile == null)
				{
					IUrl url = Root.GetUrl("fts", DataFolder);
					if (url != null)
					{
						_mSearchDatabaseFile = new RoboHelp7SearchDatabaseHelpSystemFile();
						_mSearchDatabaseFile.RootFolder = RootFolder;
						_mSearchDatabaseFile.ContentFolder = this.ContentFolder;
						_mSearchDatabaseFile.Load(url);
					}
				}
				return _mSearchDatabaseFile;
			}
		}

		private RoboHelp7TocHelpSystemFile _mTocFile;
		public RoboHelp7TocHelpSystemFile TocFile
		{
			get
			{
				if (_mTocFile == null)
				{
					IUrl url = Root.GetUrl("toc", DataFolder);
					if (url != null)
					{
						_mTocFile = new RoboHelp7TocHelpSystemFile();
						_mTocFile.RootFolder = RootFolder;
						_mTocFile.ContentFolder = this.ContentFolder;
						_mTocFile.Load(url);
					}
				}
				return _mTocFile;
			}
		}

		protected override void Cache()
		{
			base.Cache();
			// This runs after base.Cache, so BaseFolder's value replaces any assignment made
			// there. The lazily built sub-files copy these two values when they are created.
			ContentFolder = BaseFolder;
			RootFolder = BaseFolder;
		}

		public IUrl LookupDefaultTopic()
		{
			IUrl startHelpJsFile = BaseFolder.AddFile("whstart.js");
			TextFile startHelpJs = new TextFile();
			startHelpJs.Load(startHelpJsFile);
			foreach (TextFileLine line in startHelpJs.Lines)
			{
				// The line must start exactly with this prefix. The topic is the text between the
				// first and last double quote: var gsTopic = "topics/intro.htm"; gives
				// topics/intro.htm, which is resolved against ContentFolder. The method returns
				// null when no line matches.
				if (line.Source.StartsWith("var gsTopic = "))
				{
					int start = line.Source.IndexOf('"') + 1;
					int end = line.Source.LastIndexOf('"');
					String relativeSource = line.Source.Substring(start, end - start);
					IUrl r = new Url(relativeSource);
					IUrl defaultTopic = r.ToAbsolute(ContentFolder);
					return defaultTopic;
				}
			}
			return null;
		}
	}
}
