/*
 * Stores the metadata of one downloaded report table in XML: its query, names, row count, combined
 * flag and download time. The table's rows live in a separate data file, named from SourceUrl with
 * DataExtension. AcquireCachedData loads that file into a ReportTable on first use and keeps it
 * for later calls.
 */
using System;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class TableCacheFile : WebBaseFile
	{
		public static String Extension
		{
			get
			{
				return "bssdatacache";
			}
		}

		public static String DataExtension
		{
			get
			{
				return "bssdata";
			}
		}

		/// <summary>
		/// Null when the file has no SourceUrl; otherwise it is SourceUrl passed through
		/// ToExtension with DataExtension.
		/// </summary>
		public IUrl DataFile
		{
			get
			{
				if (this.SourceUrl == null)
					return null;

				return this.SourceUrl.ToExtension(DataExtension);
			}
		}

		/// <summary>
		/// Set by the first successful load and never cleared here, so later changes to the data
		/// file, TableName, Query or IsCombined are not seen by a table that is already loaded.
		/// </summary>
		ReportTable _mCachedData = null;

		public string UIQuery
		{
			get
			{
				return new QueryBuilder(this.Query).ToUIString();
			}
		}

		public bool IsCombined
		{
			get
			{
				return Root.GetElementBool("IsCombined", false);
			}
			set
			{
				Root.SetElementValue("IsCombined", value);
			}
		}

		public int RowCount
		{
			get
			{
				return Root.GetElementInt("RowCount", 0);
			}
			set
			{
				Root.SetElementValue("RowCount", value);
			}
		}

		/// <summary>
		/// Empty string when no download time has been stored.
		/// </summary>
		public String PrettyDownloadTime
		{
			get
			{
				if (this.DownloadTime == null)
					return "";

				return this.DownloadTime.Value.ToPrettyString();
			}
		}

		public TimeSpan? DownloadTime
		{
			get
			{
				return Root.GetElementTimeSpan("DownloadTime");
			}

			set
			{
				Root.SetElementValue("DownloadTime", value.GetStringValue());
			}
		}

		public String Query
		{
			get
			{
				return this.Root.GetElementString("Query");
			}
			set
			{
				this.Root.SetElementValue("Query", value);
			}
		}

		public String LongTableName
		{
			get
			{
				return this.Root.GetElementString("LongTableName");
			}
			set
			{
				this.Root.SetElementValue("LongTableName", value);
			}
		}

		public String TableName
		{
			get
			{
				return this.Root.GetElementString("TableName");
			}
			set
			{
				this.Root.SetElementValue("TableName", value);
			}
		}

		public TableCacheFile()
		{

		}

		public TableCacheFile(XDocument doc)
			: base(doc)
		{
		}

		public override string RootTag
		{
			get { return "TableCache"; }
		}

		/// <summary>
		/// Returns null when there is no source or the data file does not exist; nulls are not
		/// cached, so a later call tries again.
		/// </summary>
		public ReportTable AcquireCachedData()
		{
			if (this._mCachedData != null)
				return this._mCachedData;

			if (this.DataFile == null)
				return null;

			if (DataFile.DoesFileExist() == false)
				return null;


			this._mCachedData = new ReportTable(this.TableName);

			this._mCachedData.LoadData(DataFile);
			this._mCachedData.IsCombined = IsCombined;
			this._mCachedData.SourceQuery = Query;


			return this._mCachedData;
		}

		public override string ToString()
		{
			return this.LongTableName + " " + this.Query;
		}
	}
}
