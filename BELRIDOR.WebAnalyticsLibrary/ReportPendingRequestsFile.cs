/*
 * Wraps an XML document whose root element is ReportPendingRequestsFile. Its properties read and
 * write child elements of the root, and the recipient and admin lists are stored as
 * newline-separated text. EnumerateRequests exposes each ReportRequest child element as a
 * ReportRequestFile.
 */
using System;
using System.Collections.Generic;
using BELRIDOR.FoundationLibrary;
using System.Xml.Linq;


namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// This holds a set of reports a single wargaccount wants to take advantage of
	/// </summary>
	public class ReportPendingRequestsFile : XmlFile
	{
		public String ReportName
		{
			get
			{
				return this.Root.GetElementString("ReportName");
			}
			set
			{
				this.Root.SetElementValue("ReportName", value);
			}
		}

		public String TeldedorAccountName
		{
			get
			{
				return this.Root.GetElementString("TeldedorAccountName");
			}
			set
			{
				this.Root.SetElementValue("TeldedorAccountName", value);
			}
		}

		public StringList ReportRecipients
		{
			get
			{
				return Root.GetElementStringList("ReportRecipients", StringParseMethod.NewLineSeparated);
			}
			set
			{
				Root.SetElement("ReportRecipients", value);
			}
		}

		public StringList ReportAdmins
		{
			get
			{
				return Root.GetElementStringList("ReportAdmins", StringParseMethod.NewLineSeparated);
			}
			set
			{
				Root.SetElement("ReportAdmins", value);
			}
		}

		public override string RootTag
		{
			get { return "ReportPendingRequestsFile"; }
		}

		public ReportPendingRequestsFile()
		{
		}

		public ReportPendingRequestsFile(XDocument doc)
			:base(doc)
		{
		}

		/// <summary>
		/// Lazy, so each enumeration builds new wrappers over the root's current ReportRequest
		/// elements.
		/// </summary>
		public IEnumerable<ReportRequestFile> EnumerateRequests()
		{
			foreach (XElement el in this.Root.Elements("ReportRequest"))
				yield return new ReportRequestFile(el);
		}
	}
}
