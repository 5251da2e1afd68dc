// Stand-in for: the product's "BasicService" ASMX web service (Asmx.BasicService.asmx, the
// exception server), which BELRIDOR.AppLibrary's BasicWebServiceSoapClient calls to upload bug
// reports and exception reports (SubmitErrorReport) and help-system user input (SubmitDocInput).
// Not the product's server: it keeps what it receives, in memory and as files in a folder, and
// answers as the contract (BasicServiceReference.BasicWebServiceSoap) says.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace BELRIDOR.Stubs.Servers
{
	public class BasicServiceStandIn : SoapStandIn
	{
		public class ErrorReport
		{
			public int Id { get; set; }
			public string Type { get; set; }
			public string RegRoot { get; set; }
			public string Build { get; set; }
			public string Xml { get; set; }
			public DateTime Received { get; set; }
		}

		public class DocInput
		{
			public int Id { get; set; }
			public string Xml { get; set; }
			public DateTime Received { get; set; }
		}

		readonly List<ErrorReport> _mErrorReports = new List<ErrorReport>();
		readonly List<DocInput> _mDocInputs = new List<DocInput>();

		/// <summary>The folder the received reports and inputs are written to (null: kept in memory only).</summary>
		public string Folder { get; private set; }

		public override string ServicePath { get { return "basicservice/Asmx.BasicService.asmx"; } }

		public BasicServiceStandIn() : this(null) { }

		public BasicServiceStandIn(string folder)
		{
			Folder = folder;
			if (Folder != null) Directory.CreateDirectory(Folder);
		}

		/// <summary>The error reports received so far (a copy).</summary>
		public List<ErrorReport> ErrorReports
		{
			get { lock (_mErrorReports) return new List<ErrorReport>(_mErrorReports); }
		}

		/// <summary>The help-system user inputs received so far (a copy).</summary>
		public List<DocInput> DocInputs
		{
			get { lock (_mDocInputs) return new List<DocInput>(_mDocInputs); }
		}

		protected override XElement Answer(XElement operation)
		{
			switch (operation.Name.LocalName)
			{
				case "HelloWorld":
					return Result(operation, "Hello World");
				case "SubmitErrorReport":
					return Result(operation, SubmitErrorReport(
						Parameter(operation, "type"), Parameter(operation, "regroot"),
						Parameter(operation, "build"), Parameter(operation, "xml")));
				case "SubmitDocInput":
					return Result(operation, SubmitDocInput(Parameter(operation, "xml")));
			}
			return null;
		}

		/// <summary>Stores a bug report or exception report; answers the id it was stored under.</summary>
		string SubmitErrorReport(string type, string regroot, string build, string xml)
		{
			if (string.IsNullOrEmpty(xml)) throw new ArgumentException("The report holds no data.");
			var report = new ErrorReport { Type = type, RegRoot = regroot, Build = build, Xml = xml, Received = DateTime.Now };
			lock (_mErrorReports)
			{
				report.Id = _mErrorReports.Count + 1;
				_mErrorReports.Add(report);
			}
			if (Folder != null)
			{
				var root = new XElement("ErrorReport",
					new XAttribute("Id", report.Id),
					new XAttribute("Type", type ?? ""),
					new XAttribute("RegRoot", regroot ?? ""),
					new XAttribute("Build", build ?? ""),
					new XAttribute("Received", report.Received.ToString("o", CultureInfo.InvariantCulture)),
					Content(xml));
				root.Save(Path.Combine(Folder, "ErrorReport-" + report.Id.ToString("0000") + ".xml"));
			}
			return report.Id.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>Stores a help-system user input; answers the id it was stored under.</summary>
		string SubmitDocInput(string xml)
		{
			if (string.IsNullOrEmpty(xml)) throw new ArgumentException("The input holds no data.");
			var input = new DocInput { Xml = xml, Received = DateTime.Now };
			lock (_mDocInputs)
			{
				input.Id = _mDocInputs.Count + 1;
				_mDocInputs.Add(input);
			}
			if (Folder != null)
				File.WriteAllText(Path.Combine(Folder, "DocInput-" + input.Id.ToString("0000") + ".xml"), xml);
			return input.Id.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>The report's XML as an element when it is XML, else as text.</summary>
		static object Content(string xml)
		{
			try { return XElement.Parse(xml); }
			catch (XmlException) { return new XCData(xml); }
		}
	}
}
