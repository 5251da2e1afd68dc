using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Represents the set of Provider values
	/// </summary>
	public class ProviderForAppStatsUIValueCollection : UIValueCollection
	{
		/// <summary>
		/// Creates an instance of the collection with no default options
		/// </summary>
		public ProviderForAppStatsUIValueCollection() : this(false, false)
		{
		}

		/// <summary>
		/// Creates an instance of the collection with specific options
		/// </summary>
		/// <param name="addAsIs"></param>
		/// <param name="addDefault"></param>
		public ProviderForAppStatsUIValueCollection(bool addAsIs, bool addDefault) : base(addAsIs, addDefault)
		{
			// Entries are added in this order, each pairing a provider value with the label shown
			// to the user.
			Add(Provider.DemoApp, "Demo Application");
			Add(Provider.Google, "Google");
			Add(Provider.Yahoo, "Yahoo");
		}
	}
}
