/*
 * Builds a flat help index from RoboHelp-style XML: each chunkinfo element names an index file
 * whose nested key elements are walked depth first. Each key becomes one list item, indented by
 * depth, with a long term joining parent names by commas and links from its topic elements.
 */
using System.Windows.Controls;
using System.Xml.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class RoboHelp7IndexHelpSystemFile : HelpSystemFile
	{
		public void LoadIndex(ItemCollection items)
		{
			foreach (XElement ci in Root.XElements("chunkinfo"))
			{
				IUrl u = ci.GetUrl("url", BaseFolder);
				if (u == null)
				{
					// A chunkinfo without a url ends the whole load, so later chunks are skipped.
					return;
				}
				XmlFile x = new XmlFile();
				x.Load(u);
				LoadIndex(x.Root, items, 0, "");
			}
		}

		protected void LoadIndex(XElement elist, ItemCollection root, int depth, string pre)
		{
			foreach (XElement item in elist.XElements("key"))
			{
				string sn = item.GetString("name", "");
				// For key B nested in key A, the long term is "A, B" while Content shows B
				// indented by 3.
				string longName = pre + sn;
				string indentedName = sn.Indent(depth * 3);
				IndexListViewItem lvItem = new IndexListViewItem();
				lvItem.Content = indentedName;
				lvItem.LongTerm = longName;
				lvItem.SourceNode = item;
				lvItem.Links = LoadLinks(item);
				root.Add(lvItem);
				LoadIndex(item, root, depth + 1, longName + ", ");
			}
		}

		protected IUrlList LoadLinks(XElement src)
		{
			IUrlList retValue = new IUrlList();
			retValue = new IUrlList();
			foreach (XElement item in src.XElements("topic"))
			{
				string title = item.GetString("name", "");
				Url u = (Url)item.GetUrl("url", ContentFolder);
				u.Title = title;
				retValue.Add(u);
			}
			return retValue;
		}
	}
}
