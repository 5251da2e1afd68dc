/*
 * Builds the XML table of contents for a document set under a Toc root. It adds TocEntry elements
 * that each hold a Title and a NavigateUri made relative to the file's base folder. Entries can be
 * added flat, from a URL list, or at a nesting level reached through the last entry at each depth.
 */
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.DocSetLibrary
{
	public class DocSetTocFile : DocSetBaseFile
	{
		#region RootTag
		public override string RootTag
		{
			get { return "Toc"; }
		}
		#endregion
		#region DefaultLinkAttributes
		/// <summary>
		/// Both Link and NavigateUri are reported as link attributes, though the entries written
		/// here set only NavigateUri.
		/// </summary>
		private static string[] smDefaultLinkAttributes = new string[] { "Link", "NavigateUri" };
		#endregion

		#region public override string[] LinkAttributes
		public override string[] LinkAttributes
		{
			get
			{
				return smDefaultLinkAttributes;
			}
		}
		#endregion

		#region CreateDefaultStructure

		public void CreateDefaultStructure(IUrl url)
		{
			XElement el = Root.AddElement("TocEntry");
			// A URL with no title gets the title Introduction.
			if (!url.Title.IsNull())
			{
				el.SetAttributeValue("Title", url.Title);
			}
			else
			{
				el.SetAttributeValue("Title", "Introduction");
			}
			el.SetAttributeValue("NavigateUri", url.ToRelative(this.BaseFolder));
		}
		public void CreateStructure(IUrlList urls)
		{
			XElement el;
			foreach (IUrl url in urls)
			{
				el = Root.AddElement("TocEntry");
				el.SetAttributeValue("Title", url.TitleOrNameWithoutExtension);
				el.SetAttributeValue("NavigateUri", url.ToRelative(this.BaseFolder));
			}
		}

		public void CreateDefaultStructure()
		{
		}
		#endregion

		#region AddEntry(url)

		public XElement AddEntry(IUrl url)
		{
			return AddEntry(Root, url);
		}
		/// <summary>
		/// Level 1 puts the entry under the last top-level entry A, and level 2 puts it under A's
		/// last child. If the chain runs out early, the entry goes under the deepest entry found,
		/// or under Root if there is none.
		/// </summary>
		public XElement AddEntry(IUrl url, int level)
		{
			XElement parent = Root;
			if (level == 0)
				return AddEntry(url);

			XElement prev = parent;
			for (int i = level; i > 0; i--)
			{
				prev = parent;
				parent = parent.XElements("TocEntry").LastOrDefault();
				if (parent == null)
					break;
			}

			if (parent != null)
				prev = parent;

			return AddEntry(prev, url);
		}
		public XElement AddEntry(XElement root, IUrl url)
		{
			XElement e = root.AddElement("TocEntry");
			e.SetAttributeValue("Title", url.TitleOrNameWithoutExtension);
			e.SetAttributeValue("NavigateUri", url.ToRelative(this.BaseFolder));
			return e;
		}
		#endregion

	}
}
