/*
 * Stores a user's answers and submission settings in an XML document rooted at UserInput. Settings
 * such as upload time, document-set details, SMTP and report addresses are attributes on the root.
 * Answers are Question elements, each holding keyed Value elements. Set writes text, a list or a
 * string map into one of these Value elements, and ParseValue reads a Value element back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary {
  public class UserInputFile : XmlFile {

    public string UserGuid { get { return Root.GetString("UserGuid"); } set { Root.SetAttribute("UserGuid", value); } }
    public DateTime? UploadTime { get { return Root.GetDateTime("UploadTime"); } set { Root.SetAttribute("UploadTime", value); } }
    public DateTime? DocSetExpirationDate { get { return Root.GetDateTime("DocSetExpirationDate"); } set { Root.SetAttribute("DocSetExpirationDate", value); } }
    public string DocSetFriendlyName { get { return Root.GetString("DocSetFriendlyName"); } set { Root.SetAttribute("DocSetFriendlyName", value); } }
    public string DocSetId { get { return Root.GetString("DocSetId"); } set { Root.SetAttribute("DocSetId", value); } }
    public DocSetType DocSetType { get { return Root.GetEnum<DocSetType>("DocSetType"); } set { Root.SetEnum("DocSetType", value); } }
    public int? SmtpPort { get { return Root.GetNullableInt("SmtpPort"); } set { Root.SetAttribute<int>("SmtpPort", value); } }
    public string SmtpHost { get { return Root.GetString("SmtpHost"); } set { Root.SetAttribute("SmtpHost", value); } }
    public string SmtpRecipient { get { return Root.GetString("SmtpRecipient"); } set { Root.SetAttribute("SmtpRecipient", value); } }
    public string SmtpSender { get { return Root.GetString("SmtpSender"); } set { Root.SetAttribute("SmtpSender", value); } }
    public string SubmissionServer { get { return Root.GetString("SubmissionServer"); } set { Root.SetAttribute("SubmissionServer", value); } }
    public string ReportRecipients { get { return Root.GetString("ReportRecipients"); } set { Root.SetAttribute("ReportRecipients", value); } }

    public override string RootTag { get { return "UserInput"; } }

    public UserInputFile() : this(null, null) { }
    public UserInputFile(string root) : this(root, null) { }
    public UserInputFile(string root, string content)
      : base(root, content) {
      NewLineOnAttributes = true;
      Indent = true;
    }

    protected override void Cache() {
      base.Cache();
    }
    protected override void Uncache() {
      base.Uncache();
    }

    /// <summary>
    /// A Question is created only when LookupQuestion finds none with this Name. Index is rewritten
    /// on every call, so the latest index wins.
    /// </summary>
    public void Set(int questionIndex, string question, string key, object value) {
      XElement q = LookupQuestion(question);
      if (q == null) {
        q = Root.AddElement("Question");
        q.SetAttribute("Name", question);
      }
      q.SetAttribute("Index", questionIndex);
      string k = q.GetString("Key");
      // Assigning Value removes every child of the question, including Value elements stored by
      // earlier calls, whenever the question's own Key attribute equals key.
      if (k == key) {
        q.Value = "";
      }
      XElement v = null;
      // Reuses the first Value element with a matching Key, so a repeated key overwrites instead
      // of adding.
      foreach (XElement v2 in q.Elements("Value")) {
        if (v2.GetString("Key") == key) {
          v = v2;
          break;
        }
      }
      if (v == null) v = q.AddElement("Value");
      v.SetAttribute("Key", key);
      if (value is String) {
        v.Value = Value.GetStringValue(value, "");
      }
      else {
        // List and map contents replace the element's old children. Any other non-string type
        // leaves the existing content untouched.
        if (value is StringList) {
          v.RemoveNodes();
          foreach (string s in value as StringList) {
            XElement i = v.AddElement("Item");
            i.Value = s;
          }
        }
        if (value is Dictionary<string, string>) {
          v.RemoveNodes();
          foreach (var s in value as Dictionary<string, string>) {
            XElement i = v.AddElement("Value");
            i.SetAttribute("Name", s.Key);
            i.Value = s.Value;
          }
        }
      }
    }

    public XElement LookupQuestion(string question) {
      foreach (XElement q in Root.XElements("Question")) {
        if (q.GetString("Name") == question) {
          return q;
        }
      }
      return null;
    }

    /// <summary>
    /// Item children are checked before Value children, so an element holding both reads as a list.
    /// An empty StringList written by Set leaves no children, so it reads back as empty text.
    /// </summary>
    public object ParseValue(XElement v) {
      if (v.XElements("Item").FirstOrDefault() != null) {
        StringList list = new StringList();
        foreach (XElement i in v.XElements("Item")) {
          list.Add(i.Value);
        }
        return list;
      }
      else if (v.XElements("Value").FirstOrDefault() != null) {
        Dictionary<string, object> map = new Dictionary<string, object>();
        // Nested entries are parsed recursively. A map written by Set therefore returns as
        // Dictionary<string, object> with string values. Name is preferred over Key, entries
        // lacking both are dropped, and a repeated name keeps its last value.
        foreach (XElement vv in v.XElements("Value")) {
          string key = vv.GetString("Name");
          object value = ParseValue(vv);
          if (key.IsNull()) key = vv.GetString("Key");
          if (!key.IsNull()) {
            map[key] = value;
          }
        }
        return map;
      }
      else return v.Value;
    }
  }
}
