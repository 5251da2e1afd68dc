using System;
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class AccountEntry
	{
		/// <summary>
		/// The path to get data from for a given account.
		/// </summary>
		public String AccountLink { get; set;}
		public String AccountId { get; set; }
		public String ProfileId { get; set; }

		/// <summary>
		/// The name of the account such as www.example.com
		/// </summary>
		public String Title { get; set; }

		public String LastUpdated { get; set; }

		/// <summary>
		/// The name of the account such as audit-log
		/// </summary>
		public String AccountName { get; set; }

		/// <summary>
		/// The UA-* id for the account.
		/// </summary>
		public String WebPropertyId { get; set; }

		/// <summary>
		/// The ga:* id for the account
		/// </summary>
		public String TableId { get; set; }

		public bool HasName(String name)
		{
			if (name.StartsWith("ga:"))
				return this.TableId == name;
			else
				return this.WebPropertyId == name;
		}

		public override string ToString()
		{
			if (TableId == "ga:00000000")
				return "Demo Website";

			if (WebPropertyId == "UA-00000000-1")
				return "Demo Website";

			if (WebPropertyId == "UA-00000000-2")
				return "Demo Application";

			return "{0} {1}".Fmt(this.Title, WebPropertyId.Paren());
		}
	}
}
