using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Model for a query
	/// </summary>
	public class WebQueryFile : WebBaseFile
	{
		public override Provider Provider
		{
			get
			{
				return Provider.Google;
			}
			set
			{
				Root.SetElementValue( "Provider", value );
			}
		}

		public string Query
		{
			get
			{
				return Root.GetElementString( "Query" );
			}
			set
			{
				Root.SetElementValue( "Query", value );
			}
		}

		public string LastQuery
		{
			get
			{
				return Root.GetElementString( "LastQuery" );
			}
			set
			{
				Root.SetElementValue( "LastQuery", value );
			}
		}

		private ReportTable _mLastResult = null;

		public ReportTable LastResult
		{
			get
			{
				// Perform caching of the table for speed
				if( _mLastResult != null ) {
					return _mLastResult;
				}

				// A missing DataTable element gives an empty table, and that empty table is cached
				// too.
				ReportTable result = new ReportTable( "DataTable" );

				XElement element = Root.Element( "DataTable" );
				if( element != null ) {
					result.DataTable.FromElement( element );
				}

				// The table is built from XML only once; later edits to Root's DataTable element
				// outside this setter are not seen.
				_mLastResult = result;

				return result;
			}
			set
			{
				// The cache and the XML are replaced together so they stay in step; null clears
				// both.
				_mLastResult = value;

				// Clear the whole result first
				XElement element = Root.Element( "DataTable" );
				if( element != null ) {
					// The old element is removed first, otherwise Root would hold two DataTable
					// children and the getter would read the stale first one.
					element.Remove();
				}

				if( value != null ) {
					Root.Add( value.DataTable.ToElement() );
				}
			}
		}

		/// <summary>
		/// XML element root(s) expected
		/// </summary>
		public override string RootTag
		{
			get
			{
				return "WebQuery";
			}
		}

		/// <summary>
		/// Creates a new WebQueryFile
		/// </summary>
		public WebQueryFile()
		{
		}

		/// <summary>
		/// Loads a new WebQueryFile from a XDocument.
		/// </summary>
		/// <param name="doc"></param>
		public WebQueryFile( XDocument doc )
			: base( doc )
		{
		}
	}
}
