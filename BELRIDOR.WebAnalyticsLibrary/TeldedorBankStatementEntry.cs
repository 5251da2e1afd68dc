/*
 * Exposes an XElement as a bank statement entry. Each property reads and writes the child element
 * of the same name: Source, Feed, Amount, ExpirationDate and DepositionDate. The getters pass ""
 * or 0 as the fallback for the text and number fields. The parameterless constructor starts from a
 * new element named Entry, while the other wraps an element the caller supplies.
 */
using System;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class TeldedorBankStatementEntry : XElementPropertyHolder
	{
		public string Source
		{
            get { return Element.GetElementString("Source", ""); }
            set { Element.SetElementValue("Source", value); }
		}

		public string Feed
		{
            get { return Element.GetElementString("Feed", ""); }
            set { Element.SetElementValue("Feed", value); }
		}

		public int Amount
		{
            get { return Element.GetElementInt("Amount", 0); }
            set { Element.SetElementValue("Amount", value); }
		}

		public DateTime? ExpirationDate
		{
            get { return Element.GetElementDateTime("ExpirationDate"); }
            set { Element.SetElementValue("ExpirationDate", value); }
		}

		public DateTime? DepositionDate
		{
            get { return Element.GetElementDateTime("DepositionDate"); }
            set { Element.SetElementValue("DepositionDate", value); }
		}

		public TeldedorBankStatementEntry(XElement e)
			: base(e)
		{
		}

		public TeldedorBankStatementEntry()
			: base(new XElement("Entry"))
		{
		}
	}
}
