/*
 * Answers the help-feature queries by reading the matching parts of InfoFile. Each Has* property
 * reports whether a part exists, and the matching Lookup or Load method reads that part. Lookups
 * return an empty list or null when the part is absent. Load methods read the part directly, so
 * they need the matching Has* flag to be true.
 */
using System.Collections.Generic;




using System.Xml.Linq;


using System.Windows;

using BELRIDOR.FoundationLibrary;

using System.Windows.Markup;


using System.Windows.Controls;



namespace BELRIDOR.AppLibrary
{
		public partial class XamlHelpHelpSystem : HelpSystem
		{
		public override bool HasConcepts {
			get {
				if (InfoFile == null)
				return false;
				return InfoFile.ConceptsFile != null;
			}
		}

		/// <summary>
		/// Returns a new empty list, never null, both when no concepts file exists and when the
		/// name is missing from its map.
		/// </summary>
		public override IUrlList LookupConcept(string name) {
			if (!HasConcepts)
				return new IUrlList();

			IUrlList ret;
			if (InfoFile.ConceptsFile.Map.TryGetValue(name, out ret))
				return ret;

			return new IUrlList();
		}

		public override bool HasSearchDatabase {
			get {
				if (InfoFile == null)
				return false;
				return InfoFile.SearchDatabaseFile != null;
			}
		}

		/// <summary>
		/// Falls back to 1 when there is no search database.
		/// </summary>
		public override int NGramSize {
			get {
				if (HasSearchDatabase)
				return InfoFile.SearchDatabaseFile.NGramSize;
				return 1;
			}
		}

		/// <summary>
		/// Yields at most one database: the info file's search database, when it has one.
		/// </summary>
		public override IEnumerable<ISearchDatabase> SearchDatabases {
			get {
				if (InfoFile.SearchDatabaseFile != null)
				yield return InfoFile.SearchDatabaseFile;
			}
		}

		/// <summary>
		/// Falls back to stem search when there is no search database.
		/// </summary>
		public override SearchType SearchType {
			get {
				if (HasSearchDatabase)
				return InfoFile.SearchDatabaseFile.SearchType;
				return SearchType.Stem;
			}
		}

		public override bool HasIndex {
			get {
				if (InfoFile == null)
				return false;
				return InfoFile.IndexFile != null;
			}
		}

		public override void LoadIndex(IndexHelpPane pane) {
			// Fills the pane's list view items from the index file.
			InfoFile.IndexFile.LoadIndex(pane.ListView.Items);
		}

		public override bool HasGlossary {
			get {
				if (InfoFile == null)
				return false;
				return InfoFile.GlossaryFileLink != null;
			}
		}

		/// <summary>
		/// Makes the browser visible before navigating it to the glossary link.
		/// </summary>
		public override void LoadGlossary(GlossaryHelpPane pane) {
			pane.WebBrowser.Visibility = Visibility.Visible;
			pane.WebBrowser.Navigate(InfoFile.GlossaryFileLink);
		}

		public override bool HasToc {
			get {
				if (InfoFile == null)
				return false;
				return InfoFile.TocFile != null;
			}
		}

		public override void LoadToc(TocHelpPane pane) {
			InfoFile.TocFile.LoadToc(InfoFile.TocFile.Root, pane.TreeView.Items);
		}

		public override IUrl LookupDefaultTopic() {
			return InfoFile.DefaultTopicLink;
		}

		public override bool HasContextHelp {
			get {
				if (InfoFile == null)
				return false;
				return InfoFile.AliasFile != null;
			}
		}

		/// <summary>
		/// Returns null both when there is no alias file and when the id is not in its map.
		/// </summary>
		public override IUrl LookupContextHelp(string id) {
			if (!HasContextHelp)
				return null;

			IUrl ret;
			if (InfoFile.AliasFile.Map.TryGetValue(id, out ret))
				return ret;

			return null;
		}

		public override bool HasBrowseSequence {
			get {
				if (InfoFile == null)
				return false;
				return InfoFile.BrowseSequenceFile != null;
			}
		}

		public override void LoadBrowseSequence(BrowseSequenceHelpPane pane) {
			LoadBrowseSequence(InfoFile.BrowseSequenceFile.Root, pane.TreeView.Items);
		}

		/// <summary>
		/// Mirrors the TocEntry element tree into tree view items. Each entry becomes an item with
		/// its Title (empty if absent), its NavigateUri resolved against the browse sequence file's
		/// URL, and MarkAsNew (false if absent).
		/// </summary>
		protected void LoadBrowseSequence(XElement src, ItemCollection root) {
			foreach (var node in src.XElements("TocEntry")) {
				var title = node.GetString("Title", "");

				var item = new BrowseSequenceTocTreeViewItem();
				item.Header = title;
				item.SourceNode = node;
				item.Link = node.GetResolvedUrl("NavigateUri", this.InfoFile.BrowseSequenceFile.SourceUrl);
				item.MarkAsNew = node.GetBool("MarkAsNew", false);
				root.Add(item);
				// Recursing into the item's own Items nests child entries under it, to any depth.
				this.LoadBrowseSequence(node, item.Items);
			}
		}
		}
}
