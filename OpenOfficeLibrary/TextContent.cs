using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.OpenOfficeLibrary
{
    /// <summary>
    /// A run of text with its character formatting, as the Office writers put it out.
    /// </summary>
    internal class TextRun
    {
        public string Text;
        public bool IsBreak;
        public bool Bold;
        public bool Italic;
        public bool Underline;
        /// <summary>Font size in points, or 0 to keep the size the document sets.</summary>
        public double FontSize;
        /// <summary>RRGGBB, or null to keep the colour the document sets.</summary>
        public string Color;
        public string FontFamily;
        /// <summary>Target of the hyperlink the run stands in ("#name" for a place in the document).</summary>
        public string Link;
        /// <summary>In place of text: the UIElement of an InlineUIContainer, or a Figure or Floater.</summary>
        public object Element;
    }

    /// <summary>
    /// A paragraph of text runs. Text content of the writers is kept in this form, free of WPF
    /// types, so that the writers' own classes load where WPF is missing.
    /// </summary>
    internal class TextParagraph
    {
        public readonly List<TextRun> Runs = new List<TextRun>();
        /// <summary>0 for a plain paragraph, 1.. for an item of a (nested) list.</summary>
        public int ListLevel;
        /// <summary>The list item's marker ("•", "1.", ...), when ListLevel > 0.</summary>
        public string Marker;
        /// <summary>"Left", "Center", "Right", "Justify", or null.</summary>
        public string Alignment;
        /// <summary>1..9 for a heading (its style "Heading1".. of the report styles), else 0.</summary>
        public int HeadingLevel;
        public bool BreakPageBefore;
        /// <summary>Name of the block, a place that links point to.</summary>
        public string Name;

        public string Text
        {
            get { return string.Concat(Runs.Select(p => p.IsBreak ? "\n" : p.Text ?? "")); }
        }
    }

    /// <summary>
    /// Turns text content into TextParagraphs: a plain string (one paragraph per line), or a WPF
    /// Block (Paragraph, Section, List, Table) with its character formatting (read while the block
    /// is still in its document, where its styles apply).
    /// </summary>
    internal static class TextContent
    {
        public static List<TextParagraph> ToParagraphs(object content)
        {
            if (content == null)
                return new List<TextParagraph>();
            if (content is List<TextParagraph>)
                return (List<TextParagraph>)content;
            var text = content as string;
            if (text != null)
                return FromString(text);
            return FromBlock(content);
        }

        public static List<TextParagraph> FromString(string text)
        {
            var list = new List<TextParagraph>();
            foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
            {
                var p = new TextParagraph();
                p.Runs.Add(new TextRun { Text = line });
                list.Add(p);
            }
            return list;
        }

        // Kept apart from ToParagraphs: only this method's body names WPF types.
        static List<TextParagraph> FromBlock(object block)
        {
            var list = new List<TextParagraph>();
            AddBlock(list, (Block)block, 0, null);
            return list;
        }

        static void AddBlock(List<TextParagraph> list, Block block, int level, string marker)
        {
            if (block is Paragraph)
            {
                var p = FromParagraph((Paragraph)block);
                p.ListLevel = level;
                p.Marker = marker;
                list.Add(p);
            }
            else if (block is Section)
            {
                foreach (var b in ((Section)block).Blocks)
                    AddBlock(list, b, level, marker);
            }
            else if (block is List)
            {
                var l = (List)block;
                int n = l.StartIndex;
                foreach (var item in l.ListItems)
                {
                    var m = GetMarker(l.MarkerStyle, n++);
                    foreach (var b in item.Blocks)
                    {
                        AddBlock(list, b, level + 1, m);
                        m = null;
                    }
                }
            }
            else if (block is Table)
            {
                // One paragraph per row, the cells' text apart by tabs
                foreach (var group in ((Table)block).RowGroups)
                    foreach (var row in group.Rows)
                    {
                        var p = new TextParagraph { ListLevel = level, Marker = marker };
                        bool first = true;
                        foreach (var cell in row.Cells)
                        {
                            if (!first)
                                p.Runs.Add(new TextRun { Text = "\t" });
                            first = false;
                            var cellParagraphs = new List<TextParagraph>();
                            foreach (var b in cell.Blocks)
                                AddBlock(cellParagraphs, b, 0, null);
                            p.Runs.AddRange(cellParagraphs.SelectMany(q => q.Runs));
                        }
                        list.Add(p);
                        marker = null;
                    }
            }
        }

        internal static string GetMarker(TextMarkerStyle style, int index)
        {
            switch (style)
            {
                case TextMarkerStyle.None:
                    return "";
                case TextMarkerStyle.Decimal:
                    return index + ".";
                case TextMarkerStyle.LowerLatin:
                    return (char)('a' + (index - 1) % 26) + ".";
                case TextMarkerStyle.UpperLatin:
                    return (char)('A' + (index - 1) % 26) + ".";
                case TextMarkerStyle.LowerRoman:
                    return ToRoman(index).ToLowerInvariant() + ".";
                case TextMarkerStyle.UpperRoman:
                    return ToRoman(index) + ".";
                case TextMarkerStyle.Box:
                case TextMarkerStyle.Square:
                    return "\u25AA";
                case TextMarkerStyle.Circle:
                    return "\u25E6";
                default:
                    return "\u2022";
            }
        }

        static string ToRoman(int n)
        {
            var values = new[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            var names = new[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            var s = "";
            for (int i = 0; i < values.Length; i++)
                while (n >= values[i])
                {
                    s += names[i];
                    n -= values[i];
                }
            return s;
        }

        /// <summary>
        /// The paragraph's runs with their effective formatting (local values, styles and what
        /// the paragraph and its ancestors pass down).
        /// </summary>
        public static TextParagraph FromParagraph(Paragraph paragraph)
        {
            var p = new TextParagraph();
            if (paragraph.TextAlignment != TextAlignment.Left)
                p.Alignment = paragraph.TextAlignment.ToString();
            p.BreakPageBefore = paragraph.BreakPageBefore;
            p.Name = string.IsNullOrEmpty(paragraph.Name) ? null : paragraph.Name;

            var style = paragraph.GetStyleReference() as string;
            int level;
            if (style != null && style.StartsWith("Heading") && int.TryParse(style.Substring(7), out level) && level >= 1 && level <= 9)
                p.HeadingLevel = level;

            AddInlines(p.Runs, paragraph.Inlines, null);
            return p;
        }

        public static void AddInlines(List<TextRun> runs, InlineCollection inlines, string link)
        {
            foreach (var inline in inlines)
            {
                if (inline is Run)
                    runs.Add(ToRun(inline, ((Run)inline).Text, link));
                else if (inline is LineBreak)
                    runs.Add(new TextRun { IsBreak = true });
                else if (inline is Hyperlink)
                {
                    var h = (Hyperlink)inline;
                    string target = link;
                    if (h.NavigateUri != null)
                        target = h.NavigateUri.IsAbsoluteUri ? h.NavigateUri.AbsoluteUri : h.NavigateUri.OriginalString;
                    AddInlines(runs, h.Inlines, target);
                }
                else if (inline is Span)
                    AddInlines(runs, ((Span)inline).Inlines, link);
                else if (inline is InlineUIContainer)
                {
                    if (((InlineUIContainer)inline).Child != null)
                        runs.Add(new TextRun { Element = ((InlineUIContainer)inline).Child });
                }
                else if (inline is AnchoredBlock)
                    runs.Add(new TextRun { Element = inline });
            }
        }

        static TextRun ToRun(Inline inline, string text, string link)
        {
            var run = new TextRun
            {
                Text = text ?? "",
                Bold = inline.FontWeight.ToOpenTypeWeight() >= FontWeights.SemiBold.ToOpenTypeWeight(),
                Italic = inline.FontStyle != FontStyles.Normal,
                Link = link,
                FontFamily = inline.FontFamily != null ? inline.FontFamily.Source.Split(',')[0].Trim() : null,
            };
            if (inline.FontSize > 0 && !double.IsNaN(inline.FontSize))
                run.FontSize = Math.Round(inline.FontSize * 72.0 / 96.0 * 2) / 2;

            var decorations = inline.TextDecorations;
            for (var e = inline as DependencyObject; decorations == null || decorations.Count == 0; )
            {
                e = LogicalTreeHelper.GetParent(e);
                if (!(e is Inline))
                    break;
                decorations = ((Inline)e).TextDecorations;
            }
            run.Underline = decorations != null && decorations.Any(p => p.Location == TextDecorationLocation.Underline);

            var brush = inline.Foreground as SolidColorBrush;
            if (brush != null)
                run.Color = ToRgb(brush.Color);
            return run;
        }

        public static string ToRgb(Color c)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }
    }
}
