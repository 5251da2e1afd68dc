using System;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Represents a generated report file
	/// </summary>
	public class GeneratedReportFile : WebBaseFile
	{
		/// <summary>
		/// Gets the extension
		/// </summary>
		public static string Extension
		{
			// Returned without a leading dot.
			get
			{
				return "wargo";
			}
		}
		/// <summary>
		/// Gets the default output folder
		/// </summary>
		public static IUrl DefaultOutputFolder
		{
			get
			{
				// Built again on every read, so a change to the documents path shows up on the
				// next read.
				var docUrl = FoundationLibrary.Url.UserDocumentsApplicationPath;
				var outputDir = docUrl.AddFolder("GeneratedReports"); // Default output directory
				return outputDir;
			}
		}
		
		/// <summary>
		/// Gets the default folder for scheduled reports
		/// </summary>
		public static IUrl DefaultScheduledFolder
		{
			get
			{
				var docUrl = FoundationLibrary.Url.UserDocumentsApplicationPath;
				var outputDir = docUrl.AddFolder("ScheduledReports"); // Default scheduled directory
				return outputDir;
			}
		}

		public static Int32 DefaultOutputFolderChangeCount { get; set; }

		/// <summary>
		/// Controls how the generated report is generated
		/// </summary>
		public GenerationType GenerationType
		{
			get
			{
				return Root.GetElementEnum<GenerationType>("GenerationType");
			}
			set
			{
				Root.SetElement("GenerationType", value);
			}
		}

        /// <summary>
		/// Gets the last generation time of the report
		/// </summary>
		public DateTime? GenerationTime
		{
			get
			{
				return Root.GetElementDateTime("GenerationTime");
			}
			set
			{
				Root.SetElement("GenerationTime", value);
			}
		}

		/// <summary>
		/// Gets or sets the url of the last generated report
		/// </summary>
		public IUrl GeneratedUrl
		{
			get
			{
				return Root.GetElementUrl("GeneratedUrl");
			}
			set
			{
				Root.SetElement("GeneratedUrl", value);
			}
		}
        /// <summary>
        /// Gets or sets the url of the report chart example
        /// </summary>
        public IUrl ReportUrl
        {
            get
            {
                return Root.GetElementUrl("ReportUrl");
            }
            set
            {
                Root.SetElement("ReportUrl", value);
            }
        }

		/// <summary>
		/// Gets the natural sort
		/// </summary>
		public object DefaultSort
		{
			// Holds the nullable generation time as an object, so it is null for a report that has
			// never been generated.
			get { return GenerationTime; }
		}
		/// <summary>
		/// Gets the UI generation time
		/// </summary>
		public object UIGenerationTime
		{
			get
			{
				return GenerationTime;
			}
		}
		/// <summary>
		/// Gets the UI report text
		/// </summary>
		public string ImageText
		{
			get
			{
				// A report that has not been generated yet has no GeneratedUrl and shows
				// "Untitled".
				if (GeneratedUrl == null)
				{
					return "Untitled";
				}
				else
				{
					return GeneratedUrl.NameWithoutExtension;
				}
			}
		}
		/// <summary>
		/// Gets the UI source image
		/// </summary>
		public System.Windows.Media.ImageSource ImageSource
		{
			get
			{
				if (SourceUrl == null)
				{
					return null;
				}
				return ImageLoader.Default.GetSmallImageSourceForExtension(GeneratedUrl);
			}
		}

		/// <summary>
		/// Creates an instance of the file
		/// </summary>
		public GeneratedReportFile()
		{
		}

		/// <summary>
		/// Creates an instance of the file, populated from an existing document
		/// </summary>
		/// <param name="doc"></param>
		public GeneratedReportFile(XDocument doc) : base(doc)
		{
		}

		/// <summary>
		/// Gets the root tag of the file
		/// </summary>
		public override string RootTag
		{
			// The name of the XML root element that this file type reads and writes.
			get { return "GeneratedReport"; }
		}

		/// <summary>
		/// Compares two files by generation dates
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int CompareDates(GeneratedReportFile a, GeneratedReportFile b)
		{
			// A missing generation time sorts before any set time, and two missing times are
			// equal. Neither argument may be null.
			if (a.GenerationTime == null)
			{
				return b.GenerationTime == null ? 0 : -1;
			}
			else if (b.GenerationTime == null)
			{
				return 1;
			}
			else
			{
				return a.GenerationTime.Value.CompareTo(b.GenerationTime.Value);
			}
		}

		/// <summary>
		/// Compares two files names and generation dates
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int Compare(GeneratedReportFile a, GeneratedReportFile b)
		{
			// Orders by source file name first and breaks ties by generation date. A file with no
			// SourceUrl sorts before every file that has one. The name comparison uses
			// string.CompareTo, which is culture-sensitive.
			if (a.SourceUrl == null)
			{
				return b.SourceUrl == null ? 0 : -1;
			}
			if (b.SourceUrl == null)
			{
				return 1;
			}
			var arc = a.SourceUrl.Name.CompareTo(b.SourceUrl.Name);
			if (arc == 0)
			{
				return CompareDates(a, b);
			}
			else
			{
				return arc;
			}
		}
	}
}
