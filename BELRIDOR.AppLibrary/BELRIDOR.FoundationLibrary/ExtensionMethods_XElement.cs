/*
 * Extension methods on LINQ to XML elements that read and write typed values stored either as
 * attributes or as child element text, find and create children, and edit XAML-style markup
 * (styles, a property bag kept in Tag, conditions, paragraphs, buttons). Most lookups pass the
 * name string through ParseName, which turns "prefix:local" into a namespace-qualified XName using
 * the prefixes in scope, and puts a plain name in the element's own namespace unless an
 * unqualified attribute of that name exists. The X-prefixed finders (XElements, XElement,
 * XDescendants) instead match plain names on local name alone, in any namespace, so they can find
 * children that the ParseName-based Element lookups miss. Setters pair with getters: a null or
 * absent value usually removes the attribute or child, and the Acquire methods return an existing
 * child or create one so callers can write into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary
{
   public static class ExtensionMethods_XElement
   {
      /// <summary>
      /// Handles only paths whose first segment is "attribute": it returns the attribute named by
      /// the second segment as a string, or null when that attribute is absent. Any other path
      /// yields null.
      /// </summary>
      public static object LookupProperty(this XElement root, SyncPath spath, bool useDefault)
      {
         if (spath[0] == "attribute") 
         {
            string attname = spath[1];
            return GetString(root, attname);
         }

         return null;
      }



      /// <summary>
      /// Write counterpart of LookupProperty. For an "attribute" path it sets the attribute named
      /// by the second segment from the string form of value, or removes it when value is null, and
      /// returns true. Any other path leaves the element untouched and returns false.
      /// </summary>
      public static bool SetProperty(this XElement root, SyncPath spath, object value)
      {
         if (spath[0] == "attribute") 
         {
            string attname = spath[1];
            if (value == null)
            {
               root.SetAttributeValue(attname, null);
            } 
            else
            { 
               root.SetAttributeValue(attname, value.GetStringValue());
            }
            return true;
         }

         return false;
      }




      /// <summary>
      /// Deep copy made by re-reading the element through an XmlReader, so the result has no parent
      /// and changing it does not change the source tree.
      /// </summary>
      public static XElement XmlClone(this XElement self)
      {
         return System.Xml.Linq.XElement.Load(self.CreateReader());
      }

      /// <summary>
      /// Adds prefix to the space-separated mc:Ignorable list, but only when both prefix and "mc"
      /// resolve to namespaces in scope; otherwise it returns without change. AddUnique keeps
      /// repeated calls from listing the prefix twice.
      /// </summary>
      public static void AssureIgnorable(this XElement root, string prefix)
      {
         // get namespace for prefix, if it doesnt exist return..
         if (root.GetNamespaceOfPrefix(prefix) == null)
         {
            return;
         }

         if (root.GetNamespaceOfPrefix("mc") == null)
         {
            return;
         }

         // The qualified name goes through ParseName, which needs the mc prefix to be bound; the
         // check above makes sure it is. A missing attribute comes back as null and is handed to
         // StringList as it is.
         string ignore = root.GetString("mc:Ignorable");

         StringList sl = new StringList(ignore, StringParseMethod.Space);
         sl.AddUnique(prefix);

         root.SetAttribute("mc:Ignorable", sl.ToString());
      }


      /// <summary>
      /// Declares xmlns:prefix = ns on root only when prefix does not already resolve there, which
      /// includes declarations inherited from ancestors. An existing binding is kept, even if it
      /// points to a different namespace.
      /// </summary>
      public static void AssureNamespace(this XElement root, string prefix, string ns)
      {
         // get namespace for prefix, if it doesnt exist add it
         if (root.GetNamespaceOfPrefix(prefix) == null)
         {
            // The attribute name is the prefix placed in the reserved xmlns namespace, which LINQ
            // to XML writes out as xmlns:prefix.
            XName xn = XName.Get(prefix, XNamespace.Xmlns.NamespaceName);
            root.SetAttributeValue(xn, ns);
         }
      }

      /// <summary>
      /// Lazily yields the direct children that match tag. A tag with a colon is resolved to a full
      /// XName and matched exactly. A plain tag matches on local name in any namespace, so "Run"
      /// finds both an unqualified Run and one in a default namespace.
      /// </summary>
      public static IEnumerable<XElement> XElements(this XElement root, string tag)
      {
         // is it a fully-qualified name?
         if (tag.Contains(':'))
         {
            XName xname = root.ParseName(tag);
            foreach (XElement x in root.Elements(xname))
            {
               yield return x;
            }
         }
         else
         {
            // no, just take comparison of local names
            foreach (XElement x in root.Elements())
            {
               if (x.Name.LocalName == tag)
               {
                  yield return x;
               }
            }
         }
      }

      /// <summary>
      /// First direct child matching tag by the same rules as XElements, or null when none matches.
      /// </summary>
      public static XElement XElement(this XElement root, string tag)
      {
         // is it a fully-qualified name?
         if (tag.Contains(':'))
         {
            XName xname = root.ParseName(tag);
            return root.Element(xname);
         }

         return root.XElements(tag).FirstOrDefault();
      }

      /// <summary>
      /// Same matching as XElements, applied to all descendants in document order rather than to
      /// direct children only.
      /// </summary>
      public static IEnumerable<XElement> XDescendants(this XElement root, string tag)
      {
         // is it a fully-qualified name?
         if (tag.Contains(':'))
         {
            XName xname = root.ParseName(tag);
            foreach (XElement x in root.Descendants(xname))
            {
               yield return x;
            }
         }
         else
         {
            // no, just take comparison of local names
            foreach (XElement x in root.Descendants())
            {
               if (x.Name.LocalName == tag)
               {
                  yield return x;
               }
            }
         }
      }

      /// <summary>
      /// First matching descendant in document order, or null.
      /// </summary>
      public static XElement XDescendant(this XElement root, string tag)
      {
         // is it a fully-qualified name?
         if (tag.Contains(':'))
         {
            XName xname = root.ParseName(tag);
            return root.Descendants(xname).FirstOrDefault();
         }

         return root.XDescendants(tag).FirstOrDefault();
      }



      public static string LookupChildValue(this XElement root, string tag)
      {
         return LookupChildValue(root, tag, null);
      }

      /// <summary>
      /// Text of the first child matching tag, or defaultValue when no child matches.
      /// XElement.Value joins all descendant text, and an empty child gives an empty string, not
      /// the default.
      /// </summary>
      public static string LookupChildValue(this XElement root, string tag, string defaultValue)
      {
         XElement x = XElement(root, tag);

         if (x == null)
         {
            return defaultValue;
         }

         return x.Value;
      }


      /// <summary>
      /// Sets the text of the child matching tag and creates the child if needed. A value that
      /// IsNull reports as null removes an existing child instead, and does nothing when there is
      /// no child.
      /// </summary>
      public static void SetChildValue(this XElement root, string tag, string innerText)
      {
         XElement x = XElement(root, tag);
         
         // return on attempt to set null where no element is..
         if (x == null && innerText.IsNull())
         {
            return;
         }

         // remove on attempt to set null where element exists..
         if (x != null && innerText.IsNull())
         {
            x.Remove();
            return;
         }

         if (x == null)
         {
            // The child is created through AcquireElement, whose lookup uses ParseName. A plain
            // tag therefore takes root's namespace, unless root carries an unqualified attribute
            // with the same name.
            x = AcquireElement(root, tag);
         }

         x.Value = innerText;
      }



      /// <summary>
      /// Follows pstr, read as a SyncPath of child names from root, and returns the text of the
      /// element it reaches. Returns defaultValue as soon as any step is missing.
      /// </summary>
      public static string LookupPathValue(this XElement root, string pstr, string defaultValue)
      {
         SyncPath sp = new SyncPath(pstr);
         XElement result = LookupPath(root, sp);
         if (result == null)
         {
            return defaultValue;
         }

         return result.Value;
      }



      /// <summary>
      /// Walks one level per path segment, each time going into the first child that XElements
      /// matches. Returns null as soon as a segment has no match, and returns root itself for an
      /// empty path.
      /// </summary>
      public static XElement LookupPath(this XElement root, SyncPath spath) 
      { 
         foreach (string name in spath)
         {
            IEnumerable<XElement> v = root.XElements(name);
            // Count() enumerates every match of the segment only to test for emptiness; First()
            // then starts the enumeration again.
            if (v.Count() == 0)
            {
               return null;
            }

            root = v.First();
         }
         return root;
      }


      /// <summary>
      /// Returns the child with the ParseName-qualified name. When it is missing, a new child is
      /// created as the first child rather than the last.
      /// </summary>
      public static XElement AcquireHeadElement(this XElement root, string name)
      {
         XName xn = root.ParseName(name);
         XElement result = root.Element(xn);
         if (result != null)
         {
            return result;
         }

         return root.PrependElement(name);
      }

      /// <summary>
      /// Like AcquireHeadElement, but the lookup uses local-name matching and creation goes through
      /// PrependXElement. That method converts the name string directly to an XName, so the new
      /// child is in no namespace unless the name is written as {namespace}local.
      /// </summary>
      public static XElement AcquireHeadXElement(this XElement root, string name)
      {
         XElement result = XElement(root, name);
         if (result != null)
         {
            return result;
         }

         return root.PrependXElement(name);
      }

      /// <summary>
      /// Get-or-create by the ParseName-qualified name; a new child is appended after the existing
      /// children.
      /// </summary>
      public static XElement AcquireElement(this XElement root, string name)
      {
         XName xn = root.ParseName(name);
         XElement result = root.Element(xn);
         if (result != null)
         {
            return result;
         }

         return root.AddElement(name);
      }

      /// <summary>
      /// Get-or-create using the local-name lookup. A new child is built from the raw name string,
      /// so it lands in no namespace unless the name is written as {namespace}local.
      /// </summary>
      public static XElement AcquireXElement(this XElement root, string name)
      {
         XElement result = XElement(root, name);
         if (result != null)
         {
            return result;
         }

         return root.AddXElement(name);
      }




      /// <summary>
      /// Builds an element named through ParseName and inserts it at element index 0 through
      /// InsertAt, which places it ahead of any text nodes as well.
      /// </summary>
      public static XElement PrependElement(this XElement root, string name)
      {
         XName xn = root.ParseName(name);
         XElement result = new XElement(xn);
         root.InsertAt(0, result);
         return result;
      }

      /// <summary>
      /// Same as PrependElement, but the name string is converted directly instead of going through
      /// ParseName.
      /// </summary>
      public static XElement PrependXElement(this XElement root, string name)
      {
         XElement result = new XElement(name);
         root.InsertAt(0, result);
         return result;
      }



      /// <summary>
      /// Turns a name string into an XName relative to root and handles three forms.
      /// "{namespace}local" goes to XName.Get unchanged. A name without a colon is a local name.
      /// "prefix:local" has its prefix looked up in the scope of root.
      /// </summary>
      public static XName ParseName(this XElement root, string name)
      {
         if (name.StartsWith("{"))
         {
            return XName.Get(name);
         }

         if (!name.Contains(":"))
         {
            // if there is an attribute in the current document

            XName xn = XName.Get(name, "");
            // For a plain name, an existing unqualified attribute of that name wins, so the
            // attribute getters and setters keep addressing it. Without such an attribute the name
            // is put in root's own namespace. Example: for root {urn:a}Doc with no Title
            // attribute, "Title" becomes {urn:a}Title.
            if (root.Attribute(xn) != null)
            {
               return xn;
            }

            // else use current namespace
            return XName.Get(name, root.Name.NamespaceName);
         }

         // split the name into a namespace and a local identifier

         StringList l = new StringList(name, StringParseMethod.Colon);
         // The colon-split list supplies the prefix and the local part. For "mc:Ignorable" the
         // prefix is "mc" and the local name is "Ignorable", qualified with whatever namespace mc
         // is bound to at root.
         string prefix = l.TryGetAt(0, "");
         string local = l.TryGetAt(1, "");

         
         XNamespace xns = root.GetNamespaceOfPrefix(prefix);
         return XName.Get(local, xns.NamespaceName);
      }


      /// <summary>
      /// Appends one text node holding count non-breaking spaces (U+00A0) and returns it so callers
      /// can change it later. Example: count 3 gives three such characters; a count of zero or less
      /// appends an empty text node.
      /// </summary>
      public static XText AddHardSpace(this XElement root, int count)
      {
         XText t = new XText("");
         for (int i = 0; i < count; i++)
         {
            t.Value += '\u00A0';
         }
         root.Add(t);
         return t;
      }




      /// <summary>
      /// Appends a new last child whose name goes through ParseName and returns it.
      /// </summary>
      public static XElement AddElement(this XElement root, string name)
      {
         XName xn = root.ParseName(name);
         XElement result = new XElement(xn);
         root.Add(result);
         return result;
      }

      /// <summary>
      /// Appends a new last child named by the raw string converted to an XName, and returns it.
      /// </summary>
      public static XElement AddXElement(this XElement root, string name)
      {
         XElement result = new XElement(name);
         root.Add(result);
         return result;
      }


      /// <summary>
      /// The value is set before the child is attached, so the returned element already holds its
      /// text when it is added.
      /// </summary>
      public static XElement AddElement(this XElement root, string name, string value)
      {
         XName xn = root.ParseName(name);
         XElement result = new XElement(xn);
         result.Value = value;
         root.Add(result);
         return result;
      }

      public static XElement AddXElement(this XElement root, string name, string value)
      {
         XElement result = new XElement(name);
         result.Value = value;
         root.Add(result);
         return result;
      }



      /// <summary>
      /// Get-or-create along a path. For each segment it adds a child when XElements finds no
      /// match, then goes into the first match, and finally returns the deepest element. Existing
      /// elements are reused, so a second call with the same path creates nothing.
      /// </summary>
      public static XElement AcquirePath(this XElement root, SyncPath spath)
      {
         XElement result = root;
         foreach (string str in spath)
         {
            if (XElements(result, str).Count() == 0)
            {
               // The new child's name is parsed against root, the starting element, not against
               // the current level. Its namespace therefore comes from root's scope and from
               // root's own namespace.
               XName xn = root.ParseName(str);
               result.Add(new XElement(xn));
            }
            result = XElements(result, str).First();
         }
         return result;
      }




      /// <summary>
      /// Builds a list from every direct "Url" child. The Source attribute of each one is resolved
      /// against refurl, cast to the concrete Url, and then given the rest of its data by
      /// ReadElement.
      /// </summary>
      public static IUrlList GetUrlList(this XElement self, IUrl refurl)
      {
         IUrlList uucol = new IUrlList();

         foreach (XElement xe in self.XElements("Url"))
         {
            Url itm = (Url) xe.GetResolvedUrl("Source", refurl);
            itm.ReadElement(xe);
            uucol.Add(itm);
         }

         return uucol;
      }

      /// <summary>
      /// Tells absence apart from emptiness: returns null when no child named name exists, and
      /// otherwise the list read from its Url children, which may be empty.
      /// </summary>
      public static IUrlList GetResolvedUrls(this XElement self, string name, IUrl refurl)
      {
         XElement z = self.XElement(name);
         if (z == null)
         {
            return null;
         }

         return z.GetResolvedUrls(refurl);
      }

      /// <summary>
      /// Each "Url" child becomes an IUrl through Url.FromElement against refurl, in document
      /// order.
      /// </summary>
      public static IUrlList GetResolvedUrls(this XElement self, IUrl refurl)
      {
         IUrlList uucol = new IUrlList();

         foreach (XElement xe in self.XElements("Url"))
         {
            IUrl itm = Url.FromElement(xe, refurl);
            uucol.Add(itm);
         }

         return uucol;
      }

      



      /// <summary>
      /// Writes list as a container child named name, with one element per URL. A null list removes
      /// the container when it exists. An empty, non-null list leaves an empty container.
      /// </summary>
      public static void SetRelativeFileUrls(this XElement self, string name, IUrlList list, IUrl refurl)
      {
         if (list == null)
         {
            XElement x = self.XElement(name);
            if (x == null)
            {
               return;
            }
            x.Remove();
            return;
         }

         XElement xlist = self.AcquireElement(name);
         SetRelativeFileUrls(xlist, list, refurl);
      }





      /// <summary>
      /// RemoveNodes clears every existing child node, text included, before the URLs are written.
      /// The element then has exactly one child per list entry, each made by ToElement relative to
      /// refurl.
      /// </summary>
      public static void SetRelativeFileUrls(this XElement self, IUrlList list, IUrl refurl)
      {
         self.RemoveNodes();

         if (list != null)
         {
            foreach (IUrl uu in list)
            {
               // add to the list..
               self.Add(uu.ToElement(refurl));
            }
         }
      }








      /// <summary>
      /// Replaces the first child matching tag with el; only that first match is removed. el is
      /// appended as the last child, so it does not keep the old position, and its name need not
      /// equal tag. A null el only removes.
      /// </summary>
      public static void SetChild(this XElement self, string tag, XElement el)
      {
         XElement r = XElement(self, tag);
         if (r != null)
         {
            r.Remove();
         }

         if (el != null)
         {
            self.Add(el);
         }
      }

      /// <summary>
      /// Removes and returns the first child matching tag, or returns null when there is none.
      /// </summary>
      public static XElement RemoveChild(this XElement self, string tag)
      {
         XElement r = XElement(self, tag);
         if (r != null)
         {
            r.Remove();
         }

         return r;
      }

      /// <summary>
      /// Replaces the child matching tag with a fresh container that holds the parsed markup.
      /// innerxml must be a single well-formed element, because XElement.Parse throws otherwise,
      /// and by then the old child has already been removed.
      /// </summary>
      public static XElement SetChild(this XElement self, string tag, string innerxml)
      {
         XElement r = XElement(self, tag);
         if (r != null)
         {
            r.Remove();
         }

         XElement r2 = System.Xml.Linq.XElement.Parse(innerxml);

         // AcquireElement looks up by the ParseName-qualified name. If a second child with the
         // same tag survived the removal above, it may be reused instead of a new one being
         // created.
         XElement acq = self.AcquireElement(tag);
         acq.Add(r2);

         return acq;
      }

      /// <summary>
      /// Returns the first direct child that has local name name and an attribute with local name
      /// att whose value EqualStringValue matches value. A null name, att or value each acts as a
      /// wildcard. A child with no attributes never matches, even when all three are null.
      /// </summary>
      public static XElement GetChildWithAttribute(this XElement root, string name, string att, object value)
      {
         foreach (XElement x in root.Elements())
         {
            if (x.Name.LocalName == name || name == null)
            {
               foreach (XAttribute a in x.Attributes())
               {
                  if (a.Name.LocalName == att || att == null)
                  {
                     if (value == null || a.Value.EqualStringValue(value))
                     {
                        return x;
                     }
                  }
               }
            }
         }

         return null;
      }


      /// <summary>
      /// After and Before insert child as a sibling, which needs self to have a parent; LINQ to XML
      /// throws otherwise. AfterHead and BeforeTail insert it as the first or last child. Other
      /// enum values do nothing.
      /// </summary>
      public static void Insert(this XElement self, InsertTarget where, XElement child)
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
      /// idx counts element children only and ignores text and other nodes. 0 puts child before
      /// every node, an idx equal to the element count appends it, and any other index places it
      /// before the element now at idx. Example: with elements A, B, C, idx 1 inserts between A and
      /// B; an idx past the count throws from ElementAt.
      /// </summary>
      public static void InsertAt(this XElement self, int idx, XElement child)
      {
         if (idx == 0)
         {
            self.AddFirst(child);
            return;
         }

         if (idx == self.Elements().Count())
         {
            self.Add(child);
            return;
         }

         XElement tgt = self.Elements().ElementAt(idx);
         tgt.AddBeforeSelf(child);
      }


      


      /// <summary>
      /// Reads the Style attribute, removes its braces when IsWrapped finds them, and passes the
      /// rest through ToEndFromSpace. A missing or null-ish Style gives null.
      /// </summary>
      public static string GetXamlStyleName(this XElement self)
      {
         string sty = self.GetString("Style", null);
         if (sty.IsNull())
         {
            return null;
         }

         if (sty.IsWrapped('{'))
         {
            sty = sty.Unwrap(1);
         }

         sty = sty.ToEndFromSpace();

         return sty;
      }

      /// <summary>
      /// A null-ish name removes the Style attribute. Any other name is written as a
      /// DynamicResource reference to name, wrapped by Curly.
      /// </summary>
      public static void SetXamlStyleName(this XElement self, string name)
      {
         if (name.IsNull())
         {
            self.SetAttributeValue("Style", null);
            return;
         }

         self.SetAttributeValue("Style", "DynamicResource {0}".Fmt(name).Curly());
      }


      /// <summary>
      /// enumerate elements that have a style like [style], with prefix and no namespace and such..
      /// tag is the name of the xml tag
      /// </summary>
      public static IEnumerable<XElement> EnumerateElementsWithXamlStyle(this XElement self, string tag, string style)
      {
         // The reduced name from GetXamlStyleName is compared with ==, so the match is exact and
         // case-sensitive. A null style selects the elements that have no Style value.
         foreach (XElement el in self.XDescendants(tag))
         {
            string xamlStyleName = el.GetXamlStyleName();
            if (xamlStyleName == style)
            {
               yield return el;
            }
         }
      }





      /// <summary>
      /// Reads an enum from the Tag property bag, ignoring case. A missing entry, or text that
      /// Enum.Parse rejects, gives default(T). Enum.Parse also accepts numeric strings and
      /// comma-separated names.
      /// </summary>
      public static T GetExtendedPropertyEnum<T>(this XElement self, string name) where T : struct
      {
         string val = self.GetExtendedProperty(name);
         if (val.IsNull())
         {
            return default(T);
         }

         try
         {
            return (T)Enum.Parse(typeof(T), val, true);
         }
         catch (Exception)
         {
            return default(T);
         }
      }


      /// <summary>
      /// Same as GetExtendedPropertyEnum, but a missing or unparsable entry comes back as null
      /// instead of default(T), so callers can tell it apart from the enum's zero value.
      /// </summary>
      public static T? GetExtendedPropertyNullableEnum<T>(this XElement self, string name) where T : struct
      {
         string val = self.GetExtendedProperty(name);
         if (val.IsNull())
         {
            return null;
         }

         try
         {
            return (T)Enum.Parse(typeof(T), val, true);
         }
         catch (Exception)
         {
            return null;
         }
      }

      

      /// <summary>
      /// Merges the conditions of self and then of each ancestor up to the top of the tree through
      /// AddUniqueNoCase, nearest element first. An element therefore also carries the conditions
      /// set on every element that contains it.
      /// </summary>
      public static ConditionList GetComputedXamlConditions(this XElement self)
      {
         ConditionList cl = new ConditionList();

         // iterate through self, and containing parents until we reach the top
         for (XElement el = self; el != null; el = el.Parent)
         {
            // for all non-null, merge into computed condition list
            ConditionList mycl = el.GetXamlConditions();
            cl.AddUniqueNoCase(mycl);
         }

         return cl;
      }


      /// <summary>
      /// gets the [Conditions] property as a condition list
      /// if no property is set, returns an empty condition list (never returns null)
      /// </summary>
      public static ConditionList GetXamlConditions(this XElement self)
      {
         // Conditions are stored in the Tag property bag, not in an attribute of their own.
         string condstr = self.GetExtendedProperty("Conditions");
         if (condstr.IsNull())
         {
            return new ConditionList();
         }

         return new ConditionList(condstr);
      }

      /// <summary>
      /// sets the [Conditions] property to be a comma delimited list, or removes it if list is empty or null
      /// </summary>
      public static void SetXamlConditions(this XElement self, IEnumerable<string> conds)
      {
         // An empty sequence, or one whose first item is null, counts as no conditions and removes
         // the entry.
         if (conds == null || conds.FirstOrDefault() == null)
         {
            self.SetExtendedProperty("Conditions", null);
            return;
         }

         ConditionList cl = new ConditionList(conds);
         string str = cl.ToString();
         self.SetExtendedProperty("Conditions", str);
      }


      /// <summary>
      /// A missing entry gives false. A present entry is converted by GetBoolValue with false as
      /// the fallback.
      /// </summary>
      public static bool GetExtendedPropertyBool(this XElement self, string name)
      {
         string val = self.GetExtendedProperty(name);
         if (val.IsNull())
         {
            return false;
         }

         return val.GetBoolValue(false);
      }

      /// <summary>
      /// Extended properties are key/value pairs serialized together in the single Tag attribute
      /// and read through CustomStringDictionary. A missing Tag is read as an empty string and then
      /// goes through the IsNull test. The XAML null marker "{x:Null}" is treated as an empty bag.
      /// </summary>
      public static string GetExtendedProperty(this XElement self, string name)
      {
         string tag = self.GetString("Tag", "");
         if (tag.IsNull())
         {
            return null;
         }

         if (tag == "{x:Null}")
         {
            tag = "";
         }

         CustomStringDictionary dbag = new CustomStringDictionary(tag);
         return dbag.GetString(name, null);
      }

      /// <summary>
      /// Updates one key of the Tag property bag and writes the whole bag back into Tag. A null-ish
      /// value deletes the key, and Tag is rewritten only when that key was present. When both the
      /// value and Tag are null-ish, nothing is touched. A Tag holding "{x:Null}" is replaced by
      /// the serialized bag on the first set.
      /// </summary>
      public static void SetExtendedProperty(this XElement self, string name, object val)
      {
         string tag = self.GetString("Tag", "");
         string strval = val.GetStringValue(null);
         if (strval.IsNull() && tag.IsNull())
         {
            return;
         }

         if (tag == "{x:Null}")
         {
            tag = "";
         }

         CustomStringDictionary dbag = new CustomStringDictionary(tag);
         if (strval.IsNull())
         {
            if (dbag.ContainsKey(name))
            {
               dbag.Remove(name);
               self.SetAttributeValue("Tag", dbag.ToString());
            }

            return;
         }

         // Indexer assignment adds the key or overwrites the value it already has.
         dbag[name] = strval;

         self.SetAttributeValue("Tag", dbag.ToString());
      }

      /// <summary>
      /// Appends a Paragraph with an optional style and one Run child holding text, and returns the
      /// paragraph. Both names go through ParseName, so they take self's namespace unless self has
      /// an unqualified attribute with that name.
      /// </summary>
      public static XElement AddXamlParagraph(this XElement self, string style, string text)
      {
         XElement p = self.AddElement("Paragraph");
         
         if (!style.IsNull())
         {
            p.SetXamlStyleName(style);
         }

         XElement r = p.AddElement("Run");
         r.Value = text;

         return p;
      }

      /// <summary>
      /// Wraps a Button in a UI container chosen by the parent's local name. Under Section,
      /// FlowDocument, TableCell or ListItem it uses BlockUIContainer; under anything else it uses
      /// InlineUIContainer. The button is left-aligned, holds text as its content, and is returned
      /// instead of the container.
      /// </summary>
      public static XElement AddXamlButton(this XElement self, string style, string text)
      {
         XElement contin;

         if (self.Name.LocalName == "Section" || 
             self.Name.LocalName == "FlowDocument" ||
             self.Name.LocalName == "TableCell" ||
             self.Name.LocalName == "ListItem")
         {
            contin = self.AddElement("BlockUIContainer");
         }
         else
         {
            contin = self.AddElement("InlineUIContainer");
         }

         XElement b = contin.AddElement("Button");

         if (!style.IsNull())
         {
            b.SetXamlStyleName(style);
         }

         b.SetAttributeValue("HorizontalAlignment", "Left");

         b.Value = text;


         return b;
      }

      #region SYNC ADDITIONS


      /// <summary>
      /// Reads the attribute by the raw name without ParseName, so a plain name means an
      /// unqualified attribute. A missing attribute gives null, and so does text that Enum.Parse
      /// rejects; parsing ignores case.
      /// </summary>
      public static T? GetNullableEnum<T>(this XElement root, string name) where T : struct
      {
         XAttribute  x = root.Attribute(name);
         if (x == null)
         {
            return null;
         }

         try
         {
            return (T)Enum.Parse(typeof(T), x.Value, true);
         }
         catch (Exception)
         {
            return null;
         }
      }

      /// <summary>
      /// A missing or unparsable attribute gives defValue.
      /// </summary>
      public static T GetEnum<T>(this XElement root, string name, T defValue) where T : struct
      {
         XAttribute x = root.Attribute(name);
         if (x == null)
         {
            return defValue;
         }

         try
         {
            return (T)Enum.Parse(typeof(T), x.Value, true);
         }
         catch (Exception)
         {
            return defValue;
         }
      }

      /// <summary>
      /// A missing or unparsable attribute gives default(T), the enum's zero value.
      /// </summary>
      public static T GetEnum<T>(this XElement root, string name) where T : struct
      {
         XAttribute x = root.Attribute(name);
         if (x == null)
         {
            return default(T);
         }

         try
         {
            return (T)Enum.Parse(typeof(T), x.Value, true);
         }
         catch (Exception)
         {
            return default(T);
         }
      }

      /// <summary>
      /// GetDouble uses NaN both as its result for a missing attribute and as the fallback it
      /// passes to GetDoubleValue.
      /// </summary>
      public static double GetNaNDouble(this XElement root, string name)
      {
         return root.GetDouble(name, double.NaN);
      }

      /// <summary>
      /// Returns null only when the attribute is absent. Present text is converted by GetBoolValue
      /// with false passed as the fallback.
      /// </summary>
      public static bool? GetNullableBool(this XElement root, string name)
      {
         XName xname = root.ParseName(name);
         XAttribute att = root.Attribute(xname);
         if (att == null)
         {
            return null;
         }

         return att.Value.GetBoolValue(false);
      }

      /// <summary>
      /// A present attribute is converted with -1 passed as the fallback to GetIntValue.
      /// </summary>
      public static int? GetNullableInt(this XElement root, string name)
      {
         XName xname = root.ParseName(name);
         XAttribute att = root.Attribute(xname);
         if (att == null)
         {
            return null;
         }

         return att.Value.GetIntValue(-1);
      }

      /// <summary>
      /// A present attribute is converted with NaN passed as the fallback, and unlike
      /// GetElementNullableDouble a NaN is not turned into null.
      /// </summary>
      public static double? GetNullableDouble(this XElement root, string name)
      {
         XName xname = root.ParseName(name);
         XAttribute att = root.Attribute(xname);
         if (att == null)
         {
            return null;
         }

         return att.Value.GetDoubleValue(double.NaN);
      }



      public static double GetDouble(this XElement root, string name, double d)
      {
         XName xname = root.ParseName(name);
         XAttribute att = root.Attribute(xname);
         if (att == null)
         {
            return d;
         }

         return att.Value.GetDoubleValue(d);
      }

      /// <summary>
      /// Returns null only when the attribute is absent. A present value is converted with
      /// DateTime.MinValue as the fallback.
      /// </summary>
      public static DateTime? GetDateTime(this XElement root, string name)
      {
         XName xname = root.ParseName(name);
         XAttribute att = root.Attribute(xname);
         if (att == null)
         {
            return null;
         }

         return att.Value.GetDateTimeValue(DateTime.MinValue);
      }

      /// <summary>
      /// d is the result for a missing attribute and is also the conversion fallback; GetBool below
      /// works the same way.
      /// </summary>
      public static int GetInt(this XElement root, string name, int d)
      {
         XName xname = root.ParseName(name);
         XAttribute att = root.Attribute(xname);
         if (att == null)
         {
            return d;
         }

         return att.Value.GetIntValue(d);
      }

      public static bool GetBool(this XElement root, string name, bool d)
      {
         XName xname = root.ParseName(name);
         XAttribute att = root.Attribute(xname);
         if (att == null)
         {
            return d;
         }

         return att.Value.GetBoolValue(d);
      }


      /// <summary>
      /// Wraps the attribute text in a Url without resolving it, and returns null when the
      /// attribute is absent.
      /// </summary>
      public static IUrl GetUrl(this XElement src, string name)
      {
         string srconly = src.GetString(name, null);

         if (srconly == null)
         {
            return null;
         }

         IUrl uu = new Url(srconly);

         return uu;
      }


      /// <summary>
      /// Writes value made relative to parent by ToRelative, and a null value removes the
      /// attribute. The name is used as given, without ParseName.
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

      /// <summary>
      /// Every SetAttribute overload resolves name with ParseName, so "prefix:local" names land in
      /// the bound namespace. Passing null to SetAttributeValue removes the attribute.
      /// </summary>
      public static void SetAttribute(this XElement self, string name, string d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d);
      }

      /// <summary>
      /// No value removes the attribute. A value is written with the nullable's ToString, which
      /// gives the text of the underlying value.
      /// </summary>
      public static void SetAttribute<T>(this XElement self, string name, T? arg) where T : struct
      {
         XName xname = self.ParseName(name);
         if (!arg.HasValue)
         {
            self.SetAttributeValue(xname, null);
            return;
         }

         self.SetAttributeValue(xname, arg.ToString());
      }

      public static void SetAttribute(this XElement self, string name, IUrl d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, bool d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, int d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, Decimal d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, float d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, float? d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, double d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, double? d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, DateTime d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, DateTime? d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetAttribute(this XElement self, string name, StringList d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      public static void SetEnum(this XElement self, string name, object d)
      {
         XName xname = self.ParseName(name);
         self.SetAttributeValue(xname, d.GetStringValue());
      }

      /// <summary>
      /// Writes value as ToRelativeFile against uf, and a null value removes the attribute.
      /// </summary>
      public static void SetRelativeFileUrl(this XElement self, string name, IUrl value, IUrl uf)
      {
         XName xname = self.ParseName(name);
         if (value == null)
         {
            self.SetAttributeValue(xname, null);
            return;
         }

         self.SetAttributeValue(xname, value.ToRelativeFile(uf));
      }

      #endregion


      #region GETELEMENTPROPERTIES

      /// <summary>
      /// A missing or null-ish attribute gives an empty list with the same parse method rather than
      /// null.
      /// </summary>
      public static StringList GetStringList(this XElement src, string name, StringParseMethod m)
      {
         string srconly = src.GetString(name, null);

         if (srconly.IsNull())
         {
            return new StringList(m);
         }

         return new StringList(srconly, m);
      }

      /// <summary>
      /// Makes the URL absolute with ToAbsolute, using parent's path without a trailing slash. With
      /// a null parent the URL is returned unresolved, and a missing attribute gives null.
      /// </summary>
      public static IUrl GetUrl(this XElement src, string name, IUrl parent)
      {
         string srconly = src.GetString(name, null);

         if (srconly == null)
         {
            return null;
         }

         IUrl uu = new Url(srconly);
         if (parent != null)
         {
            uu = uu.ToAbsolute(parent.ToPathWithoutTrailingSlash());
         }

         return uu;
      }


      /// <summary>
      /// Like GetUrl with a parent, but resolves with ToResolved against parent itself.
      /// </summary>
      public static IUrl GetResolvedUrl(this XElement src, string name, IUrl parent)
      {
         string srconly = src.GetString(name, null);

         if (srconly == null)
         {
            return null;
         }

         IUrl uu = new Url(srconly);
         if (parent != null)
         {
            uu = uu.ToResolved(parent);
         }

         return uu;
      }

      /// <summary>
      /// get a absolute url, resolved via given root (if starts with /) or parent (if doesn't start with /)
      /// </summary>
      public static IUrl GetRootUrl(this XElement src, string name, IUrl root, IUrl parent)
      {
         string srconly = src.GetString(name, null);

         if (srconly == null)
         {
            return null;
         }

         IUrl uu = new Url(srconly);
         // A leading "/" means the value is relative to root: the slash is dropped and the rest is
         // joined to root, so "/img/a.png" becomes Url(root, "img/a.png"). Any other value is
         // resolved against parent.
         if (srconly.StartsWith("/"))
         {
            // remove the /
            uu = new Url(root, srconly.Substring(1));
         }
         else
         {
            uu = uu.ToResolved(parent);
         }

         return uu;
      }

      public static string GetString(this XElement root, string name)
      {
         return GetString(root, name, null);
      }

      /// <summary>
      /// A name with a colon is resolved with ParseName. A plain name reads the unqualified
      /// attribute directly, so unlike the typed getters it never looks in root's namespace.
      /// Returns d when the attribute is absent.
      /// </summary>
      public static string GetString(this XElement root, string name, string d)
      {
         XAttribute att;
         if (name.Contains(":"))
         {
            XName xname = root.ParseName(name);
            att = root.Attribute(xname);
         }
         else
         {
            att = root.Attribute(name);
         }
                  
         if (att == null)
         {
            return d;
         }
         return att.Value;
      }

      #endregion

      #region GETELEMENTPROPERTIES

      /// <summary>
      /// Element-text counterpart of GetNullableEnum. The child is found by XElement, so a plain
      /// name matches on local name in any namespace.
      /// </summary>
      public static T? GetElementNullableEnum<T>(this XElement root, string name) where T : struct
      {
         XElement x = root.XElement(name);
         if (x == null)
         {
            return null;
         }

         try
         {
            return (T)Enum.Parse(typeof(T), x.Value, true);
         }
         catch (Exception)
         {
            return null;
         }
      }

      public static T GetElementEnum<T>(this XElement root, string name, T defValue) where T : struct
      {
         XElement x = root.XElement(name);
         if (x == null)
         {
            return defValue;
         }

         try
         {
            return (T)Enum.Parse(typeof(T), x.Value, true);
         }
         catch (Exception)
         {
            return defValue;
         }
      }

      public static T GetElementEnum<T>(this XElement root, string name) where T : struct
      {
         XElement x = root.XElement(name);
         if (x == null)
         {
            return default(T);
         }

         try
         {
            return (T)Enum.Parse(typeof(T), x.Value, true);
         }
         catch (Exception)
         {
            return default(T);
         }
      }

      public static double GetElementNaNDouble(this XElement root, string name)
      {
         return root.GetElementDouble(name, double.NaN);
      }

      /// <summary>
      /// The numeric, bool, date and time element getters look the child up with Element on the
      /// ParseName-qualified name, so a plain name must be in root's namespace. A present child is
      /// converted with -1 as the fallback.
      /// </summary>
      public static int? GetElementNullableInt(this XElement root, string name)
      {
         XName xname = root.ParseName(name);
         XElement elem = root.Element(xname);
         if (elem == null)
         {
            return null;
         }

         return elem.Value.GetIntValue(-1);
      }

      /// <summary>
      /// A NaN from the conversion comes back as null, so null covers both a missing child and a
      /// value that GetDoubleValue turns into NaN.
      /// </summary>
      public static double? GetElementNullableDouble(this XElement root, string name)
      {
         XName xname = root.ParseName(name);
         XElement elem = root.Element(xname);
         if (elem == null)
         {
            return null;
         }

         double d = elem.Value.GetDoubleValue(double.NaN);
         if (d.IsNaN())
         {
            return null;
         }

         return d;
      }

      public static bool? GetElementNullableBool(this XElement root, string name)
      {
         XName xname = root.ParseName(name);
         XElement elem = root.Element(xname);
         if (elem == null)
         {
            return null;
         }

         return elem.Value.GetBoolValue(false);
      }


      
      public static double GetElementDouble(this XElement root, string name, double d)
      {
         XName xname = root.ParseName(name);
         XElement elem = root.Element(xname);
         if (elem == null)
         {
            return d;
         }

         return elem.Value.GetDoubleValue(d);
      }

      /// <summary>
      /// Returns null only when the child is missing; otherwise DateTime.MinValue is the conversion
      /// fallback.
      /// </summary>
      public static DateTime? GetElementDateTime(this XElement root, string name)
      {
         XName xname = root.ParseName(name);
         XElement elem = root.Element(xname);
         if (elem == null)
         {
            return null;
         }

         return elem.Value.GetDateTimeValue(DateTime.MinValue);
      }


      /// <summary>
      /// min is both the result for a missing child and the conversion fallback.
      /// </summary>
      public static DateTime GetElementDateTime(this XElement root, string name, DateTime min)
      {
         XName xname = root.ParseName(name);
         XElement elem = root.Element(xname);
         if (elem == null)
         {
            return min;
         }

         return elem.Value.GetDateTimeValue(min);
      }

      /// <summary>
      /// Null-ish text gives null, and so does text that TimeSpan.TryParse rejects. For example,
      /// "01:30:00" parses to one and a half hours.
      /// </summary>
      public static TimeSpan? GetElementTimeSpan(this XElement root, string name)
      {
         XName xname = root.ParseName(name);
         XElement elem = root.Element(xname);
         if (elem == null)
         {
            return null;
         }

         if (elem.Value.IsNull())
         {
            return null;
         }

         TimeSpan ts;
         if (TimeSpan.TryParse(elem.Value, out ts))
         {
            return ts;
         }

         return null;
      }




      public static int GetElementInt(this XElement root, string name, int d)
      {
         XName xname = root.ParseName(name);
         XElement elem = root.Element(xname);
         if (elem == null)
         {
            return d;
         }

         return elem.Value.GetIntValue(d);
      }

      public static bool GetElementBool(this XElement root, string name, bool d)
      {
         XName xname = root.ParseName(name);
         XElement elem = root.Element(xname);
         if (elem == null)
         {
            return d;
         }

         return elem.Value.GetBoolValue(d);
      }

      /// <summary>
      /// A missing child reads as false.
      /// </summary>
      public static bool GetElementBool(this XElement root, string name)
      {
         return root.GetElementBool(name, false);
      }


      /// <summary>
      /// Reads through GetElementString, so a plain name matches on local name; returns null when
      /// the child is absent.
      /// </summary>
      public static IUrl GetElementUrl(this XElement src, string name)
      {
         string srconly = src.GetElementString(name, null);
         if (srconly == null)
         {
            return null;
         }

         IUrl uu = new Url(srconly);

         return uu;
      }


      /// <summary>
      /// A null value clears the child through SetElementValue. Otherwise the relative URL from
      /// ToRelative is written through the IUrl overload of SetElement.
      /// </summary>
      public static void SetElementRelativeUrl(this XElement self, string name, IUrl value, IUrl parent)
      {
         if (value == null)
         {
            self.SetElementValue(name, null);
            return;
         }

         self.SetElement(name, (IUrl)value.ToRelative(parent));
      }


      /// <summary>
      /// Handles the null cases against an existing child found by its exact name. With no child,
      /// nothing happens and null is returned. A null d removes the child and returns it. A
      /// non-null d that IsNull still accepts replaces the child's text.
      /// </summary>
      public static XElement SetElementValue(this XElement self, XName name, string d)
      {
         XElement t = self.Element(name);
         if (d.IsNull())
         {
            // remove on null only
            if (t == null)
            {
               return null;
            }
            if (d == null)
            {
               t.Remove();
               return t;
            }
            t.Value = d;
            return t;
         }
         else
         {
            // create even if it doesnt exist, so it will always be set
            XElement x = new XElement(name);
            x.Value = d;
            return x;
         }
      }

      /// <summary>
      /// The SetElement overloads resolve name with ParseName before passing it on to
      /// SetElementValue.
      /// </summary>
      public static void SetElement(this XElement self, string name, string d)
      {
         XName xname = self.ParseName(name);
         self.SetElementValue(xname, d);
      }

      public static void SetElement<T>(this XElement self, string name, T? arg) where T : struct
      {
         XName xname = self.ParseName(name);
         if (!arg.HasValue)
         {
            self.SetElementValue(xname, null);
            return;
         }

         self.SetElementValue(xname, arg.ToString());
      }

      /// <summary>
      /// A null URL removes the child that RemoveChild finds by local name.
      /// </summary>
      public static void SetElement(this XElement self, string name, IUrl d)
      {
         XName xname = self.ParseName(name);
         if (d == null)
         {
            self.RemoveChild(name);
            return;
         }

         self.SetElementValue(xname, d.GetStringValue());
      }

      public static void SetElement(this XElement self, string name, bool d)
      {
         XName xname = self.ParseName(name);
         self.SetElementValue(xname, d.GetStringValue());
      }

      public static void SetElement(this XElement self, string name, int d)
      {
         XName xname = self.ParseName(name);
         self.SetElementValue(xname, d.GetStringValue());
      }

      public static void SetElement(this XElement self, string name, decimal d)
      {
         XName xname = self.ParseName(name);
         self.SetElementValue(xname, d.GetStringValue());
      }

      public static void SetElement(this XElement self, string name, float d)
      {
         XName xname = self.ParseName(name);
         self.SetElementValue(xname, d.GetStringValue());
      }

      public static void SetElement(this XElement self, string name, float? d)
      {
         XName xname = self.ParseName(name);
         if (!d.HasValue)
         {
            self.RemoveChild(name);
            return;
         }

         self.SetElementValue(xname, d.GetStringValue());
      }

      public static void SetElement(this XElement self, string name, double d)
      {
         XName xname = self.ParseName(name);
         self.SetElementValue(xname, d.GetStringValue());
      }

      /// <summary>
      /// No value, or NaN, removes the child instead of writing text.
      /// </summary>
      public static void SetElement(this XElement self, string name, double? d)
      {
         XName xname = self.ParseName(name);
         if (!d.HasValue || d.Value.IsNaN())
         {
            self.RemoveChild(name);
            return;
         }

         self.SetElementValue(xname, d.GetStringValue());
      }

      public static void SetElement(this XElement self, string name, DateTime d)
      {
         XName xname = self.ParseName(name);
         self.SetElementValue(xname, d.GetStringValue());
      }

      public static void SetElement(this XElement self, string name, DateTime? d)
      {
         XName xname = self.ParseName(name);
         if (!d.HasValue)
         {
            self.RemoveChild(name);
            return;
         }
         self.SetElementValue(xname, d.GetStringValue());
      }


      /// <summary>
      /// A null or empty list removes the child.
      /// </summary>
      public static void SetElement(this XElement self, string name, StringList d)
      {
         XName xname = self.ParseName(name);
         if (d == null || d.Count == 0)
         {
            self.RemoveChild(name);
            return;
         }
         self.SetElementValue(xname, d.GetStringValue());
      }

      /// <summary>
      /// The list is joined as a pipe-separated StringList; a null or empty list removes the child.
      /// </summary>
      public static void SetElement(this XElement self, string name, IList<string> list)
      {
         if (list == null || list.Count == 0)
         {
            self.RemoveChild(name);
            return;
         }
         self.SetElement(name, new StringList(list, StringParseMethod.Pipe));
      }


      /// <summary>
      /// Stores the dictionary as a container of Pair children, each with Key and Value children
      /// that hold the string forms. Existing content is cleared first so no old pairs remain, and
      /// a null or empty dictionary removes the container. GetElementDictionary reads this layout
      /// back.
      /// </summary>
      public static void SetElement(this XElement self, string name, System.Collections.IDictionary d)
      {
         XName xname = self.ParseName(name);
         if (d == null || d.Keys.Count == 0)
         {
            self.RemoveChild(name);
            return;
         }
         XElement acq = self.AcquireElement(name);
         acq.RemoveNodes();
         foreach (object o in d.Keys)
         {
            XElement t = acq.AddElement("Pair");
            t.SetElement("Key", o.GetStringValue());
            t.SetElement("Value", d[o].GetStringValue());
         }
      }


      /// <summary>
      /// A null Enum passes null on to SetElementValue; any other value is written with its
      /// ToString.
      /// </summary>
      public static void SetElement(this XElement self, string name, Enum d)
      {
         XName xname = self.ParseName(name);
         self.SetElementValue(xname, d == null ? null : d.ToString());
      }

      public static void SetElementEnum(this XElement self, string name, object d)
      {
         XName xname = self.ParseName(name);
         self.SetElementValue(xname, d.GetStringValue());
      }

      /// <summary>
      /// A null value clears the child. Otherwise ToRelativeFile against uf is written, converted
      /// with GetStringValue(null).
      /// </summary>
      public static void SetElementRelativeFileUrl(this XElement self, string name, IUrl value, IUrl uf)
      {
         XName xname = self.ParseName(name);
         if (value == null)
         {
            self.SetElementValue(xname, null);
            return;
         }

         self.SetElementValue(xname, value.ToRelativeFile(uf).GetStringValue(null));
      }

      #region DICTIONARIES

      /// <summary>
      /// Rebuilds a dictionary from the Pair layout that SetElement writes, converting each Pair's
      /// Key and Value text with SafeGetValue. A later Pair with an equal key overwrites an earlier
      /// one, and a missing container gives an empty dictionary.
      /// </summary>
      public static Dictionary<TKey, TValue> GetElementDictionary<TKey, TValue>(this XElement src, string name)
      {
         Dictionary<TKey, TValue> d = new Dictionary<TKey, TValue>();
         XElement x = src.XElement(name);
         if (x != null)
         { 

            foreach (XElement t in x.XElements("Pair"))
            {
               string ks = t.GetElementString("Key");
               string vs = t.GetElementString("Value");
               TKey k = ks.SafeGetValue<TKey>();
               TValue v = vs.SafeGetValue<TValue>();
               d[k] = v;
            }
         }
         return d;
      }

      /// <summary>
      /// Same as the two-type version, but keys are kept as the raw Key text.
      /// </summary>
      public static Dictionary<string, T> GetElementDictionary<T>(this XElement src, string name)
      {
         Dictionary<string, T> d = new Dictionary<string, T>();
         XElement x = src.XElement(name);
         if (x != null)
         { 

            foreach (XElement t in x.XElements("Pair"))
            {
               string ks = t.GetElementString("Key");
               string vs = t.GetElementString("Value");
               T v = vs.SafeGetValue<T>();
               d[ks] = v;
            }
         }
         return d;
      }

      #endregion


      /// <summary>
      /// Returns null when the child is missing or IsNull accepts its text. For the Pipe method,
      /// the whole text is trimmed first and TrimAll is then applied to the entries.
      /// </summary>
      public static StringList GetElementNullableStringList(this XElement src, string name, StringParseMethod m)
      {  
         string srconly = src.GetElementString(name, null);

         if (srconly.IsNull())
         {
            return null;
         }

         if (m == StringParseMethod.Pipe)
         {
            srconly = srconly.Trim();
         }

         StringList sl = new StringList(srconly, m);
         if (m == StringParseMethod.Pipe)
         {
            sl.TrimAll();
         }
         return sl;
      }

      /// <summary>
      /// Defaults to newline-separated entries.
      /// </summary>
      public static StringList GetElementStringList(this XElement src, string name)
      {
         return src.GetElementStringList(name, StringParseMethod.Newlines);
      }

      /// <summary>
      /// Parses the same way as GetElementNullableStringList, but gives an empty list instead of
      /// null when the child is missing.
      /// </summary>
      public static StringList GetElementStringList(this XElement src, string name, StringParseMethod m)
      {
         string srconly = src.GetElementString(name, null);

         if (srconly.IsNull())
         {
            return new StringList(m);
         }

         if (m == StringParseMethod.Pipe)
         {
            srconly = srconly.Trim();
         }

         StringList sl = new StringList(srconly, m);
         if (m == StringParseMethod.Pipe)
         {
            sl.TrimAll();
         }
         return sl;
      }

      /// <summary>
      /// Unlike GetUrl with a parent, parent is passed to ToAbsolute as it is, not as its path
      /// without a trailing slash.
      /// </summary>
      public static IUrl GetElementUrl(this XElement src, string name, IUrl parent)
      {
         string srconly = src.GetElementString(name, null);

         if (srconly == null)
         {
            return null;
         }

         IUrl uu = new Url(srconly);
         uu = uu.ToAbsolute(parent);

         return uu;
      }


      /// <summary>
      /// Element counterpart of GetResolvedUrl: the child's text is resolved with ToResolved
      /// against parent, and a missing child gives null.
      /// </summary>
      public static IUrl GetElementResolvedUrl(this XElement src, string name, IUrl parent)
      {
         string srconly = src.GetElementString(name, null);

         if (srconly == null)
         {
            return null;
         }

         IUrl uu = new Url(srconly);
         uu = uu.ToResolved(parent);

         return uu;
      }

      /// <summary>
      /// get a absolute url, resolved via given root (if starts with /) or parent (if doesn't start with /)
      /// </summary>
      public static IUrl GetElementRootUrl(this XElement src, string name, IUrl root, IUrl parent)
      {
         string srconly = src.GetElementString(name, null);

         if (srconly == null)
         {
            return null;
         }

         IUrl uu = new Url(srconly);
         // Same rule as GetRootUrl: a leading "/" makes the rest relative to root, and anything
         // else is resolved against parent.
         if (srconly.StartsWith("/"))
         {
            // remove the /
            uu = new Url(root, srconly.Substring(1));
         }
         else
         {
            uu = uu.ToResolved(parent);
         }

         return uu;
      }

      public static string GetElementString(this XElement root, string name)
      {
         return GetElementString(root, name, null);
      }

      /// <summary>
      /// A name with a colon is matched exactly through ParseName, and a plain name uses XElement's
      /// local-name match. Returns the child's text, or d when the child is missing.
      /// </summary>
      public static string GetElementString(this XElement root, string name, string d)
      {
         XElement elem;
         if (name.Contains(":"))
         {
            XName xname = root.ParseName(name);
            elem = root.Element(xname);
         }
         else
         {
            elem = root.XElement(name);
         }

         if (elem == null)
         {
            return d;
         }
         return elem.Value;
      }

      /// <summary>
      /// Lazily yields the text of each name child under the first container child, and yields
      /// nothing when the container is missing. Because this is an iterator, the tree is read only
      /// when the result is enumerated.
      /// </summary>
      public static IEnumerable<string> GetElementCollection(this XElement src, string container, string name)
      {
         XElement xc = src.XElement(container);
         if (xc != null)
         {
            foreach (XElement t in xc.XElements(name))
            {
               yield return t.Value;
            }
         }
      }


      /// <summary>
      /// Replaces the container's children with one name element per string. An empty sequence, or
      /// one whose first item is null, removes the container, or leaves the tree alone when there
      /// is none. A new container comes from AcquireXElement, so its name is not parsed against
      /// src. coll is enumerated up to three times.
      /// </summary>
      public static void SetElementCollection(this XElement src, string container, string name, IEnumerable<string> coll)
      {
         XElement xc = src.XElement(container);
         if (xc == null)
         {
            if (coll == null || coll.FirstOrDefault() == null)
            {
               return;
            }
            xc = src.AcquireXElement(container);
         }
         if (coll == null || coll.FirstOrDefault() == null)
         {
            xc.Remove();
            return;
         }
         xc.RemoveNodes();

         foreach (string s in coll)
         {
            // AddElement parses name against the container, so the items take the container's
            // namespace.
            XElement t = xc.AddElement(name);
            t.Value = s;
         }
      }

      #endregion

   }
}
