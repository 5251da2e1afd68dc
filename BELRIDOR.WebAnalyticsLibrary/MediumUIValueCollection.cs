/*
 * Builds a lookup pairing six traffic-medium codes, such as "(none)" or "cpc", with readable
 * labels, on top of the base collection.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class MediumUIValueCollection : UIValueCollection
	{
		/// <summary>
		/// Passes false for both base-collection flags.
		/// </summary>
		public MediumUIValueCollection()
			: this(false, false)
		{ ;}

		public MediumUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			Add("(none)", "Direct");
			Add("organic", "Search");
			Add("referral", "Referral");
			Add("cpc", "Cost-Per-Click");
			Add("email", "E-mail");
			Add("ROS", "ROS (Rest of)");
		}

	}
}
