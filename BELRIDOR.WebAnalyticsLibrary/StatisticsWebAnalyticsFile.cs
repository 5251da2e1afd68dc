/*
 * Describes a statistics query document whose XML root is "Statistics", mostly as on/off switches
 * for report sections plus a list of event categories. Each switch reads through GetIncludeFlag,
 * passing its own property name as the element name and true as the second argument. It writes
 * through Root.SetElement under that same name, so every value lives as a child element of the
 * root. EventCategories stores its strings as "Category" children of an "EventCategories" element.
 * The overrides fix the file extension, the starting date range, the provider and the root tag for
 * this kind of file.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class StatisticsWebAnalyticsFile : WebAnalyticsFile
	{
		/// <summary>
		/// Builds an empty file; all setup is left to the base constructor.
		/// </summary>
		public StatisticsWebAnalyticsFile()
		{ ;}

		/// <summary>
		/// Wraps an already loaded document, so the properties below read and write its root's
		/// elements.
		/// </summary>
		public StatisticsWebAnalyticsFile(XDocument doc)
			: base(doc)
		{ ;}
		
		/// <summary>
		/// Getter and setter must use the same element name; if they differ, a value that was set
		/// is not the one read back, and renaming the string stops values in existing files from
		/// being found.
		/// </summary>
		public bool IncludeSectionCommands { get { return GetIncludeFlag("IncludeSectionCommands", true); } set { Root.SetElement("IncludeSectionCommands", value); } }
		public bool IncludeSectionCommandExceptions { get { return GetIncludeFlag("IncludeSectionCommandExceptions", true); } set { Root.SetElement("IncludeSectionCommandExceptions", value); } }
		public bool IncludeSectionExceptions { get { return GetIncludeFlag("IncludeSectionExceptions", true); } set { Root.SetElement("IncludeSectionExceptions", value); } }
		public bool IncludeSectionWarnings { get { return GetIncludeFlag("IncludeSectionWarnings", true); } set { Root.SetElement("IncludeSectionWarnings", value); } }
		/// <summary>
		/// Saved under the RalrarexStatisticsServer extension, not the RalrarexStatisticsQuery one
		/// that the icon installer also registers.
		/// </summary>
		public override string Extension { get { return FileExtensions.RalrarexStatisticsServer.DefaultExtension; } }
		public override DateRange DefaultDateRange { get { return DateRange.Last90Days; } }
		public override Provider DefaultProvider { get { return Provider.DemoApp; } }
		public override string RootTag { get { return "Statistics"; } }
		public bool IncludeSectionHelpSearchPhrases { get { return GetIncludeFlag("IncludeSectionHelpSearchPhrases", true); } set { Root.SetElement("IncludeSectionHelpSearchPhrases", value); } }
		public bool IncludeSectionHelpSearchPhrasesWithNoResult { get { return GetIncludeFlag("IncludeSectionHelpSearchPhrasesWithNoResult", true); } set { Root.SetElement("IncludeSectionHelpSearchPhrasesWithNoResult", value); } }
		public bool IncludeSectionHelpTopics { get { return GetIncludeFlag("IncludeSectionHelpTopics", true); } set { Root.SetElement("IncludeSectionHelpTopics", value); } }
		public bool IncludeSectionHelpTopicIds { get { return GetIncludeFlag("IncludeSectionHelpTopicIds", true); } set { Root.SetElement("IncludeSectionHelpTopicIds", value); } }
		public bool IncludeSectionHelpMissingIds { get { return GetIncludeFlag("IncludeSectionHelpMissingIds", true); } set { Root.SetElement("IncludeSectionHelpMissingIds", value); } }
		public bool IncludeSectionHelpIndexTerms { get { return GetIncludeFlag("IncludeSectionHelpIndexTerms", true); } set { Root.SetElement("IncludeSectionHelpIndexTerms", value); } }
		public bool IncludeSectionHelpFavoriteTopics { get { return GetIncludeFlag("IncludeSectionHelpFavoriteTopics", true); } set { Root.SetElement("IncludeSectionHelpFavoriteTopics", value); } }
		public bool IncludeSectionHelpFavoriteSearchPhrases { get { return GetIncludeFlag("IncludeSectionHelpFavoriteSearchPhrases", true); } set { Root.SetElement("IncludeSectionHelpFavoriteSearchPhrases", value); } }
		public bool IncludeSectionFileOpen { get { return GetIncludeFlag("IncludeSectionFileOpen", true); } set { Root.SetElement("IncludeSectionFileOpen", value); } }
		public bool IncludeSectionFileSave { get { return GetIncludeFlag("IncludeSectionFileSave", true); } set { Root.SetElement("IncludeSectionFileSave", value); } }
		public bool IncludeSectionFileSaveAs { get { return GetIncludeFlag("IncludeSectionFileSaveAs", true); } set { Root.SetElement("IncludeSectionFileSaveAs", value); } }
		public bool IncludeSectionFileSaveTo { get { return GetIncludeFlag("IncludeSectionFileSaveTo", true); } set { Root.SetElement("IncludeSectionFileSaveTo", value); } }
		public bool IncludeSectionFileSend { get { return GetIncludeFlag("IncludeSectionFileSend", true); } set { Root.SetElement("IncludeSectionFileSend", value); } }
		/// <summary>
		/// Unlike the flags, this maps one element to many values: each string is one Category
		/// child under EventCategories.
		/// </summary>
		public IEnumerable<string> EventCategories { get { return Root.GetElementCollection("EventCategories", "Category"); } set { Root.SetElementCollection("EventCategories", "Category", value); } }
		public bool IncludeSectionCustomEvents { get { return GetIncludeFlag("IncludeSectionCustomEvents", true); } set { Root.SetElement("IncludeSectionCustomEvents", value); } }
	}
}
