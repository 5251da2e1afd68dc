/*
 * Stores a mailing list as an XML document: the root element carries document-set attributes
 * (friendly name, id, published link, expiration date, type, fixed-set flag), and each "Entry"
 * child holds an EMail attribute and a FullName child. Static helpers find the default folder,
 * enumerate list files there and register a "Distribution List" new-file template. Entries can be
 * read as raw address strings or as DistributionListEntryItem wrappers. AppendEmailAddresses
 * merges new addresses in and skips any already present, ignoring case.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class DistributionListFile : XmlFile
    {
        public string DocSetFriendlyName
        {
            get { return Root.GetString("DocSetFriendlyName"); }
            set { Root.SetAttribute("DocSetFriendlyName", value); }
        }

        public string DocSetId
        {
            get { return Root.GetString("DocSetId"); }
            set { Root.SetAttribute("DocSetId", value); }
        }

        public string DocSetPublishedLink
        {
            get { return Root.GetString("DocSetPublishedLink"); }
            set { Root.SetAttribute("DocSetPublishedLink", value); }
        }

        public DateTime? DocSetExpirationDate
        {
            get { return Root.GetDateTime("DocSetExpirationDate"); }
            set { Root.SetAttribute("DocSetExpirationDate", value); }
        }

        public DocSetType DocSetType
        {
            get { return Root.GetEnum<DocSetType>("DocSetType"); }
            set { Root.SetEnum("DocSetType", value); }
        }

        public bool UseFixedSet
        {
            // Reads as false when the attribute is absent.
            get { return Root.GetBool("UseFixedSet", false); }
            set { Root.SetAttributeValue("UseFixedSet", value); }
        }


        public override string RootTag
        {
            get { return "DistributionList"; }
        }
        public static IUrl DefaultFolder
        {
            get 
            {
                var rs = Url.UserDocumentsCompanyPath.AddFolder("DistributionLists");
                return rs;
            }
        }
        public void Add(XElement el)
        {
            Root.Add(el);
        }
        public void Remove(XElement el)
        {
            // Detaches the element from whatever parent it has; there is no check that it belongs
            // to this file's root.
            el.Remove();
        }
        public static XElement CreateEntry(string email, string fullname)
        {
            var el = new XElement("Entry");
            el.SetAttribute("EMail", email);
            // Unlike the address, which is an attribute, the full name is stored as the text of a
            // child element.
            el.SetChildValue("FullName", fullname);
            return el;
        }
        public static IEnumerable<IUrl> EnumerateDefaultFiles()
        {
            // Only files in DefaultFolder whose extension is one of those registered for
            // distribution lists are returned.
            var rs = FileSystem.Default.EnumerateFiles(DefaultFolder, FileExtensions.RalrarexDistributionList.Extensions);
            return rs;
        }
        public static NewFileTemplate CreateTemplate()
        {
            return new NewFileTemplate()
            {
                TemplateName = "Distribution List",
                TemplateType = "Advanced",
                Template = new DistributionListFile(),
                Extension = FileExtensions.RalrarexDistributionList.DefaultExtension,
            };
        }
        public static void InitTemplateSelector(TemplateSelector sel)
        {
            sel.Templates.Add(CreateTemplate());
        }
        public IEnumerable<string> EnumerateEmailAddresses()
        {
            foreach (XElement el in Root.XElements("Entry"))
            {
                string em = el.GetString("EMail");
                // Entries whose address IsNull reports as missing are skipped, so callers get only
                // addresses that are present.
                if (!em.IsNull())
                    yield return em;
            }
        }
        public void AppendEmailAddresses(IEnumerable<string> emails)
        {
            // Returns with no change when the sequence is empty or its first item is null.
            if (emails.FirstOrDefault() == null)
                return;
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (string em in EnumerateEmailAddresses())
            {
                d[em.ToLower()] = em;
            }
            foreach (string em in emails)
            {
                if (!d.ContainsKey(em.ToLower()))
                {
                    // Recording each newly added address also removes duplicates within the input
                    // itself: for ["a@x", "A@X"], only "a@x" gets an entry.
                    d[em.ToLower()] = em;
                    // New entries are created without a full name.
                    var el = CreateEntry(em, null);
                    Add(el);
                }
            }

        }
        public IEnumerable<DistributionListEntryItem> EnumerateEntries()
        {
            foreach (XElement el in Root.XElements("Entry"))
            {
                // Each wrapper is built over the live element, not over a copy made here.
                DistributionListEntryItem r = new DistributionListEntryItem(el);
                yield return r;
            }
        }
    }


}
