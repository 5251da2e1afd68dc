/*
 * Loads the settings document on first access and keeps it in memory. Each setting is an Entry
 * element keyed by its Path attribute, holding either text or, for a list, Item children. Reads
 * and writes change only the in-memory tree until Save writes the whole document back.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// The settings store PersistentSettings uses when it does not use the registry:
    /// path/value pairs kept in one XML file in the user's isolated storage.
    /// </summary>
    public class PersistentStorage
    {
        static PersistentStorage _smShared;
        XElement _mRoot;

        /// <summary>Whether isolated storage may be used by this program.</summary>
        public static bool IsEnabled { get; set; } = true;

        public static PersistentStorage Shared
        {
            get
            {
                // Created on first access, using a Settings.xml file under RegistryRoot in the
                // isolated-storage scheme.
                if (_smShared == null)
                    _smShared = new PersistentStorage(new Url(Url.IsolatedScheme + ":" + GlobalVariables.RegistryRoot + "/Settings.xml"));
                return _smShared;
            }
        }

        public IUrl SourceUrl { get; private set; }

        public PersistentStorage(IUrl sourceUrl)
        {
            SourceUrl = sourceUrl;
        }

        XElement Root
        {
            get
            {
                // Starts as an empty Settings element when storage is disabled or the file is
                // absent. Otherwise the file's XML replaces it, and invalid XML makes
                // XElement.Parse throw.
                if (_mRoot == null)
                {
                    _mRoot = new XElement("Settings");
                    if (IsEnabled && SourceUrl.DoesFileExist())
                        _mRoot = XElement.Parse(FileSystem.Default.ReadString(SourceUrl));
                }
                return _mRoot;
            }
        }

        XElement Find(SyncPath spath)
        {
            string key = spath.ToString();
            // Linear search; when several entries share a path, the first one wins.
            return Root.Elements("Entry").FirstOrDefault(e => (string)e.Attribute("Path") == key);
        }

        XElement Assure(SyncPath spath)
        {
            var entry = Find(spath);
            if (entry == null)
            {
                entry = new XElement("Entry", new XAttribute("Path", spath.ToString()));
                Root.Add(entry);
            }
            return entry;
        }

        public string GetString(SyncPath spath, string defaultValue)
        {
            var entry = Find(spath);
            // An entry with Item children holds a list, so it reads as missing here. GetStringList
            // returns an empty list for a text entry in the same way.
            if (entry == null || entry.HasElements)
                return defaultValue;
            return entry.Value;
        }

        public StringList GetStringList(SyncPath spath)
        {
            var entry = Find(spath);
            var list = new StringList();
            if (entry != null)
                list.AddRange(entry.Elements("Item").Select(e => e.Value));
            return list;
        }

        public void Set(SyncPath spath, string value)
        {
            // A null value deletes the entry, so later reads return their default.
            if (value == null)
            {
                var old = Find(spath);
                if (old != null)
                    old.Remove();
                return;
            }
            // ReplaceNodes drops earlier text or Items, so the entry holds only this value.
            Assure(spath).ReplaceNodes(value);
        }

        public void Set(SyncPath spath, StringList list)
        {
            Assure(spath).ReplaceNodes(list.Select(s => new XElement("Item", s)));
        }

        public void Reset()
        {
            // Clears only the in-memory tree; the file changes only when Save is called.
            Root.RemoveAll();
        }

        public void Save()
        {
            // With storage disabled, nothing is written.
            if (IsEnabled)
                FileSystem.Default.WriteUrl(Root.ToString(), SourceUrl);
        }
    }
}
