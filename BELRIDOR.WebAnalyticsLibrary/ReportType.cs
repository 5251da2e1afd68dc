using System;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Extension methods on the ReportType enumeration
	/// </summary>
	public static class ExtensionMethods_ReportType
	{
		/// <summary>
		/// Returns the default extension of the file type represented by the given report type enum
		/// </summary>
		/// <param name="self"></param>
		/// <returns></returns>
		public static string GetExtension(this ReportType self)
		{
			// Maps each report type to its file format's default extension. Any value not listed
			// throws NotSupportedException, so a new report type needs its own case here.
			switch (self)
			{
				case ReportType.Xps:
					return FileExtensions.Xps.DefaultExtension;
				case ReportType.Pdf:
					return FileExtensions.AdobePdf.DefaultExtension;
				case ReportType.Word:
					return FileExtensions.MsOfficeWord.DefaultExtension;
				case ReportType.Xaml:
					return FileExtensions.Xaml.DefaultExtension;
				case ReportType.PowerPoint:
					return FileExtensions.MsOfficePowerPoint.DefaultExtension;
				case ReportType.Spreadsheet:
					return FileExtensions.MsOfficeExcel.DefaultExtension;
				default:
					throw new NotSupportedException();
			}
		}
	}
}
