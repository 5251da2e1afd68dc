using System;
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Make a RalrarexWorkQuery, get a FileName 
	/// use that FileName to name a RalrarexWorkReport.
	/// RalrarexWorkQuery.FileName = RalrarexWorkReport.FileName
	/// 
	/// When the RalrarexWorkQuery is uploaded, it will set RequestStatus = Uploaded.
	/// The server will eventually see this request,
	/// try to generate a report, and either failing that or being finished,
	/// it will upload a RalrarexWorkReport to FromServer with a matching FileName
	///  (matching non-case-sensitively by name but with a different extension)
	///  and the RequestStatus = Uploaded.
	///  
	/// When the client sees the Report, it will download it,
	/// and set the RequestStatus of the query to Done.
	/// 
	/// At that time, the server will delete both Query and Data files from the server.
	/// </summary>
    public class ReportRequestFile : XmlFile
    {
        public string ReportRequestID
        {
            // The XML tag is "ReportRequestId" with a lowercase "d", unlike the property name.
            // Files already written depend on that exact tag.
            get { return Root.GetElementString("ReportRequestId");  }
            set { Root.SetElementValue("ReportRequestId", value); }
        }

        /// <summary>
        /// independent of strFileName
        /// </summary>
        public string ReportName
        {
            get { return Root.GetElementString("ReportName"); }
            set { Root.SetElementValue("ReportName", value); }
        }
        
        public string TeldedorAccountName
        {
            get { return Root.GetElementString("TeldedorAccountName"); }
            set { Root.SetElementValue("TeldedorAccountName", value); }
        }

        public StringList ReportRecipients
        {
            get { return Root.GetElementStringList("ReportRecipients"); }
            set { Root.SetElement("ReportRecipients", value); }
        }

        public RequestStatus RequestStatus
        {
            // A file with no RequestStatus element reads as RequestStatus.None, so a new request
            // has no status until one is set.
            get { return Root.GetElementEnum<RequestStatus>("RequestStatus", RequestStatus.None); }
            set { Root.SetElement("RequestStatus", value); }
        }

        public ReportType ReportType
        {
            // When the element is absent, the report type falls back to Xps.
            get { return Root.GetElementEnum<ReportType>("ReportType", ReportType.Xps); }
            set { Root.SetElement("ReportType", value); }
        }

        // we leave it up to the server to fill this in
        public string ReportData
        {
            // A missing element reads as an empty string, which is expected until the server fills
            // it in.
            get { return Root.GetElementString("ReportData", ""); }
            set { Root.SetElementValue("ReportData", value); }
        }

        // we leave it up to the server to fill this in
        public DateTime? ReportGenerationDate
        {
            get { return Root.GetElementDateTime("ReportGenerationDate"); }
            set { Root.SetElementValue("ReportGenerationDate", value); }
        }

        public DateTime? ReportEndDate
        {
            get { return Root.GetElementDateTime("ReportEndDate"); }
            set { Root.SetElementValue("ReportEndDate", value); }
        }

        public DateTime? ReportStartDate
        {
            get { return Root.GetElementDateTime("ReportStartDate"); }
            set { Root.SetElementValue("ReportStartDate", value); }
        }

        public DateTimeSpan ReportDateSpan
        {
            get
            {
                // Derived only and never stored. It is null unless both the start and end dates
                // are present.
                return ReportStartDate == null ? null : ReportEndDate == null ? null : 
                    new DateTimeSpan(ReportStartDate.Value, ReportEndDate.Value);
            }
        }

        public string ReportMessageBody
        {
            get { return Root.GetElementString("ReportMessageBody", ""); }
            set { Root.SetElementValue("ReportMessageBody", value); }
        }

        public string ReportMessageSubject
        {
            get { return Root.GetElementString("ReportMessageSubject", ""); }
            set { Root.SetElementValue("ReportMessageSubject", value); }
        }

        public int ReportVisits
        {
            // A missing element reads as 0 visits.
            get { return Root.GetElementInt("ReportVisits", 0); }
            set { Root.SetElement("ReportVisits", value); }
        }

        public override string RootTag
        {
            get { return "ReportRequest"; }
        }

        public ReportRequestFile()
        { }

        public ReportRequestFile(XDocument doc) : base(doc)
        {}

        /// <summary>
        /// Takes the element's owning document but points Root at the element itself. Every
        /// property then reads and writes under that element, even when it is nested below the
        /// document root.
        /// </summary>
        public ReportRequestFile(XElement root) : base(root.Document) 
        {
            Root = root;
        }
    }
}
