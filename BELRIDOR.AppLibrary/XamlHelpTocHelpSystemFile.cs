/*
 * Reads a table-of-contents XML file into tree items.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public class XamlHelpTocHelpSystemFile : HelpSystemFile
	{
		public override string RootTag
		{
			get { return "Toc"; }
		}

		public void LoadToc(System.Xml.Linq.XElement src, ItemCollection root)
		{
			// Recurses depth-first: each TocEntry becomes a tree item whose children come from its
			// nested entries, and links that do not resolve to a Url leave Link null.
			foreach (var element in src.XElements("TocEntry"))
			{
				var title = element.GetString("Title", "");
				var url = element.GetResolvedUrl("NavigateUri", SourceUrl) as Url;
				
				if (url != null)
				{
					url.Title = title;
					url.Tag = element;
				}
				
				var node = new TocTreeViewItem();
				node.Header = title;
				node.SourceNode = element;
				node.Link = url;
				node.MarkAsNew = element.GetBool("MarkAsNew", false);
				root.Add(node);
				this.LoadToc(element, node.Items);
			}
		}
	}
}
