using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Values for Dots Per Inch (DPI)
	/// </summary>
	public class DpiUIValueCollection : UIValueCollection
	{
		/// <summary>
		/// Creates a new DPI value pair collection
		/// </summary>
		public DpiUIValueCollection()
			: this( false, false )
		{
		}

		/// <summary>
		/// Creates a new DPI value pair collection
		/// </summary>
		/// <param name="addAsIs"></param>
		/// <param name="addDefault"></param>
		public DpiUIValueCollection( bool addAsIs, bool addDefault )
			: base( addAsIs, addDefault )
		{
			// Each Add pairs the stored DPI number with the text shown for it, so the two must be
			// changed together.
			Add( 72, "72" );

			Add( 96, "96" );

			Add( 300, "300" );

			Add( 400, "400" );
		}
	}

	/// <summary>
	/// Contains value pairs for minimas of visits. Allows you to filter a table or a set 
	/// of results by applying a minimum visits and an operator (less than, greater than, =, 
	/// less of equal to).
	/// </summary>
	public class MinVisitsUIValueCollection : UIValueCollection
	{
		/// <summary>
		/// Creates a new set of values for minimal amounts of visits.
		/// </summary>
		public MinVisitsUIValueCollection()
			: this( false, false )
		{
		}

		/// <summary>
		/// Creates a new set of values for minimal amounts of visits
		/// </summary>
		/// <param name="addAsIs"></param>
		/// <param name="addDefault"></param>
		public MinVisitsUIValueCollection( bool addAsIs, bool addDefault )
			: base( addAsIs, addDefault )
		{
			// The thresholds are stored as numbers with matching labels; a minimum of 1 lets every
			// row with at least one visit through.
			Add( 1, "1" );
			Add( 5, "5" );
			Add( 10, "10" );
			Add( 50, "50" );
			Add( 100, "100" );
			Add( 250, "250" );
			Add( 500, "500" );
			Add( 1000, "1000" );
			Add( 5000, "5000" );
			Add( 10000, "10000" );
		}
	}
}
