/*
 * Exposes an account feed entry's Name and ExpirationDate, kept as child elements of an XElement,
 * plus a display date and a day count derived from the expiration.
 */
using System;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class TeldedorAccountFeedEntry : XElementPropertyHolder
	{
		public string Name { get { return Element.GetElementString("Name"); } set { Element.SetElementValue("Name", value); } }
		public DateTime? ExpirationDate { get { return Element.GetElementDateTime("ExpirationDate"); } set { Element.SetElementValue("ExpirationDate", value); } }

		public string UIExpirationDate
		{
			get { if (ExpirationDate == null) return "";  return ExpirationDate.Value.ToLongDateString(); }
		}

		public int DaysLeft
		{
			get
			{
				// The cast truncates toward zero, so an expiry 2.5 days away gives 2; a missing
				// date gives 0, the same as expiring today.
				if (ExpirationDate == null) return 0; return (int)(ExpirationDate.Value.Subtract(DateTime.Today)).TotalDays;
			}
		}

		public TeldedorAccountFeedEntry(XElement e)
			: base(e)
		{ ;}

		public TeldedorAccountFeedEntry()
			: base(new XElement("Feed"))
		{ ;}
	}
}
