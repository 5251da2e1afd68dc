/*
 * Builds a report as a WPF FlowDocument held in a XamlPageFile and writes it out as XAML, XPS,
 * Word or PDF, chosen by the target's extension. Report-building calls append blocks to whichever
 * block collection is on top of a section stack, so OpenSection and CloseSection nest content and
 * must be paired; the constructor pushes the document's root blocks first. AddToToc gives the last
 * heading a generated anchor and adds a linking paragraph to the TOC section, plus a copy in the
 * innermost open subtoc. Tables become FlowDocument tables with header, body, an optional
 * "Remaining" summary row for rows cut by MaxOutputCount, and footer rows, then get styled from
 * the per-cell styles the report table collects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Windows = System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class XamlReportWriter : ReportWriter
    {
        /// <summary>
        /// Checks the extension in order XAML, XPS, PDF, Word; PDF is matched only against its
        /// default extension, while the others accept any of their listed extensions. Any other
        /// extension throws NotSupportedException.
        /// </summary>
        public override void Save(IUrl url)
        {
            if (url.HasExtensionIn(FileExtensions.Xaml.Extensions))
            {
                SaveToXaml(url);
            }
            else if (url.HasExtensionIn(FileExtensions.Xps.Extensions))
            {
                SaveToXps(url);
            }
            else if (url.HasExtensionIn(FileExtensions.AdobePdf.DefaultExtension))
            {
                SaveToPdf(url);
            }
            else if (url.HasExtensionIn(FileExtensions.MsOfficeWord.Extensions))
            {
                SaveToWord(url);
            }
            else
                throw new NotSupportedException();
        }

        public void SaveToXps(IUrl xps)
        {
            ExecContext.LogStandardLine("Getting default printer settings".Ellipses());

            // Page size and printable area come from the local default print queue, so XPS output
            // depends on the machine's default printer; with none, this throws.
            var server = new System.Printing.LocalPrintServer();
            var que = server.DefaultPrintQueue;

            if (que == null)
                throw new Exception("There is no default printer");

            var document = Document.FlowDocumentContent;

            // Resources are attached again before pagination so style references in the content
            // resolve.
            if (ResourceFile != null)
                document.Resources = ResourceFile.AcquireInternal();

            //Set output source for Writer
            FileSystem.Default.CreateFolder(xps.ToFolder());
            using (var xpsDoc = new System.Windows.Xps.Packaging.XpsDocument(xps.ToFileSystemPath(), FileAccess.Write))
            {
                var writer = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDoc);

                var imgArea = que.GetPrintCapabilities().PageImageableArea;
                var ticket = que.UserPrintTicket;
                var paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
                // The page size is the print ticket's media size; PageMediaSize Width and Height
                // are nullable, so .Value throws if the ticket leaves them unset.
                paginator.PageSize = new Size(ticket.PageMediaSize.Width.Value, ticket.PageMediaSize.Height.Value);
                var padding = document.PagePadding;
                // Each side keeps the larger of the existing padding and the printer's unprintable
                // margin. Example: media width 816, OriginWidth 18, ExtentWidth 780 gives a right
                // margin of 816 - 798 = 18; with the constructor's padding of 62, all sides stay
                // 62.
                document.PagePadding = new Thickness(
                    Math.Max(imgArea.OriginWidth, padding.Left),
                    Math.Max(imgArea.OriginHeight, padding.Top),
                    Math.Max(ticket.PageMediaSize.Width.Value - (imgArea.OriginWidth + imgArea.ExtentWidth), padding.Right),
                    Math.Max(ticket.PageMediaSize.Height.Value - (imgArea.OriginHeight + imgArea.ExtentHeight), padding.Bottom));
                // An infinite column width makes the FlowDocument lay out one full-width column
                // per page instead of several columns.
                document.ColumnWidth = double.PositiveInfinity;

                ExecContext.LogStandardLine("Writing XPS".Ellipses());

                // Writing happens inside the using block so the package is closed only after the
                // paginated content is written.
                writer.Write(paginator);
            }
        }

        /// <summary>
        /// Replaces every chart hosted in a BlockUIContainer with a PNG image before serialising
        /// the document.
        /// </summary>
        public void SaveToXaml(IUrl xaml)
        {
            var document = Document.FlowDocumentContent;

            if (ResourceFile != null)
                document.Resources = ResourceFile.AcquireInternal();

            // convert all charts into images to avoid rendering issues in other applications
            foreach (var blc in document.EnumerateTextElements<BlockUIContainer>().ToArray())
                if (blc.Child as CustomChart != null)
                {
                    // A clone is measured and arranged at its own Width and Height so it has a
                    // layout before it is rendered to a bitmap.
                    var chart = (blc.Child as CustomChart).CloneChart();
                    chart.Measure(new Size(chart.Width, chart.Height));
                    chart.Arrange(new Rect(0, 0, chart.Width, chart.Height));
                    chart.UpdateLayout();


                    // The bitmap is saved to a temporary PNG file and loaded back into a
                    // BitmapImage through that file's URI.
                    var pngurl = FileSystem.Default.GenerateTemporary("png");
                    chart.RenderToBitmapUsingWindow().Save(pngurl);
                    var pngimg = new BitmapImage();
                    pngimg.BeginInit();
                    pngimg.UriSource = pngurl.ToSystemUri();
                    pngimg.EndInit();

                    // Stretch.None keeps the image at the rendered pixel size instead of scaling
                    // it to the container.
                    var pngcontrol = new Image { Stretch = Stretch.None, Source = pngimg };

                    blc.Child = pngcontrol;
                }

            // Called after all changes to the flow document and before Save.
            Document.UnparseInternal();
            Document.Save(xaml);
        }

        /// <summary>
        /// Delegates to WordWriter, passing on ExecContext so its logging goes to the same place;
        /// the writer is disposed once the file is saved.
        /// </summary>
        public void SaveToWord(IUrl target)
        {
            if (ResourceFile != null)
                Document.FlowDocumentContent.Resources = ResourceFile.AcquireInternal();

            using (var writer = new WordWriter())
            {
                writer.ExecContext = ExecContext;
                writer.Save(Document.FlowDocumentContent, target);
            }
        }

        /// <summary>
        /// PDF is produced in two steps: the document is written to a temporary .docx, then a
        /// WordApplication converts that file to the target. The outer using keeps the
        /// DisposableUrl alive until the conversion has finished.
        /// </summary>
        public void SaveToPdf(IUrl target)
        {
            if (ResourceFile != null)
                Document.FlowDocumentContent.Resources = ResourceFile.AcquireInternal();

            using (var docx = new DisposableUrl(FileSystem.Default.GenerateTemporary("docx")))
            {
                using (var writer = new WordWriter())
                {
                    writer.ExecContext = ExecContext;
                    ExecContext.LogStandardLine("Saving Microsoft Word document".Ellipses());
                    writer.Save(Document.FlowDocumentContent, docx.Url);
                }

                // hack to make sure Word is done
                System.Threading.Thread.Sleep(2000);

                // The WordApplication is disposed right after the conversion.
                using (var wordapp = new WordApplication())
                {
                    ExecContext.LogStandardLine("Converting Microsoft Word document to PDF".Ellipses());
                    wordapp.ConvertToPDF(docx.Url, target);
                }
            }
        }

        /// <summary>
        /// The page file whose FlowDocumentContent is built by the Add methods and written by every
        /// Save variant.
        /// </summary>
        public XamlPageFile Document { get; private set; }
        /// <summary>
        /// Block collections that new content is appended to; the top is CurrentSection and the
        /// bottom is the root block list pushed by the constructor.
        /// </summary>
        Stack<BlockCollection> _mSectionStack = new Stack<BlockCollection>();
        /// <summary>
        /// Block collections of the open subtocs; AddToToc copies each entry into the top one only.
        /// </summary>
        Stack<BlockCollection> _mSubtocSectionStack = new Stack<BlockCollection>();

        /// <summary>
        /// Assigning this public field directly skips the SetSourceDictionary call that the
        /// property setter makes.
        /// </summary>
        public XamlResourceFile _mResourceFile;
        public XamlResourceFile ResourceFile
        {
            get { return _mResourceFile; }
            // Besides storing the value, registers the dictionary on the flow document, so
            // Document must already exist when this runs.
            set
            {
                _mResourceFile = value;
                Custom.SetSourceDictionary(Document.FlowDocumentContent, _mResourceFile);
            }
        }

        /// <summary>
        /// Peek throws InvalidOperationException on an empty stack, which happens if CloseSection
        /// is called more often than OpenSection and pops the root.
        /// </summary>
        protected BlockCollection CurrentSection
        {
            get { return _mSectionStack.Peek(); }
        }

        /// <summary>
        /// Per-user stylesheet folder: the "Stylesheets" subfolder of Url.UserDocumentsCompanyPath.
        /// </summary>
        public static IUrl UserStylesheetsFolder
        {
            get { return Url.UserDocumentsCompanyPath.AddFolder("Stylesheets"); }
        }

        /// <summary>
        /// Document is created before ResourceFile is assigned because the setter uses
        /// Document.FlowDocumentContent. TocSection is only created here; it appears in the output
        /// once InsertTocSection places it.
        /// </summary>
        public XamlReportWriter()
        {
            Document = new XamlPageFile();
            Document.CreateDefaultFlowDocument();
            Document.SaveToInternal();
            // Default padding of 62 on every side; SaveToXps widens it only where the printer's
            // margin is larger.
            Document.FlowDocumentContent.PagePadding = new Thickness(62);
            _mSectionStack.Push(Document.FlowDocumentContent.Blocks);

            TocSection = new Section();
            TocSection.Name = "TOC";

            ResourceFile = GetDefaultResourceDictionary();
        }

        /// <summary>
        /// Loads the embedded ReportStyles.xaml and sets that embedded URL as the dictionary's
        /// Source.
        /// </summary>
        public static XamlResourceFile GetDefaultResourceDictionary()
        {
            var url = new Url("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/ReportStyles.xaml");
            var dict = new XamlResourceFile();
            dict.Load(url);
            dict.LoadInternal();
            dict.ResourceDictionary.Source = url.ToSystemUri();

            return dict;
        }

        public override void SetTitle()
        {
            base.SetTitle();
            // Whatever block is last in the current section after base.SetTitle runs starts on a
            // new page; Last throws if the section is empty.
            CurrentSection.Last().BreakPageBefore = true;
        }

        public override void InsertTocSection()
        {
            // The same TocSection object is placed here, so entries added later by AddToToc still
            // show up at this position.
            CurrentSection.Add(TocSection);
        }

        public override void InsertSubtocSection()
        {
            // Whenever an item is added to the TOC, it will be copied to the subtoc.
            var subtoc = new Section();
            // CurrentSection is not changed, so later content follows the subtoc, and only
            // AddToToc writes into it until EndSubtocSection.
            _mSubtocSectionStack.Push(subtoc.Blocks);
            CurrentSection.Add(subtoc);
        }

        public override void EndSubtocSection()
        {
            // Pop throws if no subtoc is open.
            _mSubtocSectionStack.Pop();
        }

        /// <summary>
        /// Works on the last block of the current section, so it must be called right after the
        /// heading is added.
        /// </summary>
        public override void AddToToc(int level)
        {
            // Anchors are "A" plus the counter: with NextAnchor at 7 the heading is named "A7" and
            // the TOC link targets "#A7"; the increment keeps names unique.
            var anchor = "A{0}".Fmt(NextAnchor);
            NextAnchor++;

            // Make a link on the heading back to the TOC
            var heading = CurrentSection.Last();
            heading.Name = anchor;
            // The heading text is read before the heading's inlines are moved into a hyperlink.
            var text = heading.GetText();

            if (heading is Paragraph)
            {
                var p = heading as Paragraph;
                // The first-inline check keeps repeated calls from nesting links, and an empty
                // paragraph is left alone. The link targets "#TOC", the name given to TocSection.
                if (AutoLinkHeadingsToTOC && p.Inlines.FirstInline != null && !(p.Inlines.FirstInline is Hyperlink))
                {
                    var hyl = new Hyperlink();
                    hyl.NavigateUri = new Uri("#TOC", UriKind.Relative);
                    // The inlines are copied out first because Clear empties the collection that
                    // would otherwise be enumerated.
                    var inlines = p.Inlines.ToArray();
                    p.Inlines.Clear();
                    hyl.Inlines.AddRange(inlines);
                    p.Inlines.Add(hyl);
                }
            }

            var run = new Run();
            run.Text = text;
            var link = new Hyperlink();
            link.NavigateUri = new Uri("#" + anchor, UriKind.Relative);
            link.Inlines.Add(run);

            var paragraph = new Paragraph();
            // The style name carries the level, e.g. level 2 uses "TOC2".
            paragraph.SetStyleReference("TOC{0}".Fmt(level));
            paragraph.Inlines.Add(link);

            TocSection.Blocks.Add(paragraph);

            // If the subtoc is open, insert a copy of the item there as well.
            if (_mSubtocSectionStack.Count > 0)
                _mSubtocSectionStack.Peek().Add(paragraph.Clone<Paragraph>());
        }

        /// <summary>
        /// A positive DisableOutput counter suppresses this and the other content methods.
        /// </summary>
        public override void AddChart(CustomChart chart)
        {
            if (DisableOutput > 0)
                return;

            // PDF and Word targets get a bitmap rendered with an argument of 72 and sized to the
            // chart's Width and Height; other targets embed the live chart after
            // ForceLoadUsingWindow.
            if (TargetUrl.HasExtensionIn(FileExtensions.AdobePdf.DefaultExtension) || TargetUrl.HasExtensionIn(FileExtensions.MsOfficeWord.Extensions))
            {
                var rasterChart = new Image { Stretch = Stretch.None, Source = chart.RenderToBitmapUsingWindow(72) };
                rasterChart.Height = chart.Height;
                rasterChart.Width = chart.Width;
                var container = new BlockUIContainer();
                container.Child = rasterChart;
                CurrentSection.Add(container);
            }
            else
            {
                chart.ForceLoadUsingWindow();

                var container = new BlockUIContainer { Child = chart };
                CurrentSection.Add(container);
            }
        }

        /// <summary>
        /// Appends a Section and makes its blocks the target for later content. OpenSection and its
        /// CloseSection must see the same DisableOutput state, since both are skipped while it is
        /// positive.
        /// </summary>
        public override void OpenSection()
        {
            if (DisableOutput > 0)
                return;

            var section = new Section();
            CurrentSection.Add(section);
            _mSectionStack.Push(section.Blocks);
        }

        public override void CloseSection()
        {
            if (DisableOutput > 0)
                return;

            _mSectionStack.Pop();
        }

        public override void AddHeading(int level, string text)
        {
            if (DisableOutput > 0)
                return;

            var paragraph = new Paragraph();
            // The style name carries the level, e.g. level 1 uses "Heading1"; the paragraph is
            // added to the section before its text is filled in.
            paragraph.SetStyleReference("Heading{0}".Fmt(level));
            CurrentSection.Add(paragraph);
            Add(paragraph.Inlines, text, default(ValueFormat?));
        }

        public override void Add(IEnumerable<Block> blocks)
        {
            if (DisableOutput > 0)
                return;

            // Each block is cloned so the caller's blocks stay in their own collection.
            foreach (var block in blocks)
                CurrentSection.Add(block.Clone<Block>());
        }

        public override void AddParagraph(string text)
        {
            if (DisableOutput > 0)
                return;

            var paragraph = new Paragraph();
            paragraph.SetStyleReference("Normal");
            CurrentSection.Add(paragraph);
            Add(paragraph.Inlines, text, default(ValueFormat?));
        }

        /// <summary>
        /// Wraps the text in markup tags understood by AddFormat: Bold turns "42" into "[b]42[/b]",
        /// Italics uses [i], Plain uses [l]. A null format leaves the text as is; any other format
        /// value throws NotImplementedException.
        /// </summary>
        protected void Add(InlineCollection coll, string argtext, ValueFormat? fmt)
        {
            var text = argtext;

            if (fmt != null)
                switch (fmt.Value)
                {
                    case ValueFormat.Bold:
                        text = "[b]{0}[/b]".Fmt(text);
                        break;
                    case ValueFormat.Italics:
                        text = "[i]{0}[/i]".Fmt(text);
                        break;
                    case ValueFormat.Plain:
                        text = "[l]{0}[/l]".Fmt(text);
                        break;
                    default:
                        throw new NotImplementedException();
                }

            IUrl link = null;
            // A link built from HyperlinkRoot is passed along unless the target is a PowerPoint
            // file or HyperlinkRoot is null.
            if (!TargetUrl.HasExtensionIn(FileExtensions.MsOfficePowerPoint.Extensions))
                if (HyperlinkRoot != null)
                    link = new Url(HyperlinkRoot);

            coll.AddFormat(text, link);
        }

        public override void AddTable(ReportTable datatable, int footerCount)
        {
            if (DisableOutput > 0)
                return;

            // An empty table produces a single paragraph with the notice passed through Paren,
            // instead of a table.
            if (datatable.Rows.Count == 0)
            {
                var paragraph = new Paragraph();
                CurrentSection.Add(paragraph);
                paragraph.Inlines.Add("Table contains no data".Paren());
                return;
            }

            IEnumerable<DataColumn> datacols = datatable.RawColumns;
            // When OutDataColumns1 is not empty, the table is split into up to four tables, and
            // each later group is output only if the group before it was not empty; otherwise one
            // table shows RawColumns.
            if (datatable.OutDataColumns1.Count() > 0)
            {
                AddTable(datatable, footerCount, datatable.OutDataColumns1);
                if (datatable.OutDataColumns2.Count() > 0)
                {
                    AddTable(datatable, footerCount, datatable.OutDataColumns2);
                    if (datatable.OutDataColumns3.Count() > 0)
                    {
                        AddTable(datatable, footerCount, datatable.OutDataColumns3);
                        if (datatable.OutDataColumns4.Count() > 0)
                        {
                            AddTable(datatable, footerCount, datatable.OutDataColumns4);
                        }
                    }
                }
            }
            else
            {
                AddTable(datatable, footerCount, datacols);
            }
        }

        /// <summary>
        /// Each split table repeats every LabelsColumns column first, followed by its own group's
        /// columns, looked up by name.
        /// </summary>
        void AddTable(ReportTable datatable, int footerCount, IEnumerable<string> datacols)
        {
            var outcols = new List<DataColumn>();
            foreach (var col in datatable.LabelsColumns)
                outcols.Add(datatable.Columns[col]);

            foreach (var col in datacols)
                outcols.Add(datatable.Columns[col]);

            AddTable(datatable, footerCount, outcols);
        }

        void AddTable(ReportTable datatable, int footerCount, IEnumerable<DataColumn> outcols)
        {
            var output = new Table();
            output.SetStyleReference("ReportTable");
            CurrentSection.Add(output);

            foreach (var col in outcols)
            {
                var column = new TableColumn();
                // The width's unit picks the GridLength kind; star and auto keep the raw number,
                // and anything else is converted to pixels.
                var width = datatable.GetColumnWidth(col.ColumnName, DefaultColumnWidth);
                if (width.Unit == Unit.Star)
                    column.Width = new GridLength(width.Number, GridUnitType.Star);
                else if (width.Unit == Unit.Auto)
                    column.Width = new GridLength(width.Number, GridUnitType.Auto);
                else
                    column.Width = new GridLength(width.GetPixelValue(), GridUnitType.Pixel);
                output.Columns.Add(column);
            }

            {
                // Example: 120 rows, footerCount 2, MaxOutputCount 50 gives count 50 and skipCount
                // 68. Rows 0-49 go in the body, rows 50-117 are summed into the "Remaining" row,
                // and rows 118-119 become footer rows.
                var count = datatable.Rows.Count - footerCount;
                if (datatable.MaxOutputCount.HasValue)
                    count = Math.Min(datatable.MaxOutputCount.Value, count);
                var skipCount = datatable.Rows.Count - footerCount - count;

                var header = new TableRowGroup();
                output.RowGroups.Add(header);

                var headerRow = new TableRow();
                header.Rows.Add(headerRow);

                foreach (var col in outcols)
                {
                    // The display name from ColumnUIValueCollection is replaced by a ColumnHeaders
                    // entry when present, then cut to MaxOutColumnCharCount characters plus an
                    // ellipsis, e.g. 10 keeps the first ten.
                    var name = ColumnUIValueCollection.Default.ToUI(col.ColumnName, col.ColumnName).ToString();
                    if (datatable.ColumnHeaders.ContainsKey(col.ColumnName))
                        name = datatable.ColumnHeaders[col.ColumnName];

                    if (datatable.MaxOutColumnCharCount.HasValue)
                        if (name.Length > datatable.MaxOutColumnCharCount.Value)
                            name = name.Substring(0, datatable.MaxOutColumnCharCount.Value).Ellipses();

                    // A span of 0 adds no header cell, leaving that column under a neighbouring
                    // header whose span is greater than 1.
                    var span = datatable.GetColumnSpan(col.ColumnName);
                    if (span != 0)
                    {
                        var cell = new TableCell();
                        headerRow.Cells.Add(cell);

                        if (span > 1)
                            cell.ColumnSpan = span;

                        var align = datatable.GetColumnHeaderAlignment(col.ColumnName);
                        var paragraph = new Paragraph();
                        paragraph.TextAlignment = align;
                        cell.Blocks.Add(paragraph);

                        if (datatable.UseNonbreakingOutputColumnTitles)
                            name = name.ToNonbreaking();
                        paragraph.Inlines.Add(name);
                    }
                }

                var body = new TableRowGroup();
                output.RowGroups.Add(body);
                for (int i = 0; i < count; i++)
                {
                    // A RowSectionHeaders entry for row i adds a full-width bold row just above
                    // that data row.
                    if (datatable.RowSectionHeaders.ContainsKey(i))
                    {
                        var text = datatable.RowSectionHeaders[i];

                        var sectionRow = new TableRow();
                        body.Rows.Add(sectionRow);

                        var sectionCell = new TableCell();
                        sectionRow.Cells.Add(sectionCell);
                        sectionCell.ColumnSpan = outcols.Count();
                        sectionCell.FontWeight = FontWeights.Bold;

                        var fullParagraph = new Paragraph(new Run(text));
                        sectionCell.Blocks.Add(fullParagraph);
                    }

                    var inrow = datatable.Rows[i];

                    var row = new TableRow();
                    body.Rows.Add(row);

                    foreach (var col in outcols)
                    {
                        object value = inrow[col];
                        value = datatable.FormatValue(col, value);

                        var cell = new TableCell();
                        row.Cells.Add(cell);
                        // The cell is recorded on its cell style so the styling loop at the end
                        // can reach it.
                        datatable.AcquireCellStyle(col, inrow).OutputCell = cell;

                        var paragraph = new Paragraph();
                        cell.Blocks.Add(paragraph);

                        var align = datatable.GetColumnAlignment(col.ColumnName);
                        paragraph.TextAlignment = align;

                        // A null formatted value leaves the cell with an empty paragraph.
                        if (value != null)
                        {
                            var fmt = datatable.GetValueFormat(col, inrow);
                            Add(paragraph.Inlines, value.ToString(), fmt);
                        }
                    }
                }

                // footer
                {
                    {
                        // The summary row is only built when rows were cut by MaxOutputCount.
                        if (skipCount > 0)
                        {
                            var footer = new TableRowGroup();
                            output.RowGroups.Add(footer);

                            int width = 0;
                            int ordinal = 0;
                            bool pastFirstNum = false;
                            // Adds up the widths of the leading columns before the first data
                            // column, counting 50 for an "auto" width source; ordinal counts those
                            // columns.
                            foreach (var col in outcols)
                            {
                                if (datatable.DataColumns.Contains(col))
                                    break;
                                ordinal++;
                                if (datatable.GetColumnWidthSource(col.ColumnName) == "auto")
                                    width += 50;
                                else
                                    width += (int)datatable.GetColumnWidth(col.ColumnName, null).GetPixelValue();
                            }
                            // Below 70 the leading columns are too narrow for the label, so
                            // "Remaining" gets its own full-width row and the leading cells of the
                            // sum row stay empty. Example: one auto label column gives 50, so the
                            // separate row is used.
                            if (width < 70)
                            {
                                var footerRow = new TableRow();
                                footer.Rows.Add(footerRow);
                                pastFirstNum = true;

                                var cell = new TableCell();
                                footerRow.Cells.Add(cell);
                                cell.ColumnSpan = outcols.Count();
                                var text = "Remaining";
                                var paragraph = new Paragraph(new Run(text));
                                cell.Blocks.Add(paragraph);
                            }

                            var footerRow2 = new TableRow();
                            footer.Rows.Add(footerRow2);
                            // Otherwise the first non-numeric cell spans the ordinal leading
                            // columns and holds the label, and later non-numeric columns add no
                            // cell.
                            bool isFirstCell = false;
                            foreach (var col in outcols)
                            {
                                if (col.DataType == typeof(string) || !datatable.DataColumns.Contains(col))
                                {
                                    if (pastFirstNum)
                                        footerRow2.Cells.Add(new TableCell());
                                    else if (!isFirstCell)
                                    {
                                        isFirstCell = true;
                                        var cell = new TableCell();
                                        cell.ColumnSpan = ordinal;
                                        var text = "Remaining";
                                        var paragraph = new Paragraph(new Run(text));
                                        cell.Blocks.Add(paragraph);
                                        footerRow2.Cells.Add(cell);
                                    }
                                    continue;
                                }

                                double value = 0;
                                // Sums the skipped rows, indices count to count + skipCount - 1,
                                // as doubles, and the total is formatted and right-aligned.
                                for (int i = count; i < (count + skipCount); i++)
                                {
                                    var row = datatable.Rows[i];
                                    value += row.Get<double>(col);
                                }
                                object value2 = datatable.FormatValue(col, value);

                                var cell2 = new TableCell();
                                footerRow2.Cells.Add(cell2);

                                var paragraph2 = new Paragraph();
                                cell2.Blocks.Add(paragraph2);
                                paragraph2.TextAlignment = TextAlignment.Right;
                                paragraph2.Inlines.Add(value2.ToString());
                            }
                        }
                    }

                    {
                        // This row group is added even when footerCount is 0.
                        var footer = new TableRowGroup();
                        output.RowGroups.Add(footer);

                        for (int i = 0; i < footerCount; i++)
                        {
                            // Footer rows are the last footerCount rows of the table, after the
                            // body and skipped rows.
                            var inrow = datatable.Rows[count + skipCount + i];

                            var row = new TableRow();
                            footer.Rows.Add(row);
                            foreach (var col in outcols)
                            {
                                object value = inrow[col];
                                value = datatable.FormatValue(col, value);

                                // When the labels column meets a row whose first cell has empty
                                // text, the label is written into that first cell, which then
                                // spans 2 columns, instead of getting a cell of its own.
                                if (col.ColumnName == datatable.LabelsColumn && row.Cells.Count() > 0 && row.Cells.First().Blocks.First().GetText() == "" && value != null)
                                {
                                    var cell = row.Cells.First();
                                    cell.ColumnSpan = 2;

                                    var paragraph = new Paragraph();
                                    cell.Blocks.Clear();
                                    cell.Blocks.Add(paragraph);

                                    var align = datatable.GetColumnAlignment(col.ColumnName);
                                    paragraph.TextAlignment = align;
                                    paragraph.Inlines.Add(value.ToString());
                                    continue;
                                }

                                var cell2 = new TableCell();
                                row.Cells.Add(cell2);
                                datatable.AcquireCellStyle(col, inrow).OutputCell = cell2;

                                var paragraph2 = new Paragraph();
                                cell2.Blocks.Add(paragraph2);

                                var align2 = datatable.GetColumnAlignment(col.ColumnName);
                                paragraph2.TextAlignment = align2;

                                // DBNull values, like null, leave the cell empty.
                                if (value != null && value is DBNull == false)
                                    paragraph2.Inlines.Add(value.ToString());
                            }
                        }
                    }

                }

                // The table pattern is applied before the cell styles below, so those per-cell
                // settings are assigned last.
                output.ApplyTablePattern("ReportTablePattern");

                // Styles whose OutputCell was set get their font weight and background. A
                // background with HLS lightness below 60 also gets white text, so dark fills stay
                // readable.
                foreach (var cellStyle in datatable.CellStyles.Values)
                {
                    if (cellStyle.OutputCell != null)
                    {
                        var cell2 = (TableCell)cellStyle.OutputCell;
                        if (cellStyle.FontWeight != null) cell2.FontWeight = cellStyle.FontWeight.Value;
                        if (cellStyle.Background != null)
                        {
                            var uib = new UIBrush(null, cellStyle.Background);
                            var hls = new HLSColor(uib.PrimarySystemColor);
                            if (hls.Lightness < 60)
                                cell2.Foreground = Brushes.White;
                            cell2.Background = cellStyle.Background;
                        }
                    }
                }
            }
        }
    }
}
