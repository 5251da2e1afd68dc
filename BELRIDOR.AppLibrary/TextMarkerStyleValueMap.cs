/*
 * Fills a UI value collection with the ten WPF TextMarkerStyle values, each paired with a display
 * label; the Latin and Roman labels show a sample marker. The addAsIs and addDefault flags pass
 * unchanged to the base constructor.
 */
using System;
using System.Windows;
using System.Windows.Markup;



namespace BELRIDOR.AppLibrary
{
    public class TextMarkerStyleUIValueCollection : UIValueCollection
    {
        public TextMarkerStyleUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            Add(TextMarkerStyle.None, "None");
            Add(TextMarkerStyle.Box, "Box");
            Add(TextMarkerStyle.Circle, "Circle");
            Add(TextMarkerStyle.Decimal, "Decimal");
            Add(TextMarkerStyle.Disc, "Disc");
            Add(TextMarkerStyle.Square, "Square");
            Add(TextMarkerStyle.LowerLatin, "Lower Latin (a)");
            Add(TextMarkerStyle.UpperLatin, "Upper Latin (A)");
            Add(TextMarkerStyle.LowerRoman, "Lower Roman (iv)");
            Add(TextMarkerStyle.UpperRoman, "Upper Roman (IV)");
        }
    }
}
