/*
 * Extension methods that inspect and rewrite a WPF FlowDocument. Most walks are built on
 * EnumerateTextElements, which visits each top-level block and then what lies inside it. The
 * style, column and table-pattern enumerators filter that walk and yield each distinct item once.
 * Each style is paired with a name from LookupResourceName, which tries the document's resources
 * and then the application's, with the element's Type as the fallback. ApplyPropertyValue and
 * CompileDocument change the document in place, while ToStackPanel builds a separate StackPanel of
 * TextBlocks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls; 
using System.Windows.Markup;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary; 
using System.Linq;
namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_FlowDocument 
    {
        /// <summary>
        /// Each run's text is counted on its own, so src never sees text that spans two runs; a
        /// document with no runs returns 0.
        /// </summary>
        public static int CountOccurrences(this FlowDocument self, IFindTextSource src)
        {
            int count = 0; 

            foreach (var r in EnumerateRuns(self))
                count += src.Count(r.Text); 

            return count; 
        }

        /// <summary>
        /// Moves a TextPointer from ContentStart one context position at a time until
        /// GetNextContextPosition returns null at the end. A Run is yielded only when the pointer
        /// sits just after its opening tag, so each Run comes out once, in document order. The walk
        /// happens lazily as the caller iterates.
        /// </summary>
        public static IEnumerable<Run> EnumerateRuns
            (
                this FlowDocument self
            )
        {
            var pos = self.ContentStart;

            while (pos != null)
            {
                if (pos.GetPointerContext(LogicalDirection.Backward)
                    == TextPointerContext.ElementStart && pos.Parent is Run)
                {
                    yield return (Run)pos.Parent;
                }

                pos = pos.GetNextContextPosition(LogicalDirection.Forward);
            }
        }

        /// <summary>
        /// All matching children of InlineUIContainers come first, and only then those of
        /// BlockUIContainers, so results are grouped by container kind rather than in document
        /// order.
        /// </summary>
        public static IEnumerable<T> EnumerateInlineControls<T>
            (
                this FlowDocument self
            )
            where T:DependencyObject
        {
            foreach (var e in self.EnumerateTextElements<InlineUIContainer>())
            {
                if (e.Child != null && e.Child is T)
                    yield return e.Child as T;
            }

            foreach (var e in self.EnumerateTextElements<BlockUIContainer>()) 
            {
                if (e.Child != null && e.Child is T)
                    yield return e.Child as T; 
            }
        }

        /// <summary>
        /// A matching top-level block is yielded before anything EnumerateVisualDecendents finds
        /// inside it; the document's Blocks are the only starting points.
        /// </summary>
        public static IEnumerable<T> EnumerateTextElements<T>
            (
                this FlowDocument self
            )
            where T:TextElement
        {
            foreach (var block in self.Blocks)
            {
                if (block is T)
                    yield return block as T; 

                foreach (var e in block.EnumerateVisualDecendents<T>())
                    yield return e; 
            }
        }

        /// <summary>
        /// Only types that strictly derive from TextElement or from UIElement produce results;
        /// TextElement or UIElement themselves, or any other type, give an empty sequence. Elements
        /// match by exact type or subclass, and each non-null Style is yielded once.
        /// </summary>
        public static IEnumerable<UIStyle> EnumerateUsedStyles(this FlowDocument self, Type t)
        {
            var used = new Dictionary<Style, Style>(); 

            if (t.IsSubclassOf(typeof(TextElement)))
            {
                foreach (TextElement e in self.EnumerateTextElements<TextElement>())
                {
                    if
                        (
                            (e.GetType() == t || e.GetType().IsSubclassOf(t))
                            && e.Style != null
                            && !used.ContainsKey(e.Style)
                        )
                    {
                        // With no resource key, the element's runtime Type stands in as the name.
                        var name = self.LookupResourceName(e.Style); 

                        if (name == null)
                            name = e.GetType(); 

                        used[e.Style] = e.Style;
                        yield return new UIStyle(name, e.Style);
                    }
                }

                yield break; 
            }

            if (t.IsSubclassOf(typeof(UIElement)))
            {
                foreach (var e in self.EnumerateTextElements<InlineUIContainer>())
                {
                    // Only InlineUIContainers are searched here. When the child is a Border and t
                    // is not exactly Border, the Border's own child is tested instead: with t of
                    // Button, a Border around a Button reports the Button's style.
                    var uiobj = e.Child;

                    //
                    //  Special case hack: 
                    //

                    if (uiobj is Border && t != uiobj.GetType())
                        uiobj = ((Border)uiobj).Child; 

                    //
                    //	End Special case hack. 
                    //

                    if 
                        (
                            uiobj != null && (uiobj.GetType() == t || uiobj.GetType().IsSubclassOf(t))
                        )
                    {
                        // A matching UIElement that is not a FrameworkElement has no Style here
                        // and is skipped.
                        var fe = uiobj as FrameworkElement; 

                        if (fe != null && fe.Style != null && !used.ContainsKey(fe.Style))
                        {
                            used[fe.Style] = fe.Style;

                            var name = self.LookupResourceName(fe.Style);

                            if (name == null)
                                name = fe.GetType();

                            yield return new UIStyle(name, fe.Style);
                        }
                    }
                }

                yield break;
            }
        }

        /// <summary>
        /// Element uses the runtime type of CustomApplication.OperateOnElement through the Type
        /// overload; every other listed value maps to a fixed class, with Text covering every
        /// Inline. Any value not handled below throws NotImplementedException.
        /// </summary>
        public static IEnumerable<UIStyle> EnumerateUsedStyles(this FlowDocument self, OperateOn what)
        {
            if (what == OperateOn.Element)
                return self.EnumerateUsedStyles(CustomApplication.OperateOnElement.GetType());

            switch (what)
            {
                case OperateOn.Text: return self.EnumerateUsedStyles<Inline>();
                case OperateOn.Paragraph: return self.EnumerateUsedStyles<Paragraph>();
                case OperateOn.ListItem: return self.EnumerateUsedStyles<ListItem>();
                case OperateOn.List: return self.EnumerateUsedStyles<List>(); 
                case OperateOn.TableCell: return self.EnumerateUsedStyles<TableCell>();
                case OperateOn.TableRow: return self.EnumerateUsedStyles<TableRow>();
                case OperateOn.TableRowGroup: return self.EnumerateUsedStyles<TableRowGroup>();
                // TableColumn is not a TextElement, so the generic overload cannot take it.
                case OperateOn.TableColumn: return self.EnumerateUsedTableColumnStyles();
                case OperateOn.Table: return self.EnumerateUsedStyles<Table>(); 
            }

            throw new NotImplementedException(); 
        }

        /// <summary>
        /// Columns are reached only through cells via GetTableColumn, so a column with no cells
        /// never contributes; a style shared by several columns is yielded once.
        /// </summary>
        public static IEnumerable<UIStyle> EnumerateUsedTableColumnStyles(this FlowDocument self)
        {
            var cols = new Dictionary<TableColumn, TableColumn>();
            var used = new Dictionary<Style, Style>();

            foreach (var cell in self.EnumerateTextElements<TableCell>())
            {
                var col = cell.GetTableColumn();

                if (col != null && !cols.ContainsKey(col) && col.Style != null && !used.ContainsKey(col.Style))
                {
                    used[col.Style] = col.Style;
                    var name = self.LookupResourceName(col.Style);

                    if (name == null)
                        name = col.GetType();

                    yield return new UIStyle(name, col.Style);
                }
            }
        }

        /// <summary>
        /// For example, three paragraphs where two use style A and one has none yield a single
        /// UIStyle for A, named by A's resource key or, lacking one, by the Paragraph type.
        /// </summary>
        public static IEnumerable<UIStyle> EnumerateUsedStyles<T>(this FlowDocument self) where T:TextElement
        {
            var used = new Dictionary<Style, Style>();

            foreach (var e in self.EnumerateTextElements<T>())
            {
                if (e.Style != null && !used.ContainsKey(e.Style))
                {
                    used[e.Style] = e.Style;

                    var name = self.LookupResourceName(e.Style);

                    if (name == null)
                        name = e.GetType();

                    yield return new UIStyle(name, e.Style);
                }
            }
        }

        /// <summary>
        /// Returns null when neither the document nor the application dictionary knows obj. The key
        /// is whatever the dictionary holds, so it need not be a string.
        /// </summary>
        public static object LookupResourceName(this FlowDocument self, object obj)
        {
            object key = null;

            if (obj is Style)
                key = (obj as Style).Resources.LookupResourceName(obj);

            //
            //  Check in the document
            //

            key = self.Resources.LookupResourceName(obj);

            if (key != null)
                return key;

            //
            //  Check in the application
            //

            key = CustomApplication.CurrentResources.LookupResourceName(obj); 

            return key; 
        }

        public static IEnumerable<T> EnumerateResources<T>(this FlowDocument self) where T:class
        {
            return self.Resources.EnumerateResources<T>(); 
        }

        /// <summary>
        /// Returns false only when ApplyCommonPropertyValue declines and the document has no CLR
        /// property named d.Name. The property is found by reflection on that name, so d must share
        /// its name with a public FlowDocument property.
        /// </summary>
        public static bool ApplyPropertyValue(this FlowDocument self, DependencyProperty d, object val)
        {
            if (self.ApplyCommonPropertyValue(d, val))
                return true;

            var prop = self.GetType().GetProperty(d.Name);

            if (prop != null)
            {
                if (d == FrameworkContentElement.StyleProperty)
                {
                    // The key is resolved before anything is cleared; a string key lets the style
                    // be stored as a named reference rather than as the Style object.
                    var valname = self.LookupResourceName(val);

                    //  Clear all style sensitive properties, this will also serve to 
                    //  reset all existing properties to their original values prior
                    //  to assignment of the new style. 

                    self.SetValue(TextElement.BackgroundProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.FontFamilyProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.FontSizeProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.FontStretchProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.FontStyleProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.FontWeightProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.ForegroundProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.ColumnGapProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.ColumnRuleBrushProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.ColumnRuleWidthProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.ColumnWidthProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.IsColumnWidthFlexibleProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.IsOptimalParagraphEnabledProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.MinPageHeightProperty, DependencyProperty.UnsetValue); 
                    self.SetValue(FlowDocument.MaxPageHeightProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.MinPageWidthProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.MaxPageWidthProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.PageHeightProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.PageWidthProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.PagePaddingProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.TextAlignmentProperty, DependencyProperty.UnsetValue);
                    self.SetValue(FlowDocument.TextEffectsProperty, DependencyProperty.UnsetValue);

                    // A non-string key, such as a Type, or no key at all assigns the Style object
                    // itself.
                    if (valname is string)
                        self.SetStyleReference(valname as string);
                    else 
                        self.SetValue(FrameworkElement.StyleProperty, val);

                    return true; 
                }

                //  If the value is unsetvalue just set the property value to null. 

                if (val == DependencyProperty.UnsetValue)
                {
                    prop.SetValue(self, null, null); 
                    return true; 
                }

                // Other values are converted to the property's type by Value.SafeGetValue before
                // the reflected setter runs.
                prop.SetValue(self, Value.SafeGetValue(prop.PropertyType, val), null);
                return true; 
            }

            return false; 
        }

        /// <summary>
        /// Without a source dictionary from Custom.GetSourceDictionary the sequence is empty. Each
        /// table's TablePattern extended property is looked up by name in the dictionary's
        /// TablePatternCollection. Tables with no name, names with no match, and patterns already
        /// yielded are skipped, so each pattern appears once, in order of the first table using it.
        /// </summary>
        public static IEnumerable<UITablePattern> EnumerateUsedTablePatterns(this FlowDocument self)
        {
            var src = Custom.GetSourceDictionary(self);

            if (src == null)
                yield break;

            var used = new Dictionary<TablePattern, TablePattern>();

            foreach (var t in self.EnumerateTextElements<Table>())
            {
                var s = t.GetExtendedProperty("TablePattern");

                if (s == null)
                    continue;

                var p = src.TablePatternCollection.FindPattern(s); 

                if (p == null || used.ContainsKey(p))
                    continue; 

                used[p] = p; 
                yield return new UITablePattern(p);
            }

            yield break; 
        }

        public static StackPanel ToStackPanel(this FlowDocument self)
        {
            return ToStackPanel(self.Blocks); 
        }

        /// <summary>
        /// Each Paragraph becomes a wrapping TextBlock with an 8-unit bottom margin, each Section a
        /// nested StackPanel, and each List item its own nested StackPanel with no item marker. Any
        /// other block, such as a Table, throws NotImplementedException and stops the whole
        /// conversion.
        /// </summary>
        public static StackPanel ToStackPanel(IEnumerable<Block> blocks)
        {
            var p = new StackPanel(); 

            foreach (var b in blocks)
            {
                if (b is Paragraph)
                {
                    var para = b as Paragraph;

                    // Read first because the reference is cleared on the new TextBlock, yet it
                    // still drives the heading check below.
                    var s = para.GetStyleReference() as string; 
                    var xaml = XamlWriter.Save(para);

                    // Plain text replacement renames the tags, so <Paragraph ...>...</Paragraph>
                    // becomes <TextBlock ...>...</TextBlock> and the written attributes and inline
                    // content carry over.
                    xaml = xaml.Replace("<Paragraph", "<TextBlock");
                    xaml = xaml.Replace("/Paragraph", "/TextBlock");

                    var t = (TextBlock)XamlReader.Parse(xaml); 

                    t.SetStyleReference(null); 
                    t.TextWrapping = System.Windows.TextWrapping.Wrap;

                    // For example, a style reference of Heading1 gives a bold TextBlock, while a
                    // paragraph with no reference is not made bold here.
                    if (s != null && s.StartsWith("Heading"))
                        t.FontWeight = FontWeights.Bold;

                    t.Margin = new Thickness(0, 0, 0, 8);
                    p.Children.Add(t);

                    continue;
                }

                if (b is Section)
                {
                    p.Children.Add(ToStackPanel((b as Section).Blocks));
                    continue;
                }

                if (b is List)
                {
                    foreach (var li in (b as List).ListItems)
                    {
                        p.Children.Add(ToStackPanel(li.Blocks));
                    }

                    continue; 
                }

                throw new NotImplementedException(); 
            }

            return p; 
        }

        /// <summary>
        /// Both loops walk arrays taken up front, because they remove or replace the very elements
        /// being walked.
        /// </summary>
        public static void CompileDocument(this FlowDocument doc)
        {
            //
            //  First, remove all user controls with keywords from the 
            //      document.
            //              

            foreach (var uic in doc.EnumerateTextElements<InlineUIContainer>().ToArray())
            {
                if (uic.Child is UserControl)
                {
                    var uitype = uic.Child.GetUIType();

                    // Only controls whose container sits directly in a Paragraph are removed; any
                    // other stays in the document.
                    if (uitype == UIType.IndexKeyword || uitype == UIType.Concept)
                    {
                        if (uic.Parent is Paragraph)
                        {
                            ((Paragraph)uic.Parent).Inlines.Remove(uic); 
                        }
                    }
                }
            }

            foreach (var para in doc.EnumerateTextElements<Paragraph>().ToArray())
            {
                var res = ChromeProperties.GetChromeStyle(para);

                if (res != null)
                {
                    var text = new TextBlock();

                    // Clones are added so the original inlines stay with the paragraph until it is
                    // replaced.
                    foreach (var inline in para.Inlines)
                    {
                        text.Inlines.Add(inline.Clone<Inline>());
                    }

                    // Copies the paragraph's value for each dependency property
                    // EnumerateLocalDependencyProperties returns for TextBlock. Read-only
                    // properties cannot be set, and setting Text would replace the cloned inlines;
                    // Style and Name are also skipped.
                    foreach (var p in text.GetType().EnumerateLocalDependencyProperties())
                    {
                        if
                            (p.Name == "Style"
                            || p.Name == "Text"
                            || p.Name == "Name"
                            || p.ReadOnly
                            )
                            continue;

                        var val = para.GetValue(p);

                        text.SetValue(p, val);
                    }

                    // The Border takes the chrome style by name and holds the TextBlock, and a
                    // BlockUIContainer around it takes the paragraph's place.
                    var host = new Border();

                    host.SetStyleReference(res);
                    host.Child = text;

                    var ctrl = new System.Windows.Documents.BlockUIContainer(host);

                    para.ReplaceWith(ctrl);
                }
            }
        }
    }
}
