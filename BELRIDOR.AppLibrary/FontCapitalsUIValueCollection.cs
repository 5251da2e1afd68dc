/*
 * Fills a UIValueCollection with the seven FontCapitals values, each paired with a readable label;
 * addAsIs and addDefault pass unchanged to the base constructor.
 */
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class FontCapitalsUIValueCollection : UIValueCollection
    {
        public FontCapitalsUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            this.Add(FontCapitals.Normal,   "Normal");
            this.Add(FontCapitals.AllPetiteCaps,   "All Petite Caps");
            this.Add(FontCapitals.AllSmallCaps,   "All Small Caps");
            this.Add(FontCapitals.PetiteCaps,   "Petite Caps");
            this.Add(FontCapitals.SmallCaps,   "Small Caps");
            this.Add(FontCapitals.Titling,   "Titling");
            this.Add(FontCapitals.Unicase,   "Unicase");
        }
    }
}
