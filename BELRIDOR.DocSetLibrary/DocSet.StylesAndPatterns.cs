/*
 * Looks up element patterns and element styles in the shared data context DC by exact name,
 * pairing each match with its owning file record as a DocSetUIEntry, and gathers link records
 * whose source is a given file or any file under a given folder. It also registers a Status
 * dependency property with change and coerce callbacks. All three queries are lazy iterators, so
 * nothing runs until a caller enumerates.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using BELRIDOR.DocSetLibrary.DatabaseModel;

namespace BELRIDOR.DocSetLibrary
{
    public partial class DocSet : AppLibrary.DisposableResponderController, INotifyPropertyChanged
    {
        private static int smScanVersion = 0;

        private static int _smDatabaseVersion = 11;

        /// <summary>
        /// Defaults to DocSetStatus.Unloaded; changes go to StatusChangedCallBack and values are
        /// coerced through StatusReadCallBack.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = 
          DependencyProperty.Register("StatusProperty", typeof(DocSetStatus), typeof(DocSet), 
          new FrameworkPropertyMetadata(DocSetStatus.Unloaded, FrameworkPropertyMetadataOptions.None, 
                                            new PropertyChangedCallback(DocSet.StatusChangedCallBack), 
                                            new CoerceValueCallback(DocSet.StatusReadCallBack)));

        public IEnumerable<DocSetUIEntry> ElementPatternsByName(string name)
        {
            // The lock stays held while the iterator is paused between yields, until enumeration
            // finishes or the enumerator is disposed.
            lock (DC)
            {
                foreach (var s in DC.ElementTablePatterns.Where(l => l.Name == name))
                {
                    // Gives null when no file has this ID and throws if several do.
                    var file = DC.Files.Where(p => p.ID == s.FileID).SingleOrDefault();
                    yield return new DocSetUIEntry(this, file, s);
                }
            }
        }

        public IEnumerable<DocSetUIEntry> ElementStylesByName(string name)
        {
            lock (DC)
            {
                foreach (var s in DC.ElementStyles.Where(l => l.Name == name))
                {
                    var file = DC.Files.Where(p => p.ID == s.FileID).SingleOrDefault();
                    yield return new DocSetUIEntry(this, file, s);
                }
            }
        }

        public IEnumerable<Link> EffectiveLinks(object entry)
        {
            // Null unless entry is a Folder.
            var folder = entry as Folder;
            {
                var @file = entry as File;
                if (file != null)
                {
                    foreach (var l in DC.Links.Where(l => l.SourceFileID == file.ID))
                    {
                        yield return l;
                    }
                }
            }
            // Runs for every entry, after any File links were yielded above.
            foreach (File d in EnumerateAllFiles(folder))
            {
                foreach (var l in DC.Links.Where(l => l.SourceFileID == d.ID))
                    yield return l;
            }
        }
    }
}
