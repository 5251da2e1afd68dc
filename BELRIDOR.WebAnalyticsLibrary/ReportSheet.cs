/*
 * Opens an Excel workbook read-only through ExcelReader and reads the value stored under
 * "Backend:" on its "Report" sheet. That XML becomes a new TeldedorWebAnalyticsFile, which is
 * linked back to this sheet. LookupTable then serves tables from the workbook. Three static
 * properties each open one embedded demo workbook on first use and return that same instance
 * afterwards. The reader is added to ThingsToDispose, so disposing the controller releases it.
 */
using System;
using System.Data;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class ReportSheet : DisposableController
	{
		/// <summary>
		/// Null until OpenPackage runs; ClosePackage and both LookupTable overloads use it.
		/// </summary>
		ExcelReader ExcelSheet
		{
			get;
			set;
		}

		public TeldedorWebAnalyticsFile AnalyticsFile
		{
			get;
			private set;
		}

		public static string Extension
		{
			get
			{
				return "xlsx";
			}
		}

		static ReportSheet _mDemo;
		public static ReportSheet Demo_Debug
		{
			get
			{
				if (_mDemo != null)
					return _mDemo;

				_mDemo = new ReportSheet();
				_mDemo.OpenPackage(new Url("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/Demo2009.xlsx"));

				return _mDemo;
			}
		}

		static ReportSheet _mDemo_NonProfitOrganization;
		public static ReportSheet Demo_NonProfitOrganization
		{
			get
			{
				if (_mDemo_NonProfitOrganization != null)
					return _mDemo_NonProfitOrganization;

				_mDemo_NonProfitOrganization = new ReportSheet();
				_mDemo_NonProfitOrganization.OpenPackage(new Url("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/Demo_NonProfitOrganization.xlsx"));

				return _mDemo_NonProfitOrganization;
			}
		}

		static ReportSheet _mDemo_ECom;
		public static ReportSheet Demo_ECom
		{
			get
			{
				if (_mDemo_ECom != null)
					return _mDemo_ECom;

				_mDemo_ECom = new ReportSheet();
				_mDemo_ECom.OpenPackage(new Url("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/Demo_ECom.xlsx"));

				return _mDemo_ECom;
			}
		}

		public ReportSheet()
		{
		}

		public void OpenPackage(IUrl url)
		{
            ExcelSheet = new ExcelReader();
			// The reader is registered before it is opened, so it is still disposed with the
			// controller if opening or parsing below throws.
			ThingsToDispose.Add(ExcelSheet);

			ExcelSheet.OpenReadOnly(url);

			// A missing value throws here, and text that is not well-formed XML makes
			// XDocument.Parse throw.
			var Backend = ExcelSheet.LookupTabularValue("Report", "Backend:");
			if (Backend == null)
			{
				throw new Exception("Badly formatted TELDEDOR Demo XLS: missing the Backend: XML value");
			}
			var dataBackend = XDocument.Parse(Backend);

			AnalyticsFile = new TeldedorWebAnalyticsFile(dataBackend);
            AnalyticsFile.ReportSheet = this;
            // A report loaded with type Spreadsheet is switched to Xps; any other type is kept.
            if (AnalyticsFile.ReportType == ReportType.Spreadsheet)
                AnalyticsFile.ReportType = ReportType.Xps;
		}

		public void ClosePackage()
		{
			ExcelSheet.Dispose();
		}

        public DataTable LookupTable(string name, out XDocument doc)
		{
			return ExcelSheet.LookupTable(name, out doc);
		}

        /// <summary>
        /// This overload names the sheet to search; both return the table and hand back an
        /// XDocument through doc.
        /// </summary>
        public DataTable LookupTable(string sheetname, string name, out XDocument doc)
        {
            return ExcelSheet.LookupTable(sheetname, name, out doc);
        }

	}


}
