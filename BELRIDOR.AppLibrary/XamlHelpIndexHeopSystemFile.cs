/*
 * A help index file stored as XML under the root tag "IndexDatabase". AddEntry builds an in-memory
 * IndexEntry tree from keyword strings. Uncache writes that tree to XML, numbering distinct
 * condition sets and topic URLs so entries refer to them by index. LoadIndex reads the XML back
 * into a flat, indented list of IndexListViewItem, skipping entries whose condition
 * DocumentCompiler excludes. The condition table and topic list are loaded before the entries
 * because entries refer to both by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class XamlHelpIndexHelpSystemFile : HelpSystemFile
		{
		/// <summary>
		/// The topic table maps an index to a URL; each link's "I" attribute is a position in it,
		/// both when writing and when reading.
		/// </summary>
		IUrlList _mTopics = new IUrlList();
		/// <summary>
		/// Each condition text maps to its number; _mUsedCondList holds the same sets in number
		/// order, so number n is at position n.
		/// </summary>
		Dictionary<string, int> _mUsedConds = new Dictionary<string, int>();
		List<ConditionList> _mUsedCondList = new List<ConditionList>();

		private IndexEntry RootEntry { get; set; }
		private List<ConditionList> ConditionTable { get; set; }

		public bool HasEntries { get { return RootEntry != null && RootEntry.Entries.Count > 0; } }
		public override string RootTag { get { return "IndexDatabase"; } }

		public void LoadIndex(ItemCollection items)
			{
			var root = Root;
			ConditionTable = new List<ConditionList>();
			// A condition's number is the position of its ConditionSet element, matching the "C"
			// attribute on entries.
			var conds = root.XElement("Conditions");
			if (conds != null) foreach (var c in conds.XElements("ConditionSet"))
				{
				var condx = new ConditionList(c.Value);
				ConditionTable.Add(condx);
				}
			var topicsx = root.XElement("Topics");
			if (topicsx != null)
				{
				_mTopics = topicsx.GetResolvedUrls(SourceUrl);
				}
			var iex = root.XElement("IE");
			// Entries sit under IE/E, the same path Uncache creates.
			var ex = iex.XElement("E");
			LoadIndex(ex, items, 0, "");
			}
		protected int LoadIndex(XElement elist, ItemCollection root, int depth, string pre)
			{
			int count = 0;
			foreach (XElement e in elist.XElements("IE"))
				{
				int condnum = e.GetInt("C", -1);
				// A missing "C" attribute reads as -1, meaning the entry is unconditional.
				if (condnum >= 0)
					{
					var cond = ConditionTable[condnum];
					// An excluded entry is skipped together with all of its children.
					if (HelpSystem.DocumentCompiler.Exclude(cond)) continue;
					}

				var name = e.GetString("T", "");
				// The long term joins the ancestor terms with ", ", e.g. "Files, Open"; the
				// displayed name is indented by three per depth level.
				var tlongname = pre + name;
				var tname = name.Indent(depth * 3);
				var item = new IndexListViewItem();
				item.Content = tname;
				item.LongTerm = tlongname;
				item.SourceNode = e;
				item.Links = LoadLinks(e);

				var children = e.XElements("IE");
				// Items with neither children nor links are dropped; children are added straight
				// after their parent, so the list is in tree order. The count returned covers only
				// items added at this level.
				if (children.FirstOrDefault() != null || item.Links.Count > 0)
					{
					root.Add(item);
					count++;
					if (children.FirstOrDefault() != null)
						{
						LoadIndex(e, root, depth + 1, tlongname + ", ");
						}
					}
				}
			return count;
			}
		protected IUrlList LoadLinks(XElement src)
			{
			var links = new IUrlList();
			XElement linksElement = src.XElement("L");
			if (linksElement == null)
				{
				return links;
				}
			foreach (var link in linksElement.XElements("U"))
				{
				// A link without an "I" attribute reads as -1 and is skipped.
				var index = link.GetInt("I", -1);
				if (index >= 0)
					{
					links.Add(_mTopics[index]);
					}
				}
			return links;
			}



		public void AddEntry(string longname, IUrl topic, ConditionList conditions)
			{
			if (RootEntry == null) RootEntry = new IndexEntry();
			// A long name can hold several terms; each is split into a keyword path that GetEntry
			// walks down, so shared prefixes share nodes. A later call overwrites the conditions
			// on an entry it reaches.
			var terms = new StringList(longname, StringParseMethod.IndexKeywordList);
			foreach (var i in terms)
				{
				var plist = new StringList(i, StringParseMethod.IndexKeyword);
				var entry = RootEntry;
				foreach (var j in plist)
					{
					entry = entry.GetEntry(j);
					}
				entry.Conditions = conditions;
				entry.Links.Add(topic);
				}
			}


		protected override void Uncache()
			{
			// The XML is rebuilt from scratch, so topic indexes and condition numbers are assigned
			// anew on every write.
			Root.RemoveNodes();
			_mTopics.Clear();

			_mUsedConds = new Dictionary<string, int>();
			_mUsedCondList = new List<ConditionList>();

			var iex = Root.AcquireElement("IE");
			var ex = iex.AcquireElement("E");

			// With no entries, only an empty IE/E remains; Count, Topics and Conditions are not
			// written.
			if (RootEntry == null) return;

			// Top-level terms are written in sorted order; nested entries keep their dictionary
			// order.
			foreach (var entry in RootEntry.Entries.Values.OrderBy(p=>p.Term))
				{
				UncacheEntry(entry, ex);
				}

			// Count totals the IE elements at every depth, not just the top level.
			var count = iex.XDescendants("IE").Count();
			Root.SetAttributeValue("Count", count);

			var topicsx = Root.AcquireElement("Topics");
			topicsx.SetRelativeFileUrls(_mTopics, SourceUrl);

			var condsx = Root.AcquireElement("Conditions");
			condsx.RemoveNodes();
			foreach (var cond in _mUsedCondList)
				{
				var x = condsx.AddElement("ConditionSet");
				x.Value = cond.ToString();
				}
			}
		private void UncacheEntry(IndexEntry e, XElement parent)
			{
			var iex = parent.AddElement("IE");
			iex.SetAttributeValue("T", e.Term);
			int condnum = -1;
			if (e.Conditions != null && e.Conditions.Count > 0)
				{
				var cond = e.Conditions.ToString();
				if (!_mUsedConds.TryGetValue(cond, out condnum))
					{
					// Numbers are given in first-use order, so the first distinct set is 0, the
					// next 1, and a repeated set reuses its number.
					condnum = _mUsedConds.Count;
					_mUsedConds[cond] = condnum;
					_mUsedCondList.Add(e.Conditions);
					}
				iex.SetAttributeValue("C", condnum);
				}
			if (e.Links.Count > 0)
				{
				var l = iex.AcquireElement("L");
				foreach (var url in e.Links)
					{
					// Because AddUnique does not add a duplicate, IndexOf returns the URL's single
					// position whether the URL is new or was already listed.
					_mTopics.AddUnique(url);
					var ux = l.AddElement("U");
					ux.SetAttribute("I", _mTopics.IndexOf(url));
					}
				}
			foreach (IndexEntry c in e.Entries.Values)
				{
				UncacheEntry(c, iex);
				}
			}
		}
	}
