/*
 * Extension methods for XElement that find, create, replace and remove child elements and
 * attributes by string name, and read or write typed attribute values. Most of them turn the
 * string into an XName through ParseName. A prefixed name is resolved against the element's
 * in-scope namespaces, and a plain name is placed in the element's own namespace unless a
 * no-namespace attribute of that name already exists. The X-named lookups instead match plain
 * names by local name in any namespace. Further groups handle XAML Style references, a key/value
 * store kept in the Tag attribute (extended properties and conditions), and lists of Url children.
 * No state is kept between calls; every method works only on the elements passed in.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Text;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary
  {
  public static class ExtensionMethods_XElement
    {
    /// <summary>
    /// Makes a deep copy by streaming the element through a reader and loading a new tree, so the
    /// result has no parent and can be added anywhere.
    /// </summary>
    public static XElement XmlClone(this XElement self)
      {
      return System.Xml.Linq.XElement.Load(self.CreateReader());
      }

    /// <summary>
    /// Changes nothing unless both the prefix and "mc" resolve to namespaces in scope. The "mc"
    /// check must run first: GetString and SetAttribute pass "mc:Ignorable" through ParseName,
    /// which dereferences the namespace of the prefix and would throw for an unbound one. Otherwise
    /// the space-separated list is parsed, the prefix is added through AddUnique, and the list is
    /// written back.
    /// </summary>
    public static void AssureIgnorable(this XElement root, string prefix)
      {
      if (root.GetNamespaceOfPrefix(prefix) == null) return;
      if (root.GetNamespaceOfPrefix("mc") == null) return;
      String current = root.GetString("mc:Ignorable");
      StringList ls = new StringList(current, StringParseMethod.Space);
      ls.AddUnique(prefix);
      root.SetAttribute("mc:Ignorable", ls.ToString());
      }

    /// <summary>
    /// GetNamespaceOfPrefix also searches ancestors. An inherited binding therefore counts as
    /// present, and a prefix already bound to a different URI keeps that binding.
    /// </summary>
    public static void AssureNamespace(this XElement root, string prefix, string ns)
      {
      if (root.GetNamespaceOfPrefix(prefix) == null)
        {
        XName key = XName.Get(prefix, XNamespace.Xmlns.NamespaceName);
        root.SetAttributeValue(key, ns);
        }
      }

    /// <summary>
    /// A colon makes this an exact XName match in the prefix's namespace. Without one, children in
    /// any namespace match by local name, so "Name" finds both x:Name and Name children. Because
    /// this is an iterator, ParseName runs only when enumeration starts, not at the call.
    /// </summary>
    public static IEnumerable<XElement> XElements(this XElement root, string tag)
      {
      if (tag.Contains(':'))
        {
        XName fullname = ParseName(root, tag);
        foreach (XElement el in root.Elements(fullname)) yield return el;
        }
      else foreach (XElement el in root.Elements())
        {
        if (el.Name.LocalName == tag) yield return el;
        }
      }

    /// <summary>
    /// Same matching rule as XElements, but resolved at once. It returns the first match in
    /// document order, or null.
    /// </summary>
    public static XElement XElement(this XElement root, string tag)
      {
      if (tag.Contains(':'))
        {
        XName fullname = ParseName(root, tag);
        return root.Element(fullname);
        }
      else
        return XElements(root, tag).FirstOrDefault();
      }
    /// <summary>
    /// Same rule as XElements applied to all descendants in document order; the root itself is
    /// never included.
    /// </summary>
    public static IEnumerable<XElement> XDescendants(this XElement root, string tag)
      {
      if (tag.Contains(':'))
        {
        XName fullname = ParseName(root, tag);
        foreach (XElement el in root.Descendants(fullname)) yield return el;
        }
      else foreach (XElement el in root.Descendants())
        {
        if (el.Name.LocalName == tag) yield return el;
        }
      }

    public static XElement XDescendant(this XElement root, string tag)
      {
      if (tag.Contains(':'))
        {
        XName fullname = ParseName(root, tag);
        return root.Descendants(fullname).FirstOrDefault();
        }
      else
        return XDescendants(root, tag).FirstOrDefault();
      }


    /// <summary>
    /// Returns null when the child is missing.
    /// </summary>
    public static string LookupChildValue(this XElement root, string tag)
      {
      return root.LookupChildValue(tag, null);
      }
    /// <summary>
    /// Value concatenates all text inside the child. A present but empty child returns "" rather
    /// than defaultValue.
    /// </summary>
    public static string LookupChildValue(this XElement root, string tag, string defaultValue)
      {
      XElement el = root.XElement(tag);
      if (el == null) return defaultValue;
      return el.Value;
      }

    /// <summary>
    /// Lookup uses local-name matching, so an existing child in any namespace is updated. A missing
    /// child is created through AcquireElement in the root's namespace and appended. Assigning
    /// Value replaces all of the child's content.
    /// </summary>
    public static void SetChildValue(this XElement root, string tag, string innerText)
      {
      XElement el = root.XElement(tag);

      // When IsNull accepts innerText, an absent child is left absent and a present one is
      // removed.
      if (el == null && innerText.IsNull()) return;
      if (el != null && innerText.IsNull())
        {
        el.Remove();
        return;
        }

      if (el == null)
        {
        el = root.AcquireElement(tag);
        }

      el.Value = innerText;

      }


    public static string LookupPathValue(this XElement root, string pstr, string defaultValue)
      {
      // The SyncPath built from pstr supplies the segment names that LookupPath walks.
      SyncPath spath = new SyncPath(pstr);
      XElement el = root.LookupPath(spath);
      if (el == null) return defaultValue;
      return el.Value;
      }

    /// <summary>
    /// Walks the SyncPath one segment at a time and always descends into the first matching child.
    /// A missing segment returns null at once, and an empty path returns root itself.
    /// </summary>
    public static XElement LookupPath(this XElement root, SyncPath spath)
      {
      XElement curr = root;
      IEnumerable<XElement> ls;
      foreach (String curname in spath)
        {
        ls = curr.XElements(curname);
        if (ls.Count() == 0) return null;
        curr = ls.First();
        }
      return curr;
      }


    /// <summary>
    /// Exact-XName lookup through ParseName. When nothing is found, the new child is inserted as
    /// the first child rather than the last.
    /// </summary>
    public static XElement AcquireHeadElement(this XElement root, string name)
      {
      XName fullname = root.ParseName(name);
      XElement el = root.Element(fullname);
      if (el != null) return el;
      return root.PrependElement(name);
      }

    /// <summary>
    /// Local-name lookup. A created child gets its name through a direct XName conversion, so it is
    /// in no namespace unless the name is in "{uri}local" form.
    /// </summary>
    public static XElement AcquireHeadXElement(this XElement root, string name)
      {
      XElement el = root.XElement(name);
      if (el != null) return el;
      return root.PrependXElement(name);
      }


    /// <summary>
    /// Appending counterpart of AcquireHeadElement, with the same exact-XName rule.
    /// </summary>
    public static XElement AcquireElement(this XElement root, string name)
      {
      XName fullname = root.ParseName(name);
      XElement el = root.Element(fullname);
      if (el != null) return el;
      return root.AddElement(name);
      }

    /// <summary>
    /// Appending counterpart of AcquireHeadXElement, with the same local-name lookup and
    /// no-namespace creation.
    /// </summary>
    public static XElement AcquireXElement(this XElement root, string name)
      {
      XElement el = root.XElement(name);
      if (el != null) return el;
      return root.AddXElement(name);
      }

    public static XElement PrependElement(this XElement root, string name)
      {
      XName fullname = root.ParseName(name);
      XElement child = new XElement(fullname);
      root.InsertAt(0, child);
      return child;
      }
    public static XElement PrependXElement(this XElement root, string name)
      {
      XElement child = new XElement(name);
      root.InsertAt(0, child);
      return child;
      }


    /// <summary>
    /// Three forms are accepted. "{uri}local" is taken as an expanded name. "p:local" requires p to
    /// be bound in scope, because an unbound prefix gives a null namespace whose NamespaceName is
    /// dereferenced.
    /// </summary>
    public static XName ParseName(this XElement root, string name)
      {
      if (name.StartsWith("{"))
        {
        return XName.Get(name);
        }
      else if (!name.Contains(":"))
        {
        XName xname0 = XName.Get(name, "");
        if (root.Attribute(xname0) != null)
          {
          return xname0;
          }
        else
          {
          return XName.Get(name, root.Name.NamespaceName);
          }
        }
      else
        {
        StringList ls = new StringList(name, StringParseMethod.Colon);
        string prefix = ls.TryGetAt(0, "");
        string localname = ls.TryGetAt(1, "");
        XNamespace ns = root.GetNamespaceOfPrefix(prefix);
        XName fullname = XName.Get(localname, ns.NamespaceName);
        return fullname;                  
        }
      }

    /// <summary>
    /// Appends one text node holding count non-breaking spaces (U+00A0), built by repeated
    /// concatenation. A count of zero or less still appends an empty text node. The node is
    /// returned so the caller can change it later.
    /// </summary>
    public static XText AddHardSpace(this XElement root, int count)
      {
      XText val = new XText("");
      for (int i = 0; i < count; i++)
        {
        val.Value = val.Value + '\u00a0';
        }
      root.Add(val);
      return val;
      }
    /// <summary>
    /// The child takes its XName from ParseName, so a plain name lands in the parent's namespace.
    /// </summary>
    public static XElement AddElement(this XElement root, string name)
      {
      XName fullname = root.ParseName(name);
      XElement child = new XElement(fullname);
      root.Add(child);
      return child;
      }

    /// <summary>
    /// The name is converted to an XName directly, so the child is in no namespace.
    /// </summary>
    public static XElement AddXElement(this XElement root, string name)
      {
      XElement child = new XElement(name);
      root.Add(child);
      return child;
      }

    /// <summary>
    /// Like AddElement, but the text is set before the child is attached.
    /// </summary>
    public static XElement AddElement(this XElement root, string name, string value)
      {
      XName fullname = root.ParseName(name);
      XElement child = new XElement(fullname);
      child.Value = value;
      root.Add(child);
      return child;
      }

    public static XElement AddXElement(this XElement root, string name, string value)
      {
      XElement child = new XElement(name);
      child.Value = value;
      root.Add(child);
      return child;
      }


    /// <summary>
    /// Like LookupPath, but a missing segment is created with a no-namespace XName and then queried
    /// again. Example: for path a/b/c on a root that has only a, b is created under a and c under
    /// b, and c is returned.
    /// </summary>
    public static XElement AcquirePath(this XElement root, SyncPath spath)
      {
      XElement curr = root;
      IEnumerable<XElement> ls;
      foreach (String name in spath)
        {
        ls = curr.XElements(name);
        if (ls.Count() == 0)
          {
          curr.Add(new XElement(name));
          }
        // This re-query finds either the existing first match or the element just added, because
        // the local-name lookup matches the new no-namespace child.
        curr = curr.XElements(name).First();
        }
      return curr;
      }

    /// <summary>
    /// Each direct "Url" child's Source attribute is resolved against refurl and cast to the
    /// concrete Url class, and ReadElement then reads the rest of the element into it. Each Url
    /// child must therefore carry Source, since a missing one gives null from GetResolvedUrl.
    /// </summary>
    public static IUrlList GetUrlList(this XElement self, IUrl refurl)
      {
      IUrlList list = new IUrlList();

      foreach (XElement urlElement in self.XElements("Url"))
        {
        IUrl url = urlElement.GetResolvedUrl("Source", refurl);
        Url url0 = (Url)url;
        url0.ReadElement(urlElement);
        list.Add(url0);
        }
      return list;
      }

    /// <summary>
    /// Returns null when the named container is absent but an empty list when it exists without Url
    /// children, so callers can tell the two apart.
    /// </summary>
    public static IUrlList GetResolvedUrls(this XElement self, string name, IUrl refurl)
      {
      XElement root2 = self.XElement(name);
      if (root2 == null) return null;
      return root2.GetResolvedUrls(refurl);
      }

    public static IUrlList GetResolvedUrls(this XElement self, IUrl refurl)
      {
      IUrlList result = new IUrlList();

      foreach (XElement urlElement in self.XElements("Url"))
        {
        IUrl url1 = Url.FromElement(urlElement, refurl);
        result.Add(url1);
        }
      return result;
      }

    /// <summary>
    /// A null list removes the first matching container. Any other list, even an empty one,
    /// acquires the container and rewrites its contents.
    /// </summary>
    public static void SetRelativeFileUrls(this XElement self, string name, IUrlList list, IUrl refurl)
      {
      if (list == null)
        {
        XElement root2 = self.XElement(name);
        if (root2 == null) return;
        root2.Remove();
        }
      else
        {
        XElement root2 = self.AcquireElement(name);
        root2.SetRelativeFileUrls(list, refurl);
        }
      }

    /// <summary>
    /// RemoveNodes clears every child node, including text and comments, but keeps attributes. A
    /// null list leaves the element empty.
    /// </summary>
    public static void SetRelativeFileUrls(this XElement self, IUrlList list, IUrl refurl)
      {
      self.RemoveNodes();
      if (list != null)
        {
        foreach (IUrl url1 in list)
          {
          self.Add(url1.ToElement(refurl));
          }
        }
      return;
      }

    /// <summary>
    /// Removes only the first child matching tag, then appends el at the end, so the replacement
    /// does not keep the old position. A null el just removes.
    /// </summary>
    public static void SetChild(this XElement self, string tag, XElement el)
      {
      XElement existing = self.XElement(tag);
      if (existing != null)
        {
        existing.Remove();
        }
      if (el != null)
        {
        self.Add(el);
        }
      }

    /// <summary>
    /// Returns the detached child so the caller can reuse it, or null when none matched.
    /// </summary>
    public static XElement RemoveChild(this XElement self, string tag)
      {
      XElement existing = self.XElement(tag);
      if (existing != null)
        {
        existing.Remove();
        }
      return existing;
      }

    /// <summary>
    /// The old child is removed before innerxml is parsed, so a parse failure (empty text or more
    /// than one root) leaves it removed. On success, for example SetChild("Data", "&lt;Item/&gt;")
    /// produces &lt;Data&gt;&lt;Item/&gt;&lt;/Data&gt;, and the wrapper is returned.
    /// </summary>
    public static XElement SetChild(this XElement self, string tag, string innerxml)
      {
      XElement existing = self.XElement(tag);
      if (existing != null)
        {
        existing.Remove();
        }

      XElement prototype = System.Xml.Linq.XElement.Parse(innerxml);
      XElement el = self.AcquireElement(tag);
      el.Add(prototype);
      return el;
      }


    /// <summary>
    /// A null name matches any child, a null att matches any attribute, and a null value matches
    /// any attribute value. Names are compared by local name only. The first child in document
    /// order with a qualifying attribute wins. Example: (null, "Key", "x") returns the first child
    /// whose Key attribute equals "x" through EqualStringValue.
    /// </summary>
    public static XElement GetChildWithAttribute(this XElement root, string name, string att, object value)
      {
      foreach (XElement child in root.Elements())
        {
        if (child.Name.LocalName == name || name == null)
          {
          foreach (XAttribute attribute in child.Attributes())
            {
            if (attribute.Name.LocalName == att || att == null)
              {
              if (value == null || attribute.Value.EqualStringValue(value))
                {
                return child;
                }
              }
            }
          }
        }
      return null;
      }

    /// <summary>
    /// After and Before add siblings, so self must have a parent or XObject throws. AfterHead and
    /// BeforeTail add first and last children. Any other value does nothing.
    /// </summary>
    public static void Insert(this XElement self, InsertTarget @where, XElement child)
      {
      switch (where)
        {
        case InsertTarget.After:
          self.AddAfterSelf(child);
          break;
        case InsertTarget.Before:
          self.AddBeforeSelf(child);
          break;
        case InsertTarget.AfterHead:
          self.AddFirst(child);
          break;
        case InsertTarget.BeforeTail:
          self.Add(child);
          break;
        }
      }

    /// <summary>
    /// idx counts element children only; text and comment nodes are ignored. With three children, 1
    /// inserts before the second and 3 appends, while anything above the count makes ElementAt
    /// throw.
    /// </summary>
    public static void InsertAt(this XElement self, int idx, XElement child)
      {
      if (idx == 0)
        {
        self.AddFirst(child);
        }
      else if (idx == self.Elements().Count())
        {
        self.Add(child);
        }
      else
        {
        XElement at = self.Elements().ElementAt(idx);
        at.AddBeforeSelf(child);
        }
      }

    


    #region  --------------------------------------------   Support for xaml, silverXaml, drill code   ------------------------------------- 

    /// <summary>
    /// Reads Style, strips one surrounding brace pair when present, then keeps what ToEndFromSpace
    /// returns, which is the reverse of the "DynamicResource name" form that SetXamlStyleName
    /// writes.
    /// </summary>
    public static String GetXamlStyleName (this XElement self)
      {
      string value = self.GetString("Style", null);
      if (value.IsNull()) return null;
      if (value.IsWrapped('{')) value = value.Unwrap(1);
      value = value.ToEndFromSpace();
      return value;
      }

    public static void SetXamlStyleName (this XElement self, String name)
      {
      // Setting an attribute value to null removes the attribute.
      if (name.IsNull()) self.SetAttributeValue("Style", null);
      else self.SetAttributeValue ("Style", "DynamicResource {0}".Fmt(name).Curly());
      }

    /// <summary>
    /// Style names are compared with ordinal ==, so a null style selects tagged elements that have
    /// no Style.
    /// </summary>
    public static IEnumerable<XElement> EnumerateElementsWithXamlStyle(this XElement self, String tag, String style)
      {
      foreach (XElement el in self.XDescendants(tag))
        {
        String property = el.GetXamlStyleName();
        if (property == style)
        yield return el;
        }
      }

    /// <summary>
    /// Parsing is case-insensitive. A missing value or any parse failure gives default(T), the zero
    /// value. Enum.Parse also accepts numeric strings, so "5" succeeds even when 5 is not a
    /// declared member.
    /// </summary>
    public static T GetExtendedPropertyEnum<T>(this XElement self, string name) where T : struct 
      {
      String value = self.GetExtendedProperty(name);
      if (value.IsNull()) return default (T); 
      try
        {
        return (T)Enum.Parse(typeof(T), value, true);
        }
      catch (Exception e)
        {
        return default(T);
        }
      }

    /// <summary>
    /// Like GetExtendedPropertyEnum, but a missing or unparsable value gives null instead of the
    /// zero member.
    /// </summary>
    public static T? GetExtendedPropertyNullableEnum<T>(this XElement self, string name) where T : struct 
      {
      String value = self.GetExtendedProperty(name);
      if (value.IsNull()) return default(T?);
      try
        {
        return (T?)Enum.Parse(typeof(T), value, true);
        }
      catch (Exception e)
        {
        return default(T?);
        }
      }

    /// <summary>
    /// Collects conditions from self and then each ancestor up to the root, merging them
    /// case-insensitively. The element's own conditions therefore come before those inherited from
    /// above.
    /// </summary>
    public static ConditionList GetComputedXamlConditions(this XElement self)
      {
      ConditionList val = new ConditionList();
      for (XElement curr = self; curr != null; curr = curr.Parent)
        {
        ConditionList one = curr.GetXamlConditions();
        val.AddUniqueNoCase(one);
        }
      return val;
      }

    public static ConditionList GetXamlConditions(this XElement self) 
      {
      // Conditions are stored as one string under the "Conditions" key of the Tag store.
      String symList = self.GetExtendedProperty ("Conditions");
      if (symList.IsNull()) return new ConditionList();
      return new ConditionList (symList);
      }

    public static void SetXamlConditions(this XElement self, IEnumerable<String> conds)
      {
      // A null sequence, an empty one, or one whose first item is null clears the stored
      // conditions instead of writing an empty list.
      if (conds == null || conds.FirstOrDefault() == null)
        {
        self.SetExtendedProperty ("Conditions", null);
        return;
        }

      ConditionList conds0 = new ConditionList(conds);
      String symList = conds0.ToString();
      self.SetExtendedProperty ("Conditions", symList);
      }

    /// <summary>
    /// A missing property and an unparsable one both give false.
    /// </summary>
    public static bool GetExtendedPropertyBool(this XElement self, string name)
      {
      string value = self.GetExtendedProperty(name);
      if (value.IsNull()) return false;
      return value.GetBoolValue(false);
      }


    /// <summary>
    /// Extended properties live in the Tag attribute as text parsed by CustomStringDictionary. A
    /// missing Tag yields the empty default, which goes through IsNull before any dictionary is
    /// parsed. The XAML null markup "{x:Null}" counts as an empty store.
    /// </summary>
    public static string GetExtendedProperty(this XElement self, string name)
      {
      string tag = self.GetString("Tag", "");
      if (tag.IsNull())  return null;

      if (tag == "{x:Null}") tag = "";
      CustomStringDictionary strs = new CustomStringDictionary(tag);
      return strs.GetString(name, null);
      }


    /// <summary>
    /// Read-modify-write of the whole Tag string. Clearing a key when no Tag exists returns early
    /// so no Tag is created. Otherwise the dictionary is parsed, the key is set or removed, and the
    /// serialized dictionary replaces whatever Tag held.
    /// </summary>
    public static void SetExtendedProperty(this XElement self, string name, object val)
      {
      string tag = self.GetString("Tag", "");

      string value = val.GetStringValue(null);
      if (value.IsNull() && tag.IsNull()) return;

      if (tag == "{x:Null}") tag = "";
      CustomStringDictionary strs = new CustomStringDictionary(tag);
      if (value.IsNull())
        {
        if (strs.ContainsKey(name)) strs.Remove(name);
        }
      else
        {
        strs[name] = value;
        }
      self.SetAttributeValue("Tag", strs.ToString());

      }


    /// <summary>
    /// Builds a Paragraph with an optional style and a single Run holding text, both in the
    /// parent's namespace through ParseName. The Paragraph is returned, not the Run.
    /// </summary>
    public static XElement AddXamlParagraph(this XElement self, String style, String text)
      {
      XElement el0 = self.AddElement("Paragraph");
      if (!style.IsNull()) el0.SetXamlStyleName(style);
      XElement el = el0.AddElement("Run");
      el.Value = text;
      return el0;
      }

    public static XElement AddXamlButton(this XElement self, String style, String text)
      {
      XElement el;
      // In WPF flow documents, Section, FlowDocument, TableCell and ListItem hold blocks, so the
      // button is wrapped in a BlockUIContainer. Any other parent, such as a Paragraph, gets an
      // InlineUIContainer.
      if (self.Name.LocalName == "Section" || self.Name.LocalName == "FlowDocument" || self.Name.LocalName == "TableCell" || self.Name.LocalName == "ListItem")
        {
        el = self.AddElement("BlockUIContainer");
        }
      else
        {
        el = self.AddElement("InlineUIContainer");
        }
      // The Button carries the text as content and is left aligned. The Button is returned rather
      // than its container.
      XElement el0 = el.AddElement("Button");

      if (!style.IsNull()) el0.SetXamlStyleName(style);
      el0.SetAttributeValue("HorizontalAlignment", "Left");

      el0.Value = text;
      return el0;
      }

    #endregion


    /// <summary>
    /// Handles only paths whose first segment is "attribute". The second segment names the
    /// attribute, which is read through GetString, and any other path gives null.
    /// </summary>
    public static object LookupProperty(this XElement root, SyncPath spath, bool useDefault)
      {
      if (spath[0] == "attribute")
        {
        String aname = spath[1];
        return root.GetString(aname);
        }
      return null;
      }

    /// <summary>
    /// Returns true only for "attribute" paths. The name is cast straight to XName rather than
    /// parsed, so it is a no-namespace name, and a null value removes the attribute.
    /// </summary>
    public static bool SetProperty(this XElement root, SyncPath spath, object value)
      {
      if (spath[0] == "attribute")
        {
        String aname = spath[1];

        if (value == null)
          {
          root.SetAttributeValue((XName)aname, null);
          }
        else
          {
          root.SetAttributeValue((XName)aname, Value.GetStringValue(value));
          }
        return true;
        }
      return false;
      }

    #region   ---------------------   Get thr generic value   ------------------------------          

    /// <summary>
    /// The attribute is found by plain no-namespace name, not through ParseName. Parsing is
    /// case-insensitive, and a missing or unparsable value gives null.
    /// </summary>
    public static Nullable<T> GetNullableEnum<T>(this XElement root, string name) where T : struct
      {
      XAttribute attr = root.Attribute(name);
      if (attr == null) return null;
      try
        {
        return (T)Enum.Parse(typeof(T), attr.Value, true);
        }
      catch (Exception e)
        {
        return null;
        }
      }
    /// <summary>
    /// A missing or unparsable attribute gives defValue.
    /// </summary>
    public static T GetEnum<T>(this XElement root, string name, T defValue) where T : struct
      {
      XAttribute attr = root.Attribute(name);
      if (attr == null) return defValue;
      try
        {
        return (T)Enum.Parse(typeof(T), attr.Value, true);
        }
      catch (Exception e)
        {
        return defValue;
        }
      }

    /// <summary>
    /// A missing or unparsable attribute gives default(T).
    /// </summary>
    public static T GetEnum<T>(this XElement root, string name) where T : struct
      {
      XAttribute attr = root.Attribute(name);
      if (attr == null) return default(T);
      try
        {
        return (T)Enum.Parse(typeof(T), attr.Value, true);
        }
      catch (Exception e)
        {
        return default(T);
        }
      }

    /// <summary>
    /// NaN marks a missing attribute. Callers must test it with double.IsNaN, since NaN never
    /// compares equal to itself.
    /// </summary>
    public static double GetNaNDouble(this XElement root, string name)
      {
      return root.GetDouble(name, double.NaN);
      }

    /// <summary>
    /// Null means the attribute is absent. A present but unparsable value falls back to -1, so
    /// "abc" gives -1 rather than null.
    /// </summary>
    public static Nullable<Int32> GetNullableInt(this XElement root, string name)
      {
      XName fullname = root.ParseName(name);
      XAttribute attr = root.Attribute(fullname);
      if (attr == null) return null;
      return Value.GetIntValue(attr.Value, -1);
      }

    /// <summary>
    /// Null means absent; an unparsable value gives NaN.
    /// </summary>
    public static Nullable<double> GetNullableDouble(this XElement root, string name)
      {
      XName fullname = root.ParseName(name);
      XAttribute attr = root.Attribute(fullname);
      if (attr == null) return null;
      return Value.GetDoubleValue(attr.Value, double.NaN);
      }

    public static double GetDouble(this XElement root, string name, double d)
      {
      XName fullname = root.ParseName(name);
      XAttribute attr = root.Attribute(fullname);
      if (attr == null) return d;
      return Value.GetDoubleValue(attr.Value, d);
      }

    /// <summary>
    /// Null means absent; an unparsable value gives DateTime.MinValue.
    /// </summary>
    public static DateTime? GetDateTime(this XElement root, string name)
      {
      XName fullname = root.ParseName(name);
      XAttribute attr = root.Attribute(fullname);
      if (attr == null) return null;
      return Value.GetDateTimeValue(attr.Value, DateTime.MinValue);
      }
    public static int GetInt(this XElement root, string name, int d)
      {
      XName fullname = root.ParseName(name);
      XAttribute attr = root.Attribute(fullname);
      if (attr == null) return d;
      return Value.GetIntValue(attr.Value, d);
      }
    public static bool GetBool(this XElement root, string name, bool d)
      {
      XName fullname = root.ParseName(name);
      XAttribute attr = root.Attribute(fullname);
      if (attr == null) return d;
      return Value.GetBoolValue(attr.Value, d);
      }

    /// <summary>
    /// The URL is taken as written and not resolved. Only a missing attribute gives null, so an
    /// empty value still produces a Url.
    /// </summary>
    public static IUrl GetUrl(this XElement src, string name)
      {
      string media = src.GetString(name, (string)null);
      if (media == null) return null;
      IUrl myUrl = new Url(media);
      return myUrl;
      }

    /// <summary>
    /// Stores the URL relative to parent under a plain attribute name; null removes the attribute.
    /// </summary>
    public static void SetRelativeUrl(this XElement self, string name, IUrl value, IUrl parent)
      {
      if (value == null)
        {
        self.SetAttributeValue(name, null);
        return;
        }
      self.SetAttributeValue(name, value.ToRelative(parent));
      }


    #endregion


    #region   ---------------------   Set by a generic value   ------------------------------          


    /// <summary>
    /// A null d removes the attribute.
    /// </summary>
    public static void SetAttribute(this XElement self, String name, String d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, d);
      }
    /// <summary>
    /// Non-null values are formatted with T's own ToString, unlike the overloads below, which
    /// format through Value.GetStringValue. A null argument removes the attribute.
    /// </summary>
    public static void SetAttribute<T>(this XElement self, String name, Nullable <T> arg) where T : struct
      {
      XName fullname = self.ParseName(name);

      if (arg == null)
        {
        self.SetAttributeValue(fullname, null);
        }
      else self.SetAttributeValue(fullname, arg.ToString());

      }

    /// <summary>
    /// All of these typed overloads resolve the name through ParseName and format the value through
    /// Value.GetStringValue.
    /// </summary>
    public static void SetAttribute(this XElement self, String name, IUrl d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, bool d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, int d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, decimal d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, float d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, Nullable<float> d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, double d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, Nullable<double> d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, DateTime d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, Nullable<DateTime> d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }
    public static void SetAttribute(this XElement self, String name, StringList d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }

    /// <summary>
    /// Takes object, so any boxed enum value can be written through the same formatting path.
    /// </summary>
    public static void SetEnum(this XElement self, String name, object d)
      {
      XName fullname = self.ParseName(name);
      self.SetAttributeValue(fullname, Value.GetStringValue(d));
      }

    #endregion


    //
    // single element Set  
    //

    public static void SetRelativeFileUrl(this XElement self, string name, IUrl value, IUrl uf)
      {
      // Unlike SetRelativeUrl, the name goes through ParseName, and the value is made relative
      // with ToRelativeFile. A null value removes the attribute.
      XName fullname = self.ParseName(name);
      if (value == null)
        {
        self.SetAttributeValue(fullname, null);
        return;
        }
      self.SetAttributeValue(fullname, value.ToRelativeFile(uf));
      }



    #region  ---------------------    Various Get from special styles ----------------------

    /// <summary>
    /// Never returns null. A missing or IsNull value gives an empty list that uses the same parse
    /// method m.
    /// </summary>
    public static StringList GetStringList(this XElement src, string name, StringParseMethod m)
      {
      string value = src.GetString(name, (string)null);
      if (value.IsNull())
        {
        return new StringList(m);
        }
      else
        return new StringList(value, m);
      }


    /// <summary>
    /// Converts the attribute value with ToAbsolute against parent; a missing attribute gives null.
    /// </summary>
    public static IUrl GetUrl(this XElement src, string name, IUrl parent)
      {
      string media = src.GetString(name, (string)null);
      if (media == null) return null;
      IUrl myUrl = new Url(media);
      myUrl = myUrl.ToAbsolute(parent);
      return myUrl;
      }

    /// <summary>
    /// Converts the attribute value with ToResolved against parent; a missing attribute gives null.
    /// </summary>
    public static IUrl GetResolvedUrl(this XElement src, string name, IUrl parent)
      {
      string media = src.GetString(name, (string)null);
      if (media == null)
        {
        return null;
        }
      IUrl myUrl = new Url(media);
      myUrl = myUrl.ToResolved(parent);
      return myUrl;
      }

    /// <summary>
    /// A leading "/" makes the URL relative to root, combined after stripping the slash, so
    /// "/img/a.png" becomes Url(root, "img/a.png"). Any other value is resolved against parent, as
    /// in GetResolvedUrl.
    /// </summary>
    public static IUrl GetRootUrl(this XElement src, string name, IUrl root, IUrl parent)
      {
      string media = src.GetString(name, (string)null);
      if (media == null) return null;
      IUrl myUrl = new Url(media);

      if (media.StartsWith("/"))
        {
        myUrl = new Url(root,media.Substring (1));
        }
      else
        {
        myUrl = myUrl.ToResolved(parent);
        }
      return myUrl;
      }
    #endregion


    #region  ---------------------   Get from Xml Attribute Value ----------------------

    /// <summary>
    /// Returns null when the attribute is absent.
    /// </summary>
    public static string GetString(this XElement root, string name)
      {
      return root.GetString(name, null);
      }

    public static string GetString(this XElement root, string name, string d)
      {
      XAttribute attr;

      // Only prefixed names go through ParseName. Plain names are looked up with no namespace,
      // which is where unprefixed attributes live regardless of the element's namespace.
      if (name.Contains(":"))
        {
        XName fullname = root.ParseName(name);
        attr = root.Attribute(fullname);
        }
      else
        {
        attr = root.Attribute(name);
        }

      if (attr == null) return d;
      return attr.Value;
      }


    #endregion

    }

  }
