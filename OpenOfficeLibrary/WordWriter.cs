using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace BELRIDOR.OpenOfficeLibrary
{
    /// <summary>
    /// Saves a FlowDocument as a Word document (.docx): paragraphs with their character formatting,
    /// headings (outline levels), lists, tables, hyperlinks and bookmarks, pictures and other
    /// elements (rendered to pictures), page size and margins.
    /// </summary>
    public class WordWriter : DisposableController, IXamlConverter
    {
        // Word measures in twips (1/1440 inch) and EMU (1/914400 inch); WPF in pixels of 1/96 inch
        const int TwipsPerPixel = 15;
        /// <summary>
        /// 1440 / 96 = 15 twips and 914400 / 96 = 9525 EMU per pixel, so a 96-pixel (one-inch)
        /// picture is 914400 EMU wide.
        /// </summary>
        const long EmuPerPixel = 9525;

        /// <summary>
        /// These three are set afresh by each Save and shared by the helpers, so one instance
        /// cannot save two documents at the same time.
        /// </summary>
        MainDocumentPart _mMain;
        uint _mNextDrawingId;
        int _mNextBookmarkId;

        public WordWriter()
        {
        }

        public void Save(FlowDocument doc, IUrl target)
        {
            // The defaults are 8.5 by 11 inches (816 / 96 and 1056 / 96), with one-inch margins
            // (96 pixels, 1440 twips) wherever padding is NaN.
            double pageWidth = double.IsNaN(doc.PageWidth) ? 816 : doc.PageWidth;
            double pageHeight = double.IsNaN(doc.PageHeight) ? 1056 : doc.PageHeight;
            var padding = doc.PagePadding;
            Func<double, double> margin = p => double.IsNaN(p) ? 96 : p;

            using (var stream = new MemoryStream())
            {
                using (var package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
                {
                    _mMain = package.AddMainDocumentPart();
                    _mNextDrawingId = 1;
                    _mNextBookmarkId = 0;

                    var body = new W.Body();
                    // This is the room for text between the margins: 816 - 96 - 96 = 624 pixels
                    // with the defaults.
                    double width = pageWidth - margin(padding.Left) - margin(padding.Right);
                    foreach (var block in doc.Blocks)
                        AddBlock(body, block, width, 0);

                    // The section properties go after all blocks because Word reads them as the
                    // body's last child.
                    body.Append(new W.SectionProperties(
                        new W.PageSize { Width = Twips(pageWidth), Height = Twips(pageHeight) },
                        new W.PageMargin
                        {
                            Left = Twips(margin(padding.Left)), Right = Twips(margin(padding.Right)),
                            Top = (int)Twips(margin(padding.Top)), Bottom = (int)Twips(margin(padding.Bottom)),
                            Header = 720, Footer = 720, Gutter = 0,
                        }));
                    _mMain.Document = new W.Document(body);
                    _mMain.Document.Save();
                }
                // The package is written out to the stream only when the using above disposes it,
                // so the stream is rewound and copied after that.
                stream.Position = 0;
                FileSystem.Default.WriteUrl(stream, target);
            }
        }

        /// <summary>
        /// Negative sizes become 0 because a uint cannot hold them; 96 pixels gives 1440.
        /// </summary>
        static uint Twips(double pixels)
        {
            return (uint)Math.Max(0, Math.Round(pixels * TwipsPerPixel));
        }

        /// <summary>
        /// Adds a block to the body or cell; width is the room it has, in pixels; level the depth
        /// of the lists it is in.
        /// </summary>
        void AddBlock(OpenXmlCompositeElement container, Block block, double width, int level, string marker = null)
        {
            if (block is Paragraph)
                AddParagraph(container, TextContent.FromParagraph((Paragraph)block), (Paragraph)block, width, level, marker);
            else if (block is Section)
            {
                // The page break gets its own paragraph ahead of the bookmark, so a link to the
                // section lands after the break.
                if (block.BreakPageBefore)
                    container.Append(new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
                // A named section (such as the table of contents) is a place that links point to
                var bookmark = string.IsNullOrEmpty(block.Name) ? null : (_mNextBookmarkId++).ToString();
                if (bookmark != null)
                    container.Append(new W.BookmarkStart { Id = bookmark, Name = block.Name });
                foreach (var b in ((Section)block).Blocks)
                {
                    AddBlock(container, b, width, level, marker);
                    // Only the first block of a section carries the list marker; the blocks after
                    // it follow unmarked.
                    marker = null;
                }
                if (bookmark != null)
                    container.Append(new W.BookmarkEnd { Id = bookmark });
            }
            else if (block is List)
            {
                var list = (List)block;
                int n = list.StartIndex;
                foreach (var item in list.ListItems)
                {
                    // Items are numbered up from StartIndex. Only the first block of an item shows
                    // the marker.
                    var m = TextContent.GetMarker(list.MarkerStyle, n++);
                    foreach (var b in item.Blocks)
                    {
                        // 24 pixels is 360 twips, the same step as the Indentation Left that
                        // AddParagraph writes for each level.
                        AddBlock(container, b, width - 24, level + 1, m);
                        m = null;
                    }
                }
            }
            else if (block is Table)
                AddTable(container, (Table)block, width);
            else if (block is BlockUIContainer)
            {
                var child = ((BlockUIContainer)block).Child;
                var p = new W.Paragraph();
                var align = block.TextAlignment;
                // Left is Word's default and is not written. The enum's name ("Center", "Right",
                // "Justify") picks the value in Justification.
                if (align != TextAlignment.Left)
                    p.Append(new W.ParagraphProperties(Justification(align.ToString())));
                // A missing or undrawable child still leaves an empty paragraph in its place.
                var drawing = child != null ? ToDrawing(child, width) : null;
                if (drawing != null)
                    p.Append(new W.Run(drawing));
                container.Append(p);
            }
        }

        void AddParagraph(OpenXmlCompositeElement container, TextParagraph text, Paragraph source, double width, int level, string marker)
        {
            var p = new W.Paragraph();
            var props = new W.ParagraphProperties();
            // KeepNext keeps a heading on the same page as the paragraph after it.
            if (text.HeadingLevel > 0)
                props.Append(new W.KeepNext());
            if (text.BreakPageBefore)
                props.Append(new W.PageBreakBefore());

            var spacing = new W.SpacingBetweenLines();
            // A NaN margin leaves Word's own spacing, and the spacing element is written only if
            // one side was set.
            if (!double.IsNaN(source.Margin.Top))
                spacing.Before = Twips(source.Margin.Top).ToString();
            if (!double.IsNaN(source.Margin.Bottom))
                spacing.After = Twips(source.Margin.Bottom).ToString();
            if (spacing.HasAttributes)
                props.Append(spacing);

            // Level 2 gives Left 720. With a marker, Hanging 360 pulls the first line back so that
            // marker and tab sit left of the text. A text indent is used only outside lists.
            if (level > 0)
                props.Append(new W.Indentation { Left = (level * 360).ToString(), Hanging = !string.IsNullOrEmpty(marker) ? "360" : null });
            else if (!double.IsNaN(source.TextIndent) && source.TextIndent != 0)
                props.Append(new W.Indentation { FirstLine = Twips(source.TextIndent).ToString() });

            if (text.Alignment != null)
                props.Append(Justification(text.Alignment));
            // Outline levels count from 0, so heading level 1 is written as 0.
            if (text.HeadingLevel > 0)
                props.Append(new W.OutlineLevel { Val = text.HeadingLevel - 1 });
            if (props.HasChildren)
                p.Append(props);

            // -1 stands for no bookmark in this paragraph.
            int bookmark = -1;
            if (text.Name != null)
            {
                bookmark = _mNextBookmarkId++;
                p.Append(new W.BookmarkStart { Id = bookmark.ToString(), Name = text.Name });
            }

            // The tab after the marker moves the text to the hanging indent's edge.
            if (!string.IsNullOrEmpty(marker))
                p.Append(new W.Run(new W.Text(marker) { Space = SpaceProcessingModeValues.Preserve }, new W.TabChar()));

            // Figures and floaters cannot sit inside a Word paragraph, so they are collected here
            // and written after it.
            var anchored = new List<AnchoredBlock>();
            W.Hyperlink hyperlink = null;
            string link = null;
            foreach (var run in text.Runs)
            {
                if (run.Element is AnchoredBlock)
                {
                    anchored.Add((AnchoredBlock)run.Element);
                    continue;
                }

                var drawing = run.Element != null ? ToDrawing((UIElement)run.Element, width) : null;
                // An element that gives no picture still leaves an empty run, so it joins the
                // current link like any other run.
                var r = run.Element != null ? (drawing != null ? new W.Run(drawing) : new W.Run()) : ToRun(run);
                // Consecutive runs with the same link share one hyperlink element. A link that
                // ToHyperlink rejects sends its runs straight into the paragraph.
                if (run.Link != link)
                {
                    link = run.Link;
                    hyperlink = link != null ? ToHyperlink(link) : null;
                    if (hyperlink != null)
                        p.Append(hyperlink);
                }
                if (hyperlink != null)
                    hyperlink.Append(r);
                else
                    p.Append(r);
            }

            // The end comes after all runs, so the bookmark spans the whole paragraph.
            if (bookmark >= 0)
                p.Append(new W.BookmarkEnd { Id = bookmark.ToString() });
            container.Append(p);

            // Figures and floaters follow the paragraph they are anchored in
            foreach (var a in anchored)
                foreach (var b in a.Blocks)
                    AddBlock(container, b, width, level);
        }

        /// <summary>A link to a place in the document ("#name") or to an address; null for neither.</summary>
        W.Hyperlink ToHyperlink(string link)
        {
            // "#name" points to the bookmark of that name; other text must parse as an absolute
            // URI, and it becomes an external relationship.
            if (link.StartsWith("#"))
                return new W.Hyperlink { Anchor = link.Substring(1), History = true };
            Uri uri;
            if (!Uri.TryCreate(link, UriKind.Absolute, out uri))
                return null;
            return new W.Hyperlink { Id = _mMain.AddHyperlinkRelationship(uri, true).Id, History = true };
        }

        static W.Justification Justification(string alignment)
        {
            switch (alignment)
            {
                case "Center": return new W.Justification { Val = W.JustificationValues.Center };
                case "Right": return new W.Justification { Val = W.JustificationValues.Right };
                case "Justify": return new W.Justification { Val = W.JustificationValues.Both };
                // "Left" and any unknown name both give left alignment.
                default: return new W.Justification { Val = W.JustificationValues.Left };
            }
        }

        static W.Run ToRun(TextRun run)
        {
            var props = new W.RunProperties();
            if (run.FontFamily != null)
                props.Append(new W.RunFonts { Ascii = run.FontFamily, HighAnsi = run.FontFamily, ComplexScript = run.FontFamily });
            if (run.Bold)
                props.Append(new W.Bold());
            if (run.Italic)
                props.Append(new W.Italic());
            if (run.Color != null)
                props.Append(new W.Color { Val = run.Color });
            if (run.FontSize > 0)
                props.Append(new W.FontSize { Val = ((int)Math.Round(run.FontSize * 2)).ToString() });
            if (run.Underline)
                props.Append(new W.Underline { Val = W.UnderlineValues.Single });

            var r = new W.Run();
            if (props.HasChildren)
                r.Append(props);
            // A break with no type is a line break, not a page break.
            if (run.IsBreak)
                r.Append(new W.Break());
            else
            {
                // Tabs are Word's own element
                var parts = (run.Text ?? "").Split('\t');
                // "a\tb" gives text, tab, text. Empty parts are skipped, so "\t\t" gives just two
                // tabs. Preserve keeps leading and trailing spaces that Word would otherwise drop.
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i > 0)
                        r.Append(new W.TabChar());
                    if (parts[i].Length > 0)
                        r.Append(new W.Text(parts[i]) { Space = SpaceProcessingModeValues.Preserve });
                }
            }
            return r;
        }

        void AddTable(OpenXmlCompositeElement container, Table table, double width)
        {
            var rows = table.RowGroups.SelectMany(g => g.Rows).ToList();
            // The column count is the larger of the declared columns and the widest row, with each
            // cell counting its span (at least 1). An empty table writes nothing, not even the
            // paragraph that follows tables.
            int count = Math.Max(table.Columns.Count, rows.Select(r => r.Cells.Sum(c => Math.Max(1, c.ColumnSpan))).DefaultIfEmpty(0).Max());
            if (count == 0)
                return;

            // Column widths: pixel widths as they are, the room left shared by the star and auto columns
            var widths = new double[count];
            var shares = new double[count];
            for (int i = 0; i < count; i++)
            {
                // Undeclared columns take one share, like 1*. Auto columns also take one share.
                var w = i < table.Columns.Count ? table.Columns[i].Width : new GridLength(1, GridUnitType.Star);
                if (w.IsAbsolute)
                    widths[i] = w.Value;
                else
                    shares[i] = w.IsStar ? w.Value : 1;
            }
            // Example: width 600 with columns of 100 px, 1* and 2* gives room 500 and widths 100,
            // 166.7 and 333.3. If the fixed widths exceed the room, star columns get 0.
            double room = Math.Max(0, width - widths.Sum());
            if (shares.Sum() > 0)
                for (int i = 0; i < count; i++)
                    if (shares[i] > 0)
                        widths[i] = room * shares[i] / shares.Sum();

            var t = new W.Table();
            // With fixed layout, Word keeps the grid widths instead of refitting columns to their
            // content. The 75-twip side margins are 5 pixels each, which is why cell content gets
            // cellWidth - 10.
            t.Append(new W.TableProperties(
                new W.TableWidth { Width = Twips(widths.Sum()).ToString(), Type = W.TableWidthUnitValues.Dxa },
                new W.TableLayout { Type = W.TableLayoutValues.Fixed },
                new W.TableCellMarginDefault(
                    new W.TopMargin { Width = "0", Type = W.TableWidthUnitValues.Dxa },
                    new W.TableCellLeftMargin { Width = 75, Type = W.TableWidthValues.Dxa },
                    new W.BottomMargin { Width = "0", Type = W.TableWidthUnitValues.Dxa },
                    new W.TableCellRightMargin { Width = 75, Type = W.TableWidthValues.Dxa })));
            t.Append(new W.TableGrid(widths.Select(w => new W.GridColumn { Width = Twips(w).ToString() })));

            // Cells that span rows: per column, the rows still to cover and the span of columns
            var pending = new int[count];
            var pendingSpan = new int[count];
            foreach (var row in rows)
            {
                var tr = new W.TableRow();
                int column = 0;
                // Fills the columns still covered from rows above with continue cells of the same
                // span. It runs at the row start and after each cell, so covered columns anywhere
                // in the row are filled.
                Action continueMerges = () =>
                {
                    while (column < count && pending[column] > 0)
                    {
                        pending[column]--;
                        // Word requires a cell to end with a paragraph, so even a continue cell
                        // gets an empty one.
                        tr.Append(Cell(widths, column, pendingSpan[column], new W.VerticalMerge { Val = W.MergedCellValues.Continue }, null, new W.Paragraph()));
                        column += pendingSpan[column];
                    }
                };
                continueMerges();
                foreach (var cell in row.Cells)
                {
                    // Cells beyond the column count are dropped, and a span is clipped to the
                    // columns left.
                    if (column >= count)
                        break;
                    int span = Math.Max(1, Math.Min(cell.ColumnSpan, count - column));

                    W.VerticalMerge merge = null;
                    if (cell.RowSpan > 1)
                    {
                        merge = new W.VerticalMerge { Val = W.MergedCellValues.Restart };
                        // RowSpan 3 leaves 2 continue cells for the next two rows.
                        pending[column] = cell.RowSpan - 1;
                        pendingSpan[column] = span;
                    }

                    var background = cell.Background ?? row.Background ?? ((TableRowGroup)row.Parent).Background;
                    var c = Cell(widths, column, span, merge, CellLook(cell, background));
                    double cellWidth = widths.Skip(column).Take(span).Sum();
                    foreach (var b in cell.Blocks)
                        AddBlock(c, b, cellWidth - 10, 0);
                    // A cell that is empty or ends in a table needs a closing paragraph.
                    if (!(c.LastChild is W.Paragraph))
                        c.Append(new W.Paragraph());
                    tr.Append(c);
                    column += span;
                    continueMerges();
                }
                t.Append(tr);
            }
            container.Append(t);
            // A table is followed by a paragraph, so that two tables do not join
            container.Append(new W.Paragraph());
        }

        static W.TableCell Cell(double[] widths, int column, int span, W.VerticalMerge merge, OpenXmlElement[] look, params OpenXmlElement[] content)
        {
            var props = new W.TableCellProperties(new W.TableCellWidth { Width = Twips(widths.Skip(column).Take(span).Sum()).ToString(), Type = W.TableWidthUnitValues.Dxa });
            if (span > 1)
                props.Append(new W.GridSpan { Val = span });
            if (merge != null)
                props.Append(merge);
            if (look != null)
                props.Append(look);
            var c = new W.TableCell(props);
            c.Append(content);
            return c;
        }

        /// <summary>The cell's borders and shading.</summary>
        static OpenXmlElement[] CellLook(TableCell cell, Brush background)
        {
            var look = new List<OpenXmlElement>();
            var thickness = cell.BorderThickness;
            var brush = cell.BorderBrush as SolidColorBrush;
            if (brush != null && (thickness.Left > 0 || thickness.Top > 0 || thickness.Right > 0 || thickness.Bottom > 0))
            {
                var color = TextContent.ToRgb(brush.Color);
                // Border size is in eighths of a point; 1 px is 0.75 pt, which is 6 eighths. Thin
                // borders are raised to at least 2.
                Func<double, uint> size = px => (uint)Math.Max(2, Math.Round(px * 6));
                var borders = new W.TableCellBorders();
                if (thickness.Top > 0) borders.Append(new W.TopBorder { Val = W.BorderValues.Single, Size = size(thickness.Top), Color = color });
                if (thickness.Left > 0) borders.Append(new W.LeftBorder { Val = W.BorderValues.Single, Size = size(thickness.Left), Color = color });
                if (thickness.Bottom > 0) borders.Append(new W.BottomBorder { Val = W.BorderValues.Single, Size = size(thickness.Bottom), Color = color });
                if (thickness.Right > 0) borders.Append(new W.RightBorder { Val = W.BorderValues.Single, Size = size(thickness.Right), Color = color });
                look.Add(borders);
            }
            var fill = background as SolidColorBrush;
            // Only solid brushes are used, and a fully transparent one gives no shading.
            if (fill != null && fill.Color.A > 0)
                look.Add(new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = TextContent.ToRgb(fill.Color) });
            return look.ToArray();
        }

        /// <summary>
        /// A picture of the element: an Image's bitmap as it is, any other element rendered; no
        /// wider than maxWidth (pixels).
        /// </summary>
        W.Drawing ToDrawing(UIElement element, double maxWidth)
        {
            BitmapSource bitmap = null;
            double width = 0, height = 0;
            var image = element as Image;
            var fe = element as FrameworkElement;
            if (image != null && image.Source is BitmapSource)
            {
                bitmap = (BitmapSource)image.Source;
                // Size comes from the explicit Width/Height, else the laid-out size, else the
                // bitmap's own size. Each axis is chosen on its own.
                width = !double.IsNaN(image.Width) ? image.Width : image.ActualWidth > 0 ? image.ActualWidth : bitmap.Width;
                height = !double.IsNaN(image.Height) ? image.Height : image.ActualHeight > 0 ? image.ActualHeight : bitmap.Height;
            }
            else if (fe != null)
            {
                // An element that was never laid out is measured within maxWidth (with unlimited
                // height) before it is rendered.
                if (fe.ActualWidth == 0 || fe.ActualHeight == 0)
                {
                    fe.Measure(new Size(double.IsNaN(fe.Width) ? maxWidth : fe.Width, double.IsNaN(fe.Height) ? double.PositiveInfinity : fe.Height));
                    fe.Arrange(new Rect(fe.DesiredSize));
                    fe.UpdateLayout();
                }
                bitmap = fe.RenderToBitmap();
                width = bitmap.Width;
                height = bitmap.Height;
            }
            if (bitmap == null || width <= 0 || height <= 0)
                return null;

            // Scaling keeps the aspect ratio: 1200 by 600 with maxWidth 600 gives 600 by 300. A
            // maxWidth of 0 or less means no limit.
            if (width > maxWidth && maxWidth > 0)
            {
                height = height * maxWidth / width;
                width = maxWidth;
            }

            // Every picture is stored re-encoded as PNG, whatever its source format.
            var part = _mMain.AddImagePart(ImagePartType.Png);
            using (var stream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(stream);
                stream.Position = 0;
                part.FeedData(stream);
            }

            long cx = (long)(width * EmuPerPixel), cy = (long)(height * EmuPerPixel);
            // Drawing ids must be unique in the document; they count up from 1 within each Save.
            uint id = _mNextDrawingId++;
            var name = "Picture " + id;
            return new W.Drawing(
                new DW.Inline(
                    new DW.Extent { Cx = cx, Cy = cy },
                    new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                    new DW.DocProperties { Id = id, Name = name },
                    new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                    new A.Graphic(
                        new A.GraphicData(
                            new PIC.Picture(
                                new PIC.NonVisualPictureProperties(
                                    new PIC.NonVisualDrawingProperties { Id = 0U, Name = name + ".png" },
                                    new PIC.NonVisualPictureDrawingProperties()),
                                new PIC.BlipFill(
                                    new A.Blip { Embed = _mMain.GetIdOfPart(part) },
                                    new A.Stretch(new A.FillRectangle())),
                                new PIC.ShapeProperties(
                                    new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = cx, Cy = cy }),
                                    new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                        { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
                { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U });
        }
    }
}
