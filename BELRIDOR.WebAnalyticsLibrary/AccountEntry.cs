using System;
using System.Linq;
using System.Collections.ObjectModel;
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

		/// <summary>
		/// Names starting with "ga:" are matched against TableId, all others against WebPropertyId.
		/// A null name throws.
		/// </summary>
		public bool HasName(String name)
		{
			if (name.StartsWith("ga:"))
				return this.TableId == name;
			else
				return this.WebPropertyId == name;
		}

		/// <summary>
		/// These fixed ids show a demo label instead of the title and property id.
		/// </summary>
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

	public static class ExtensionMethods_AccountEntry
	{
		/// <summary>
		/// The entries after a first one that names no feed, for a choice that may be left unset
		/// (the split feed of ServerSettingsDialogPage).
		/// </summary>
		public static ObservableCollection<AccountEntry> PrependNotSetEntry(this ObservableCollection<AccountEntry> self)
		{
			// Works on a copy, so self is left unchanged.
			var entries = new ObservableCollection<AccountEntry>(self);
			// The first entry has only Title set, so its ids are null and it matches no table.
			entries.Insert(0, new AccountEntry { Title = BELRIDOR.AppLibrary.SharedStrings.NotSet });
			return entries;
		}
	}
}
