/*
 * Adapts a help system loaded from one root file to the HelpSystem base. LoadHelpSystem creates
 * the root file and loads it from SourceUrl. Every other member reads the sub-files the root file
 * exposes: index, table of contents, glossary and search database. Each Has... property reports
 * whether its sub-file exists, and the matching Load... method reads that sub-file without
 * checking, so callers test the Has... property first. Context help, concepts and browse sequences
 * are reported as absent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
    public class RoboHelp7HelpSystem : HelpSystem {
        /// <summary>
        /// The cast is valid only after LoadHelpSystem has put a RoboHelp7HelpSystemFile into
        /// RootFile.
        /// </summary>
        public RoboHelp7HelpSystemFile InfoFile {
            get { return (RoboHelp7HelpSystemFile) RootFile; }
        }

        public RoboHelp7HelpSystem(UIElement c)
            : base(c) {
        }
        protected override void LoadHelpSystem() {
            // RootFile is assigned before Load so that InfoFile and the Has... properties can
            // reach the file.
            RootFile = new RoboHelp7HelpSystemFile();
            ((BaseFile)RootFile).Load(SourceUrl);
        }
        public override void LoadSettings() {
            base.LoadSettings();
        }
        public override bool HasIndex {
            get { return InfoFile.IndexFile != null; }
        }
        /// <summary>
        /// Fills the pane's list items from the index file; call only when HasIndex is true, since
        /// the index file is not checked for null here.
        /// </summary>
        public override void LoadIndex(IndexHelpPane pane) {
            InfoFile.IndexFile.LoadIndex(pane.ListView.Items);
        }
        public override bool HasContextHelp {
            get {
                return false;
            }
        }
        /// <summary>
        /// Because HasContextHelp is false, this returns null for every id.
        /// </summary>
        public override IUrl LookupContextHelp(string id) {
            if (!HasContextHelp) {
                return null;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Yields zero or one database: the root file's search database, when there is one.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<ISearchDatabase> SearchDatabases {
            get {
                if (InfoFile.SearchDatabaseFile != null) {
                    yield return InfoFile.SearchDatabaseFile;
                }
            }
        }
        public override bool HasConcepts {
            get {
                return false;
            }
        }
        public override IUrlList LookupConcept(string name) {
            throw new NotImplementedException();
        }

        public override bool HasBrowseSequence {
            get { return false; }
        }

        public override void LoadBrowseSequence(BrowseSequenceHelpPane pane) {
            throw new NotImplementedException();
        }

        public override bool HasGlossary {
            get {
                return InfoFile.GlossaryFile != null;
            }
        }
        public override void LoadGlossary(GlossaryHelpPane pane) {
                InfoFile.GlossaryFile.LoadGlossary(pane);
        }

        public override bool HasSearchDatabase {
            get { return InfoFile.SearchDatabaseFile != null; }
        }

        /// <summary>
        /// Falls back to 1 when there is no search database, so callers still get an n-gram size.
        /// </summary>
        public override int NGramSize {
            get {
                if (HasSearchDatabase) {
                    return InfoFile.SearchDatabaseFile.NGramSize;
                }
                return 1;
            }
        }

        /// <summary>
        /// Defaults to Stem when no search database is loaded.
        /// </summary>
        public override SearchType SearchType {
            get {
                if (HasSearchDatabase) {
                    return InfoFile.SearchDatabaseFile.SearchType;
                }
                return SearchType.Stem;
            }
        }


        public override bool HasToc {
            get { return InfoFile.TocFile != null; }
        }
        public override void LoadToc(TocHelpPane pane) {
            InfoFile.TocFile.LoadToc(pane.TreeView.Items);
        }
        public override IUrl LookupDefaultTopic() {
            return InfoFile.LookupDefaultTopic();
        }
    }
}
