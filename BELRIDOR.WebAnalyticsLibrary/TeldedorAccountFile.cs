/*
 * Wraps an XML account document with EMail and UserName values, which read as empty strings when
 * absent. It also holds Feed entries under a Feeds element and Reward entries under a Rewards
 * element. Both containers are found through AcquireElement whenever entries are added or
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class TeldedorAccountFile : XmlFile
	{
		public String EMail
		{
			get
			{
				return this.Root.GetElementString("EMail", "");
			}
			set
			{
				this.Root.SetElementValue("EMail", value);
			}
		}

		public String UserName
		{
			get
			{
				return this.Root.GetElementString("UserName", "");
			}
			set
			{
				this.Root.SetElementValue("UserName", value);
			}
		}

		public override string RootTag
		{
			get { return "TeldedorAccount"; }
		}

		public TeldedorAccountFile()
		{

		}

		public TeldedorAccountFile(XDocument doc)
			: base(doc)
		{
		}

		/// <summary>
		/// Lets an element inside a larger document serve as the account root in place of the
		/// document's own root.
		/// </summary>
		public TeldedorAccountFile(XElement root)
			: base(root.Document)
		{
			this.Root = root;
		}

		public void Add(TeldedorAccountFeedEntry entry)
		{
			XElement feeds = this.Root.AcquireElement("Feeds");
			feeds.Add(entry.Element);
		}

		/// <summary>
		/// Lazy; each Feed child is wrapped in a new TeldedorAccountFeedEntry while the caller
		/// enumerates.
		/// </summary>
		public IEnumerable<TeldedorAccountFeedEntry> GetEntries()
		{
			XElement feeds = this.Root.AcquireElement("Feeds");
			foreach (XElement e in feeds.Elements("Feed"))
			{
				yield return new TeldedorAccountFeedEntry(e);
			}
		}

		public void Add(TeldedorAccountRewardEntry entry)
		{
			XElement rewards = this.Root.AcquireElement("Rewards");
			rewards.Add(entry.Element);
		}

		/// <summary>
		/// Lazy; each Reward child is wrapped in a new TeldedorAccountRewardEntry while the caller
		/// enumerates.
		/// </summary>
		public IEnumerable<TeldedorAccountRewardEntry> GetRewards()
		{
			XElement rewards = this.Root.AcquireElement("Rewards");

			foreach (XElement e in rewards.Elements("Reward"))
			{
				yield return new TeldedorAccountRewardEntry(e);
			}
		}
	}
}
