/*
 * Builds a WPF flow-document List of placeholder items. Each item holds one paragraph with one
 * run, and the configured list, item and paragraph styles are applied at each level.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;

using fdn = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TextListFactory
    {
        #region Setup
        public int ItemCount { get; set; }
        public Style ItemStyle { get; set; }
        public Style ListStyle { get; set; }
        public Style ParagraphStyle { get; set; }
        #endregion

        #region Create
        public TextListFactory()
        {
            // Defaults to three items. Zero or a negative count yields an empty list.
            ItemCount = 3;
        }

        public List Generate()
        {
            List l = new List();

            l.Style = ListStyle;

            for (int i = 0; i < ItemCount; i++)
            {
                ListItem t = new ListItem();

                t.Style = ItemStyle;
                l.ListItems.Add(t);

                Paragraph p = new Paragraph();
                p.Style = ParagraphStyle;
                t.Blocks.Add(p);

                // Every item gets the same sample sentence, passed through Ellipses.
                Run r = new Run("The red cat".Ellipses());
                p.Inlines.Add(r);
            }

            return l;
        }
        #endregion
    }
}
