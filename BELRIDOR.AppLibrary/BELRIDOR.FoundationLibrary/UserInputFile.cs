using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ionic.Zip;
using BELRIDOR.FoundationLibrary;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace BELRIDOR.FoundationLibrary
{
    public class UserInputFile : XmlFile
    {
        public string UserGuid
        {
            get { return Root.GetString("UserGuid"); }
            set { Root.SetAttribute("UserGuid", value); }
        }

        public DateTime? UploadTime
        {
            get { return Root.GetDateTime("UploadTime"); }
            set { Root.SetAttribute("UploadTime", value); }
        }

        public DateTime? DocSetExpirationDate
        {
            get { return Root.GetDateTime("DocSetExpirationDate"); }
            set { Root.SetAttribute("DocSetExpirationDate", value); }
        }

        public String DocSetFriendlyName
        {
            get { return Root.GetString("DocSetFriendlyName"); }
            set { Root.SetAttribute("DocSetFriendlyName", value); }
        }

        public string DocSetId
        {
            get { return Root.GetString("DocSetId"); }
            set { Root.SetAttribute("DocSetId", value); }
        }

        public DocSetType DocSetType
        {
            get { return Root.GetEnum<DocSetType>("DocSetType"); }
            set { Root.SetEnum("DocSetType", value); }
        }

        public int? SmtpPort
        {
            get { return Root.GetNullableInt("SmtpPort"); }
            set { Root.SetAttribute<int>("SmtpPort", value); }
        }



        public String SmtpHost
        {
            get { return Root.GetString("SmtpHost"); }
            set { Root.SetAttribute("SmtpHost", value); }
        }

        public string SmtpRecipient
        {
            get { return Root.GetString("SmtpRecipient"); }
            set { Root.SetAttribute("SmtpRecipient", value); }
        }

        public string SmtpSender
        {
            get { return Root.GetString("SmtpSender"); }
            set { Root.SetAttribute("SmtpSender", value); }
        }

        public string SubmissionServer
        {
            get { return Root.GetString("SubmissionServer"); }
            set { Root.SetAttribute("SubmissionServer", value); }
        }

        public string ReportRecipients
        {
            get { return Root.GetString("ReportRecipients"); }
            set { Root.SetAttribute("ReportRecipients", value); }
        }

        public override string RootTag
        {
            get { return "UserInput"; }
        }


        public UserInputFile() : this((string)null, null) { }
        public UserInputFile(string root) : this(root, null) { }
        public UserInputFile(string root, string content)
            : base(root, content)
        {
            NewLineOnAttributes = true;
            Indent = true;
        }

        protected override void Cache()
        {
            base.Cache();
        }

        protected override void Uncache()
        {
            base.Uncache();
        }



        /// <summary>
        /// Sets the answer to a question.  The answer might be a string (for text questions),
        /// a string list (for checkboxes), or one or of a list of fixed string values (for 
        /// radio buttons).
        /// <para>
        /// Answers to "Other" options might be either a string or, in the case of Checkboxes, 
        /// a dictionary of checkbox option pairs each with one of the above values.
        /// </para>
        /// </summary>
        /// <param name="questionIndex"></param>
        /// <param name="question"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Set(int questionIndex, string question, string key, object value)
        {
            // Questions are matched by their Name attribute. A new question element is created
            // only when none has this name, so repeated calls update one element.
            XElement vq = LookupQuestion(question);
            if (vq == null)
            {
                vq = Root.AddElement("Question");
                vq.SetAttribute("Name", question);
            }

            // Index is rewritten on every call, so the most recent questionIndex always wins for
            // an existing question.
            vq.SetAttribute("Index", questionIndex);

            // Assigning XElement.Value replaces all child nodes with text. When the question's own
            // Key attribute equals key, every Value child already stored is dropped before the
            // lookup below.
            string type = vq.GetString("Key");
            if (type == key)
                vq.Value = "";

            // Locate existing value for this key
            XElement l = null;
            // Only the first Value with a matching Key is reused. Any later duplicates are left
            // unchanged.
            foreach (XElement v in vq.Elements("Value"))
            {
                if (v.GetString("Key") == key)
                {
                    l = v;
                    break;
                }
            }
            // Did not find existing value for this key?  Create a new one
            if (l == null)
                l = vq.AddElement("Value");

            // Set the key attribute
            l.SetAttribute("Key", key);

            // String value?
            if (value is string)
            {
                // Set the value
                l.Value = Value.GetStringValue(value, "");
                // Assigning Value here also removes any Item or nested Value children left from an
                // earlier list or dictionary answer.
                return;
            }


            // Any other type of value, including null, falls past all three checks. The element
            // then keeps its Key and whatever content it already had. A newly added one stays
            // empty.
            if (value is StringList)
            {
                // Clearing first makes the list replace the previous answer instead of appending
                // to it. RemoveNodes leaves attributes, so Key survives.
                l.RemoveNodes();
                StringList l2 = value as StringList;
                foreach (string s in l2)
                {
                    XElement item = l.AddElement("Item");
                    item.Value = s;
                }
            }

            // Only Dictionary<string, string> matches. The Dictionary<string, object> that
            // ParseValue returns does not, so a parsed dictionary passed back in is not written.
            if (value is Dictionary<string, string>)
            {
                l.RemoveNodes();
                Dictionary<string, string> d = value as Dictionary<string, string>;
                foreach (var k in d)
                {
                    XElement item = l.AddElement("Value");
                    item.SetAttribute("Name", k.Key);
                    item.Value = k.Value;
                }
            }
        }

        /// <summary>
        /// Locates an existing question element by name, or returns null
        /// if the question does not exist
        /// </summary>
        /// <param name="question"></param>
        /// <returns></returns>
        public XElement LookupQuestion(string question)
        {
            foreach (var q in Root.XElements("Question"))
                if (q.GetString("Name") == question)
                    return q;
            return null;
        }

        /// <summary>
        /// Parses a value.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public object ParseValue(XElement v)
        {
            // First look for items.  If there are items then this answer is a checkbox or a matrix radio 
            // or checkbox and the result should be a StringList
            if (v.XElements("Item").FirstOrDefault() != null)
            {
                // Item children take precedence. If an element has both Item and Value children,
                // the Value children are ignored.
                StringList l = new StringList();
                foreach (var i in v.XElements("Item"))
                {
                    l.Add(i.Value);
                }
                return l;
            }

            // Next look for any inner values.  If there are inner values then
            // this answer is for a checkbox and the user selected the "other" option
            // for this item.
            if (v.XElements("Value").FirstOrDefault() != null)
            {
                Dictionary<string, object> d = new Dictionary<string, object>();
                foreach (var i in v.XElements("Value"))
                {
                    string key = i.GetString("Name");
                    // Nested values are parsed recursively, so an inner entry can itself be a
                    // list, a dictionary or a string.
                    object otherValue = ParseValue(i);

                    // The Name attribute is tried first and Key is the fallback. Entries with
                    // neither are dropped, and a repeated key keeps the last value.
                    if (key.IsNull())
                        key = i.GetString("Key");
                    if (!key.IsNull())
                        d[key] = otherValue;
                }
                return d;
            }

            // Otherwise, the answer is a string.
            return v.Value;
        }
    }

    public static class ExtensionMethods_IUrl
    {
        public static string SafeToFileSystemPath(this IUrl self)
        {
            // A null self returns null rather than throwing.
            if (self == null) return null;
            return self.ToFileSystemPath();
        }

        public static bool IsNull(this IUrl self)
        {
            // Both a null reference and an empty URL count as null.
            if (self == null) return true;
            if (self.IsEmpty) return true;
            return false;
        }

        public static string LookupFileType(this IUrl self)
        {
            return FileExtensions.LookupFileType(self);
        }

        public static string ComputeHashString(this IUrl self)
        {
            return HashHelpers.ComputeHashString(self);
        }
    }
}
