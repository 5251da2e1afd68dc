/*
 * Lists the providers offered for selection, each paired with its label: DemoSheet_NonProfit
 * first, then Google and Yahoo.
 */
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
        public class ProviderUIValueCollection : UIValueCollection
        {
            public ProviderUIValueCollection() : this(false, false) { }
            public ProviderUIValueCollection(bool addAsIs, bool addDefault) : base(addAsIs, addDefault) 
            {
                Add(Provider.DemoSheet_NonProfit, "Demo - Non-profit organization");
                Add(Provider.Google, "Google");
                Add(Provider.Yahoo, "Yahoo");
            }
        }
}
