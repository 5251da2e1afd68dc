/*
 * Keeps an observable list of TablePattern objects in step with the TablePattern child elements of
 * a backing XElement. The constructor wraps each existing child in a TablePattern, then subscribes
 * to list changes so later additions and removals are mirrored into the XML. Lookup, rename and
 * name-based removal all scan the list and match names exactly, with the first match winning.
 */
using System.Xml.Linq;
using System.Collections.ObjectModel;
using BELRIDOR.FoundationLibrary;
using System.Collections.Specialized;

namespace BELRIDOR.AppLibrary
{
    public class TablePatternCollection : XElementPropertyHolder
    {
        public ObservableCollection<TablePattern> Patterns { get; private set; }
        public TablePatternCollection()
            : this(new XElement("TablePatternCollection"))
        {
        }

        public TablePatternCollection(XElement el)
            : base(el)
        {

            Patterns = new ObservableCollection<TablePattern>();

            // Populate the TablePattern's collection
            foreach (XElement tp in Element.XElements("TablePattern"))
            {
                // The handler is not yet attached, so loading existing children does not append
                // their elements a second time.
                this.Patterns.Add(new TablePattern(tp));
            } // foreach

            // Be notified when the Patterns changes
            Patterns.CollectionChanged += Patterns_CollectionChanged;
        }

        /// <summary>
        /// Removed items detach their element from its parent and added items append theirs to this
        /// element, so a replaced item's element lands at the end.
        /// </summary>
        void Patterns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TablePattern tp in e.OldItems)
                {
                    tp.Element.Remove();
                }
            }
            if (e.NewItems != null)
            {
                foreach (TablePattern tp in e.NewItems)
                {
                    Element.Add(tp.Element);
                }
            }
        }

        public void Rename(string oldName, string newName)
        {
            foreach (TablePattern tp in Patterns)
            {
                if (tp.Name == oldName)
                {
                    tp.Name = newName;
                    // Only the first pattern with the old name is renamed, and nothing changes if
                    // none matches.
                    break;
                }
            }
        }

        public void Remove(TablePattern tp)
        {
            Patterns.Remove(tp);
        }

        /// <summary>
        /// Returns the removed pattern, or null when no pattern has that name; the change handler
        /// also drops its element.
        /// </summary>
        public TablePattern RemovePattern(string name)
        {
            var pattern = FindPattern(name);
            if (pattern != null)
            {
                Patterns.Remove(pattern);
                return pattern;
            }
            return null;
        }

        public TablePattern FindPattern(string name)
        {
            foreach (TablePattern tablePattern in Patterns)
            {
                if (tablePattern.Name == name)
                    return tablePattern;
            }
            return null;
        }

    }
}
