using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The index of a Flare help system (its "Index" file): IndexEntry elements (Term) under
	/// Entries, each with its IndexLink elements (Title, Link) under Links and its sub-entries
	/// under its own Entries. A chunked index lists its chunk files as Chunk elements (Link).
	/// </summary>
	public class FlareIndexHelpSystemFile : HelpSystemFile
	{
		public void LoadIndex(ItemCollection items)
		{
			// Without Chunk elements the entries sit in this file. Otherwise each chunk file is
			// loaded in turn into the same list.
			var chunks = Root.XDescendants("Chunk").ToList();
			if (chunks.Count == 0)
			{
				LoadIndex(Root, items, 0, "");
				return;
			}
			foreach (XElement chunk in chunks)
			{
				IUrl u = chunk.GetResolvedUrl("Link", SourceUrl);
				if (u == null)
				{
					// A chunk without a resolvable Link is skipped.
					continue;
				}
				XmlFile x = new XmlFile();
				x.Load(u);
				LoadIndex(x.Root, items, 0, "");
			}
		}

		protected void LoadIndex(XElement src, ItemCollection root, int depth, string pre)
		{
			// Entries may sit under an Entries element or directly under src.
			XElement entries = src.XElement("Entries") ?? src;
			foreach (XElement entry in entries.XElements("IndexEntry"))
			{
				string term = entry.GetString("Term", "");
				string longTerm = pre + term;
				IndexListViewItem item = new IndexListViewItem();
				// Sub-entries go flat into the same list right after their parent, indented by
				// three per level. Under "Printing", "Color" gets the LongTerm "Printing, Color".
				item.Content = term.Indent(depth * 3);
				item.LongTerm = longTerm;
				item.SourceNode = entry;
				item.Links = LoadLinks(entry);
				root.Add(item);
				LoadIndex(entry, root, depth + 1, longTerm + ", ");
			}
		}

		protected IUrlList LoadLinks(XElement src)
		{
			IUrlList links = new IUrlList();
			XElement linksElement = src.XElement("Links");
			if (linksElement == null)
			{
				return links;
			}
			foreach (XElement link in linksElement.XElements("IndexLink"))
			{
				// Links that do not resolve are left out.
				Url u = (Url)link.GetRootUrl("Link", RootFolder, SourceUrl);
				if (u == null)
				{
					continue;
				}
				u.Title = link.GetString("Title", "");
				links.Add(u);
			}
			return links;
		}
	}
}
