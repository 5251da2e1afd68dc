using System;
using System.Collections.Generic;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.ChartLibrary;
using System.Windows.Documents;
using System.Windows;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Represents a report writer
	/// </summary>
	public abstract class ReportWriter : DisposableController
	{
		/// <summary>
		/// Saves the document to disk
		/// </summary>
		/// <param name="url"></param>
		public abstract void Save(IUrl url);
		/// <summary>
		/// Adds an image
		/// </summary>
		/// <param name="table"></param>
		public abstract void AddChart(CustomChart table);
		/// <summary>
		/// Adds an table
		/// </summary>
		/// <param name="table"></param>
		/// <param name="footerCount"></param>
		public abstract void AddTable(ReportTable table, int footerCount);
		/// <summary>
		/// Adds a h1, h2, ...
		/// </summary>
		/// <param name="level"></param>
		/// <param name="text"></param>
		public abstract void AddHeading(int level, string text);
		/// <summary>
		/// Adds the last heading to the table of contents
		/// </summary>
		/// <param name="level"></param>
		public abstract void AddToToc(int level);
		/// <summary>
		/// Inserts the table of contents
		/// </summary>
		public abstract void InsertTocSection();
		/// <summary>
		/// Opens a nested contents block for a run of numbered subsections; callers close it with
		/// EndSubtocSection.
		/// </summary>
		public abstract void InsertSubtocSection();
		/// <summary>
		/// AddEventCustom calls this only after InsertSubtocSection, and its empty-data return
		/// calls neither, so the two calls stay paired.
		/// </summary>
		public abstract void EndSubtocSection();
		/// <summary>
		/// Opens a new section
		/// </summary>
		public abstract void OpenSection();
		/// <summary>
		/// Closes a section
		/// </summary>
		public abstract void CloseSection();
		/// <summary>
		/// Adds a collection of blocks to the output
		/// </summary>
		/// <param name="blocks"></param>
		public abstract void Add(IEnumerable<Block> blocks);
		/// <summary>
		/// Adds a block to the output
		/// </summary>
		public void Add(Block block)
		{
			// Wraps the single block in a one-element array so subclasses only implement the
			// sequence overload.
			Add(new[] { block });
		}
		/// <summary>
		/// Adds a paragraph to the output
		/// </summary>
		/// <param name="text"></param>
		public abstract void AddParagraph(string text);
        /// <summary>
        /// Gets or sets the file to save the report
        /// </summary>
        public IUrl TargetUrl { get; set; }
		// Default content width
		public string DefaultColumnWidth { get; set; }
		public string HyperlinkRoot { get; set; }
		public int DisableOutput { get; set; }
		public bool AutoLinkHeadingsToTOC { get; set; }

		/// <summary>
		/// Shared writer state that composers and subclasses set and read; the base class itself
		/// never reads these members.
		/// </summary>
		public string SlideType { get; set; }
		public string SlideTypeOneShot { get; set; }
		public Section DefaultSlideBody { get; set; }
		public bool HasSlideBody { get; set; }
		public bool HasSlideSubtitle { get; set; }
		public bool HasTable { get; set; }
		public bool HasNotes { get; set; }
		public Section TocSection { get; set; }
		public int NextAnchor { get; set; }

		/// <summary>
		/// Gets the last title block
		/// </summary>
		public Block LastTitle { get; protected set; }
		/// <summary>
		/// Gets the last footer block
		/// </summary>
		public Block LastFooter { get; protected set; }

		/// <summary>
		/// Gets the intended dots per inch for the images in the report
		/// </summary>
		public Int32 ImageDpi { get; set; }
		/// <summary>
		/// Creates a report writer with the default column width and image resolution
		/// </summary>
		public ReportWriter()
		{
			// Widths are strings that carry their unit, such as "70px". Both defaults can be
			// replaced through the setters after construction.
			DefaultColumnWidth = "70px";
			ImageDpi = 300;
		}
		/// <summary>
		/// Saves the document to the target Url
		/// </summary>
		public void Save()
		{
			// Passes TargetUrl as it is at call time; if it was never set, the abstract Save
			// receives null.
			Save(TargetUrl);
		}
		/// <summary>
		/// Adds a h1 tag to the document
		/// </summary>
		/// <param name="text"></param>
		public void AddHeading1(string text)
		{
			// The numbered helpers only fix the level; all output work is done by the abstract
			// AddHeading.
			AddHeading(1, text);
		}
		/// <summary>
		/// Adds a h2 tag to the document
		/// </summary>
		/// <param name="text"></param>
		public void AddHeading2(string text)
		{
			AddHeading(2, text);
		}
		/// <summary>
		/// Adds a h3 tag to the document
		/// </summary>
		/// <param name="text"></param>
		public void AddHeading3(string text)
		{
			AddHeading(3, text);
		}
		/// <summary>
		/// Adds a h4 tag to the document
		/// </summary>
		/// <param name="text"></param>
		public void AddHeading4(string text)
		{
			AddHeading(4, text);
		}
		/// <summary>
		/// Adds a paragraph in the default table format with two column, used for parameter tables
		/// </summary>
		/// <param name="text"></param>
        /// <param name="text2"></param>
		public virtual void AddTabularParagraph(string text, string text2)
		{
			// Fallback for writers without a table layout: the two cells become one paragraph
			// joined by a space, e.g. ("Report mode:", "Full") gives "Report mode: Full".
			AddParagraph("{0} {1}".Fmt(text, text2));
		}
		/// <summary>
		/// Sets the footer of the document to the paragraph or tag
		/// </summary>
		/// <param name="text"></param>
		public virtual void SetFooter(Section text)
		{
		}
		/// <summary>
		/// Sets the title from the last paragraph or tag
		/// </summary>
		public virtual void SetTitle()
		{
		}
		/// <summary>
		/// Sets the section name to the paragraph or tag
		/// </summary>
		/// <param name="name"></param>
		public virtual void SetSectionName(string name)
		{
		}
		/// <summary>
		/// Sets the current section to the one with the given name
		/// </summary>
		/// <param name="name"></param>
		public virtual void SelectSectionNamed(string name)
		{
		}
		/// <summary>
		/// Sets the subtitle from the last paragraph or tag
		/// </summary>
		public virtual void SetSubTitle()
		{
		}
		/// <summary>
		/// Sets the body from the last paragraph or tag
		/// </summary>
		public virtual void SetBody()
		{
		}
		/// <summary>
		/// Sets the notes from the last paragraph or tag
		/// </summary>		
		public virtual void SetNotes()
		{
		}
		/// <summary>
		/// Adds the notes from the last paragraph or tag
		/// </summary>		
		public virtual void AddToNotes()
		{
		}
		/// <summary>
		/// Starts a new page of type S1 which is created from the last sub title, title and body
		/// </summary>
		public virtual void ContinueSlide()
		{
		}
		/// <summary>
		/// Starts a new page, resets values for body, titles
		/// </summary>
		public virtual void NewSlide()
		{
 		}
		/// <summary>
		/// Set a manual list of column widths. The units to be used will be %
		/// </summary>
		/// <param name="widths"></param>
		public virtual void SetColumns(params string[] widths)
		{
		}
	}
}
