using System.Windows.Controls;
using System.Xml.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The table of contents of a RoboHelp 7 WebHelp (whtoc.xml): chunkinfo elements (url) name
	/// the toc data files, which hold book elements (name, url) with their books and items,
	/// and item elements (name, url).
	/// </summary>
	public class RoboHelp7TocHelpSystemFile : HelpSystemFile
	{
		/// <summary>
		/// Loads every toc chunk named by a chunkinfo element into items, in document order. The
		/// first chunkinfo without a url ends the load, so later chunks are left out.
		/// </summary>
		public void LoadToc(ItemCollection items)
		{
			foreach (XElement ci in Root.XElements("chunkinfo"))
			{
				IUrl u = ci.GetUrl("url", BaseFolder);
				if (u == null)
				{
					return;
				}
				XmlFile x = new XmlFile();
				x.Load(u);
				LoadToc(x.Root, items);
			}
		}

		/// <summary>
		/// Only book and item elements become tree items. Any other element is skipped along with
		/// everything inside it. Children go into the new item's Items, and an element without a
		/// url gives an item with no Link.
		/// </summary>
		protected void LoadToc(XElement src, ItemCollection root)
		{
			foreach (XElement e in src.Elements())
			{
				string tag = e.Name.LocalName;
				if (tag != "book" && tag != "item")
				{
					continue;
				}
				string title = e.GetString("name", "");
				Url link = (Url)e.GetUrl("url", ContentFolder);
				if (link != null)
				{
					link.Title = title;
					link.Tag = e;
				}
				TocTreeViewItem item = new TocTreeViewItem();
				item.Header = title;
				item.SourceNode = e;
				item.Link = link;
				root.Add(item);
				LoadToc(e, item.Items);
			}
		}
	}
}
