/*
 * Node of an index tree holding a term, its links and child entries keyed by term.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BELRIDOR.FoundationLibrary;
using System.Collections.Generic;

namespace BELRIDOR.AppLibrary
{
	public class IndexEntry
	{
		public string Term { get; set; }
		public IUrlList Links { get; set; }
		public Dictionary<string, IndexEntry> Entries { get; set; }
		public ConditionList Conditions { get; set; }
		public IndexEntry() : this(null)
		{
		}
		public IndexEntry(string term)
		{
			Term = term;
			Entries = new Dictionary<string, IndexEntry>();
			Links = new IUrlList();
		}
		public IndexEntry GetEntry(string term)
		{
			IndexEntry x;
			// Get-or-create: a missing term gets a new child stored under that key, so repeated
			// calls with one term return the same node.
			if (!Entries.TryGetValue(term, out x))
			{
				x = new IndexEntry(term);
				Entries[term] = x;
			}
			return x;
		}
	}
}
