/*
 * Extension methods that walk a ResourceDictionary together with its merged dictionaries, depth
 * first: nested merges come before their parent, and the dictionary itself comes last. The walk is
 * used to find styles by exact target type, resources by type, values by key and keys by value.
 * The target type for style search comes from an OperateOn value, or for elements from the runtime
 * type of CustomApplication.OperateOnElement. Clone copies a dictionary through XAML text.
 * ExpandLinked uses Clone to replace the merged dictionaries with flat, local copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_ResourceDictionary
    {
        /// <summary>
        /// In the element case, `is` also matches derived types, so a control deriving from one of
        /// the listed types gets that type's styles. Any other element is matched on its exact
        /// runtime type.
        /// </summary>
        public static IEnumerable<UIStyle> EnumerateStyles(this ResourceDictionary self, OperateOn what)
        {
            if (what == OperateOn.Element)
            {
                // If OperateOnElement is null, none of the `is` tests match and GetType() in the
                // last branch throws.
                if (CustomApplication.OperateOnElement is System.Windows.Documents.Table)
                    return self.EnumerateStyles<Table>();
                if (CustomApplication.OperateOnElement is RadioButton)
                    return self.EnumerateStyles<RadioButton>();
                if (CustomApplication.OperateOnElement is CheckBox)
                    return self.EnumerateStyles<CheckBox>();
                else if (CustomApplication.OperateOnElement is TextBox)
                    return self.EnumerateStyles<TextBox>();
                else if (CustomApplication.OperateOnElement is Slider)
                    return self.EnumerateStyles<Slider>();
                else if (CustomApplication.OperateOnElement is Button)
                    return self.EnumerateStyles<Button>();
                else
                    return self.EnumerateStyles(CustomApplication.OperateOnElement.GetType());
            }
            else switch (what)
            {
                case OperateOn.Text:
                    return self.EnumerateStyles<Span>();
                case OperateOn.Paragraph:
                    return self.EnumerateStyles<Paragraph>();
                case OperateOn.ListItem:
                    return self.EnumerateStyles<System.Windows.Documents.ListItem>();
                case OperateOn.List:
                    return self.EnumerateStyles<System.Windows.Documents.List>();
                case OperateOn.TableCell:
                    return self.EnumerateStyles<TableCell>();
                case OperateOn.TableRow:
                    return self.EnumerateStyles<TableRow>();
                case OperateOn.TableRowGroup:
                    return self.EnumerateStyles<TableRowGroup>();
                case OperateOn.Table:
                    return self.EnumerateStyles<Table>();
                case OperateOn.TableColumn:
                    return self.EnumerateStyles<TableColumn>();
                case OperateOn.Document:
                    return self.EnumerateStyles<FlowDocument>();
                // Any OperateOn value not listed here throws.
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Matches TargetType exactly, so styles for base types are skipped. A style reached
        /// through more than one merged path is yielded again, unlike in the generic overload.
        /// </summary>
        public static IEnumerable<UIStyle> EnumerateStyles(this ResourceDictionary self, Type t)
        {
            foreach (var dic in self.EnumerateAllDictionaries())
                foreach (DictionaryEntry entry in dic)
                    if (entry.Value is Style && (entry.Value as Style).TargetType == t)
                        yield return new UIStyle(entry.Key, (entry.Value as Style));
        }
        public static IEnumerable<UIStyle> EnumerateStyles<T>(this ResourceDictionary self)
        {
            // Every style seen is recorded, matching or not. A Style object that appears in
            // several dictionaries, or through a dictionary merged twice, is yielded only once,
            // under the key where it was first found.
            var visited = new Dictionary<Style, Style>();
            foreach (var dic in self.EnumerateAllDictionaries())
                foreach (DictionaryEntry entry in dic)
                    if (entry.Value is Style && !visited.ContainsKey(entry.Value as Style))
                    {
                        visited[entry.Value as Style] = entry.Value as Style;
                        if ((entry.Value as Style).TargetType == typeof(T))
                            yield return new UIStyle(entry.Key, (entry.Value as Style));
                    }
        }
        public static IEnumerable<UIStyle> EnumerateLocalStyles<T>(this ResourceDictionary self)
        {
            // Reads only this dictionary's own entries, never its merged ones.
            foreach (DictionaryEntry entry in self)
                if (entry.Value is Style && (entry.Value as Style).TargetType == typeof(T))
                    yield return new UIStyle(entry.Key, (entry.Value as Style));
        }
        public static IEnumerable<object> EnumerateLocalResources(this ResourceDictionary self, Type t)
        {
            // Goes through EnumerateResources, so merged dictionaries are searched as well. It
            // keeps values whose runtime type passes the Is test against t.
            foreach (var entry in self.EnumerateResources<object>())
                if (entry.GetType().Is(t))
                    yield return entry;
        }
        public static IEnumerable<T> EnumerateLocalResources<T>(this ResourceDictionary self) where T : class
        {
            // Null values fail the `is` test and are skipped. Only own entries are read.
            foreach (DictionaryEntry entry in self)
                if (entry.Value is T)
                    yield return entry.Value as T;
        }
        public static IEnumerable<T> EnumerateResources<T>(this ResourceDictionary self) where T : class
        {
            foreach (var dic in self.EnumerateAllDictionaries())
                foreach (DictionaryEntry entry in dic)
                    if (entry.Value is T)
                        yield return entry.Value as T;
        }
        public static IEnumerable<ResourceDictionary> EnumerateMergedDictionaries(this ResourceDictionary self)
        {
            // Recurses before yielding each merged dictionary, so nested ones come first. If self
            // merges A and A merges B, the order is B then A.
            if (self.MergedDictionaries != null)
                foreach (var dic in self.MergedDictionaries)
                {
                    foreach (var dic2 in dic.EnumerateMergedDictionaries())
                        yield return dic2;
                    yield return dic;
                }
        }
        public static IEnumerable<ResourceDictionary> EnumerateAllDictionaries(this ResourceDictionary self)
        {
            foreach (var dic in self.EnumerateMergedDictionaries())
                yield return dic;
            // Self comes last, so code that takes the first match prefers entries from merged
            // dictionaries.
            yield return self;
        }
        /// <summary>
        /// Searches the merged dictionaries recursively, in list order, before its own entries. The
        /// first non-null value wins, so a key stored with a null value reads the same as a missing
        /// one.
        /// </summary>
        public static object LookupResource(this ResourceDictionary self, object name)
        {
            object retval = null;
            // Skipping self keeps a dictionary listed among its own merges from recursing into
            // itself directly.
            foreach (ResourceDictionary dic in self.MergedDictionaries)
                if (dic != self)
                {
                    retval = dic.LookupResource(name);
                    if (retval != null)
                        return retval;
                }
            foreach (DictionaryEntry entry in self)
                if (entry.Key.Equals(name))
                    return entry.Value;
            return null;
        }
        /// <summary>
        /// Reverse lookup. It compares values with reference equality and returns the key of the
        /// first match, in the same search order as LookupResource.
        /// </summary>
        public static object LookupResourceName(this ResourceDictionary self, object obj)
        {
            object retval = null;
            foreach (ResourceDictionary dic in self.MergedDictionaries)
                if (dic != self)
                {
                    retval = dic.LookupResourceName(obj);
                    if (retval != null)
                        return retval;
                }
            foreach (DictionaryEntry entry in self)
                if (entry.Value == obj)
                    return entry.Key;
            return null;
        }

        /// <summary>
        /// Serializing to XAML and loading it back gives a separate object graph. The copy holds
        /// only what XamlWriter writes out.
        /// </summary>
        public static ResourceDictionary Clone(this ResourceDictionary self)
        {
            var xaml = XamlWriter.Save(self);
            var sReader = new StringReader(xaml);
            var xmlReader = XmlReader.Create(sReader);
            return (ResourceDictionary)XamlReader.Load(xmlReader);
        }

        /// <summary>
        /// This is a clear method that uses MergedDictionaries.
        /// It's a clean way to perform the task as it only adds a new dictionary to the app.
        /// </summary>
        public static ResourceDictionary AddLink(this ResourceDictionary self, IUrl link)
        {
            // Setting Source makes the dictionary load its content from the link. The new
            // dictionary is returned so the caller can keep or remove it.
            var rd = new ResourceDictionary() { Source = link.ToSystemUri() };
            self.MergedDictionaries.Add(rd);
            return rd;
        }

        /// <summary>
        /// Cloned the linked resources and puts them into the self Resources dictionary
        /// (deep copy creates a truly local ResourcesDictionary)
        /// </summary>
        public static void ExpandLinked(this ResourceDictionary self)
        {
            // Work in reverse order to hande the deep copy
            var md = new List<ResourceDictionary>();
            // Distinct drops dictionary objects reached more than once. Each clone has its merged
            // list cleared because its nested dictionaries already appear as separate entries in
            // this walk.
            foreach (var dic in self.EnumerateMergedDictionaries().Distinct().Reverse())
            {
                var dicc = dic.Clone();
                dicc.MergedDictionaries.Clear();
                md.Add(dicc);
            }
            // The enumeration above has already finished, so clearing the live list cannot disturb
            // it.
            self.MergedDictionaries.Clear();
            // Fix order
            md.Reverse();
            foreach (var dicc in md)
                self.MergedDictionaries.Add(dicc);
        }
    }
}
