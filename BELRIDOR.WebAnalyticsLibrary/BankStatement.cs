/*
 * Wraps an XML document whose root holds a UserName element and any number of Entry elements. Add
 * appends an entry's element to the root, and GetEntries wraps each Entry child back into a
 * TeldedorBankStatementEntry.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class TeldedorBankStatement : BELRIDOR.FoundationLibrary.XmlFile
    {
        public string UserName
        {
            get { return Root.GetElementString("UserName", ""); }
            set { Root.SetElementValue("UserName", value); }
        }

        public override string RootTag
        {
            get { return "TeldedorBankStatement"; }
        }

        public TeldedorBankStatement()
        {
        }

        public TeldedorBankStatement(XDocument doc)
            : base(doc)
        {
        }
        /// <summary>
        /// Hands the element's owning document to the base, then points Root at the given element,
        /// so the statement can be an element inside a larger document.
        /// </summary>
        public TeldedorBankStatement(XElement root)
            : base(root.Document)
        {
            Root = root;
        }

        public void Add(TeldedorBankStatementEntry entry)
        {
            Root.Add(entry.Element);
        }

        /// <summary>
        /// Lazy: elements are wrapped as the caller enumerates. Only direct children named Entry
        /// are returned.
        /// </summary>
        public IEnumerable<TeldedorBankStatementEntry> GetEntries()
        {
            foreach (var e in Root.Elements("Entry")) {
                yield return new TeldedorBankStatementEntry(e);
            }
        }
    }
}
