/*
 * Implements the HelpSystem contract over a FlareHelpSystemFile held in RootFile. Each Has* flag
 * is true only when the matching sub-file (index, search database, concepts, TOC, alias, browse
 * sequence, glossary path) is present, and each Load* or Lookup* member reads from that sub-file.
 * The base LoadHelpSystem(IUrl) sets SourceUrl and then calls LoadHelpSystem here to build
 * RootFile, followed by LoadSettings. The Load* members dereference their sub-file without
 * checking, so they rely on the matching Has* flag being true.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.Xml.Linq;
using System.Windows.Markup;

namespace BELRIDOR.AppLibrary
{
	public class FlareHelpSystem : HelpSystem
	{
		public override Boolean HasIndex { get { return InfoFile.IndexFile != null; } }
		public override void LoadIndex(IndexHelpPane pane) { InfoFile.IndexFile.LoadIndex(pane.ListView.Items); }

		public override Boolean HasSearchDatabase { get { return InfoFile.SearchDatabaseFile != null; }}

		/// <summary>
		/// Falls back to 1 when there is no search database, so callers always get a usable gram
		/// size.
		/// </summary>
		public override Int32 NGramSize { get { return HasSearchDatabase ? InfoFile.SearchDatabaseFile.NGramSize : 1; } }

		/// <summary>
		/// Yields zero or one database: the Flare file carries at most one search database.
		/// </summary>
		public override IEnumerable<ISearchDatabase> SearchDatabases 
		{
			get 
			{
				if(InfoFile.SearchDatabaseFile != null) yield return InfoFile.SearchDatabaseFile;
			}
		}

        /// <summary>
        /// Without a search database the search type defaults to Stem.
        /// </summary>
        public override SearchType SearchType { get { return HasSearchDatabase ? InfoFile.SearchDatabaseFile.SearchType : SearchType.Stem; } }

        /// <summary>
        /// Valid only after LoadHelpSystem has assigned RootFile; the cast assumes RootFile is
        /// always a FlareHelpSystemFile.
        /// </summary>
        public FlareHelpSystemFile InfoFile { get { return (FlareHelpSystemFile) RootFile; } }

        public FlareHelpSystem(UIElement c) : base(c) { }

        protected override void LoadHelpSystem() 
		{
			RootFile = new FlareHelpSystemFile();
			RootFile.Load(SourceUrl);
		}

		public override void LoadSettings()
		{
			// The skin's AutoSyncTOC must be copied before base.LoadSettings, which uses
			// IsAutoSyncTocEnabledByDefault as the fallback when no value is stored; reversing the
			// order would ignore the skin.
			if(InfoFile.SkinFile != null)
			{
				IsAutoSyncTocEnabledByDefault = InfoFile.SkinFile.AutoSyncTOC;
			}
			base.LoadSettings();
		}

		public override Boolean HasConcepts { get { return InfoFile.ConceptsFile != null; } }

		public override IUrlList LookupConcept(String name)
		{
			// Returns an empty list rather than null both when there are no concepts and when the
			// name is unknown, so callers can simply test Count.
			if(!HasConcepts) return new IUrlList();
			IUrlList result;
			if(InfoFile.ConceptsFile.Map.TryGetValue(name, out result)) return result;
			return new IUrlList();
		}

		public override Boolean HasToc { get { return InfoFile.TocFile != null; } }

		public override void LoadToc(TocHelpPane pane)
		{
			InfoFile.TocFile.LoadToc(InfoFile.TocFile.Root, pane.TreeView.Items);
		}

		public override IUrl LookupDefaultTopic()
		{
			return InfoFile.LookupDefaultTopic();
		}

		public override Boolean HasContextHelp { get { return InfoFile.AliasFile != null; } }

		public override IUrl LookupContextHelp(String id)
		{
			// Yields null both when there is no alias file and when the id is not mapped.
			if(!HasContextHelp) return null;
			IUrl result;
			if(InfoFile.AliasFile.Map.TryGetValue(id, out result)) return result;
			return null;
		}

		public override Boolean HasBrowseSequence { get { return InfoFile.BrowseSequenceFile != null; } }

		public override void LoadBrowseSequence(BrowseSequenceHelpPane pane)
		{
			LoadBrowseSequence(InfoFile.BrowseSequenceFile.Root, pane.TreeView.Items);
		}

		/// <summary>
		/// Recursively mirrors the TocEntry tree: each entry becomes a tree item whose children are
		/// loaded from the entry's own TocEntry children. Title defaults to "" and MarkAsNew to
		/// false, and Link is resolved against the help system's folder and the browse-sequence
		/// file URL.
		/// </summary>
		protected void LoadBrowseSequence(XElement src, ItemCollection root)
		{
			foreach(XElement tocEntry in src.XElements("TocEntry"))
			{
				String title = tocEntry.GetString("Title", "");
				BrowseSequenceTocTreeViewItem i = new BrowseSequenceTocTreeViewItem() { Header = title, SourceNode = tocEntry, Link = tocEntry.GetRootUrl("Link", InfoFile.SourceUrl.ToFolder(), InfoFile.BrowseSequenceFile.SourceUrl), MarkAsNew = tocEntry.GetBool("MarkAsNew", false)};
				root.Add(i);
				LoadBrowseSequence(tocEntry, i.Items);
            }
        }

        public override Boolean HasGlossary { get { return InfoFile.GlossaryFilePath != null; } }

        /// <summary>
        /// The glossary is shown by making the pane's web browser visible and navigating it to the
        /// glossary file path.
        /// </summary>
        public override void LoadGlossary(GlossaryHelpPane pane) { pane.WebBrowser.Visibility = Visibility.Visible; pane.WebBrowser.Navigate(InfoFile.GlossaryFilePath); } 
	}
}
