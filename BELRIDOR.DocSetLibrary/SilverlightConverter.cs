/*
 * Turns a WPF FlowDocument into a tree of layout controls and returns that tree as XAML in an
 * XDocument. ConvertDocument serialises the document, resets the per-call state and hands the
 * first block to TraverseBlocks. TraverseBlocks turns each Paragraph, Section, List, Table and UI
 * container into a Border-wrapped panel and recurses into nested blocks. TraverseInlines splits
 * runs into one TextBlock per word inside a WrapPanel, and turns hyperlinks, figures and floaters
 * into buttons and expanders. The built tree is written out with XamlWriter and edited as XML:
 * underline decorations, element names and unwanted attributes are rewritten. The table sizing
 * mode, the list of source Image elements and a counter into that list live in instance fields, so
 * ConvertDocument must set them before any traversal.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Text;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.IO;
using BELRIDOR.AppLibrary;
using System.Linq;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.Windows.Markup;

namespace BELRIDOR.DocSetLibrary
{
    /// <summary>
    /// The fields below are shared by every call on one instance. ConvertDocument sets them again
    /// at the start of each conversion.
    /// </summary>
    public class SilverlightConverter
    {
        /// <summary>
        /// Chooses the unit used when TableColumn widths are copied into Grid column definitions in
        /// the table branch of TraverseBlocks.
        /// </summary>
        public enum TableSizingType
        {
            Star,
            Auto
        }

        /// <summary>
        /// Set from the ConvertDocument argument before traversal begins. Only the table branch of
        /// TraverseBlocks reads it.
        /// </summary>
        private TableSizingType TableSizing{ get; set;}

        /// <summary>
        /// The default XAML presentation namespace. It matches Image elements in the source and
        /// TextDecoration elements in the serialised output by full XName, so elements under any
        /// other namespace are not matched.
        /// </summary>
        private XNamespace ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private XNamespace nsx = "http://schemas.microsoft.com/winfx/2006/xaml";
        
        /// <summary>
        /// Holds the XamlWriter serialisation of the whole document. It is passed to the top-level
        /// TraverseBlocks call as XDocumentPart.
        /// </summary>
        private XDocument flowxml;
        private FlowDocument doc;
        /// <summary>
        /// The Image elements of the source XAML, in document order. The nth image that traversal
        /// meets takes its Source from the nth entry here.
        /// </summary>
        private List<XElement> ImageElements;
        /// <summary>
        /// Index of the next unused entry in ImageElements. It is advanced by CreateImage and
        /// CreateImageFromBlock and reset to 0 by ConvertDocument.
        /// </summary>
        private int imagecount;
        /// <summary>
        /// Root of the generated tree. It holds the page padding and background, and its single
        /// child is MainStack, which receives one element per top-level block.
        /// </summary>
        private Border MainGrid;
        private StackPanel MainStack;

        public XDocument ConvertDocument(XElement src, FlowDocument doc, TableSizingType SizingType)
        {
            Block b;
            string xamlsnippet;
            XDocument flattenedxaml;
            string reversedxml;
            XNamespace xml;
            XDocument reversedxaml;
            IEnumerable<XElement> q;
            List<XElement> QuestionDescendants;
            string restyled;

            // The FlowDocument is serialised and parsed here, and the result is stored in flowxml
            // for the top-level traversal call.
            flowxml = XDocument.Parse(System.Windows.Markup.XamlWriter.Save(doc));

            TableSizing = SizingType;

            // Resetting the counter makes the first image of this conversion take the first Image
            // element of src, even when the instance has converted other documents before.
            imagecount = 0;

            MainGrid = new Border();

            MainStack = new StackPanel();

            MainGrid.Child = MainStack;

            // GetThicknessFromPadding halves each side and turns NaN into 0. A PagePadding of 40
            // on every side therefore gives 20 on the Border.
            MainGrid.Padding = GetThicknessFromPadding(doc.PagePadding);

            MainGrid.Background = doc.Background;

            b = doc.Blocks.FirstBlock;

            ImageElements = new List<XElement>();

            // All Image elements under src in the presentation namespace, in document order.
            // Traversal must meet images in that same order, or images get the wrong sources. If
            // this list is shorter than the number of images met, the extra images fail in
            // CreateImage and are dropped by the callers' empty catch blocks.
            ImageElements = src.Descendants().Where(d => d.Name == (ns + "Image")).ToList();

            // Fills MainStack with one Border per top-level block. Nested blocks are handled by
            // recursion inside TraverseBlocks.
            TraverseBlocks(b, MainStack, flowxml);

            // Root wrapper for the output. It declares the controlsToolkit and toolkit prefixes,
            // so the prefixed names written in by the string edits below resolve when the text is
            // parsed again.
            xamlsnippet = @"<StackPanel
				xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
				xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" 
				xmlns:mc=""http://schemas.openxmlformats.org/markup-compatibility/2006""            
                    xmlns:controlsToolkit=""clr-namespace:System.Windows.Controls;assembly=System.Windows.Controls.Toolkit""   
                    xmlns:toolkit=""http://schemas.microsoft.com/winfx/2006/xaml/presentation/toolkit""                        
				> 
                </StackPanel>";

            flattenedxaml = XDocument.Parse(xamlsnippet);

            // The built-in XML namespace. It names the xml:space attributes that the cleanup loop
            // removes.
            xml = (XNamespace)"http://www.w3.org/XML/1998/namespace";
            // reverse engineered document begins here.

            reversedxml = System.Windows.Markup.XamlWriter.Save(MainGrid);

            // The serialised MainGrid, parsed so that its elements can be edited as XML before
            // being moved under the wrapper root.
            reversedxaml = XDocument.Parse(reversedxml, LoadOptions.None);

            // A lazy query over all elements under the Border root. It is enumerated again by each
            // loop that uses it.
            q = reversedxaml.Root.Descendants();

            // Each TextDecoration with Location Underline gives its grandparent element a plain
            // TextDecorations="Underline" attribute. The property elements that held the
            // decoration are then removed below.
            foreach (var a in q.Where(n => n.Name == (ns + "TextDecoration")))
            {
                if (a.Attribute("Location").Value == "Underline")
                {
                    //find parent and set the textdecoration property instead.
                    a.Parent.Parent.SetAttributeValue("TextDecorations", "Underline");
                }
            }

            // The query is copied into a list before any element is removed, so that Remove does
            // not change the Descendants sequence while it is still being enumerated.
            QuestionDescendants = q.Where(n => n.Name == (ns + "TextBlock.TextDecorations")).ToList();

            foreach (var z in QuestionDescendants)
            {
                z.Remove();
            }

            // The edited tree goes back to text and is parsed again as a standalone element, so
            // that it can be added as the only child of the wrapper StackPanel.
            reversedxml = reversedxaml.ToString();

            flattenedxaml.Root.Add(XElement.Parse(reversedxml, LoadOptions.None));

            restyled = flattenedxaml.ToString();

            // Names are changed in the text, not in the XML tree. The new element names then pick
            // up the wrapper's default namespace and the controlsToolkit prefix when the string is
            // parsed again on the next step. Buttons built for hyperlinks become HyperlinkButton,
            // and Expander and WrapPanel move to the toolkit namespace.
            restyled = restyled.Replace("<Button", "<HyperlinkButton");
            restyled = restyled.Replace("</Button>", "</HyperlinkButton>");
            restyled = restyled.Replace("<Expander", "<controlsToolkit:Expander");
            restyled = restyled.Replace("</Expander", "</controlsToolkit:Expander");
            restyled = restyled.Replace("<WrapPanel", "<controlsToolkit:WrapPanel");
            restyled = restyled.Replace("</WrapPanel", "</controlsToolkit:WrapPanel");

            // Parsing again binds the prefixes added by the text edits to the declarations on the
            // snippet root. Undeclared prefixes would make this call throw.
            flattenedxaml = XDocument.Parse(restyled, LoadOptions.None);

            // A final pass over every element below the root. Hyperlink targets become real
            // attributes, and xml:space and Style attributes are removed, because
            // SetAttributeValue with null deletes the attribute.
            foreach (var z in flattenedxaml.Root.Descendants())
            {
                if (z.Name.LocalName == "HyperlinkButton")
                {
                    // Reads the NavigateUri extended property under the same key that the
                    // hyperlink branch of TraverseInlines used on its Button. When it is present,
                    // the extended property is cleared and the value is written as an ordinary
                    // NavigateUri attribute.
                    string uri = z.GetExtendedProperty("NavigateUri");
                    if (uri != null)
                    {
                        z.SetExtendedProperty("NavigateUri", null);
                        z.SetAttributeValue("NavigateUri", uri);
                    }
                }
                z.SetAttributeValue(xml + "space", null);
                z.SetAttributeValue("Style", null);
            }

            return flattenedxaml;
           
        }

        /// <summary>
        /// Walks one chain of sibling inlines and appends a control to paragraph for each inline.
        /// Container inlines recurse with indent 0, so only the top-level call of a paragraph adds
        /// the indent. Figures and floaters call back into TraverseBlocks, and images consume
        /// entries from ImageElements through CreateImage.
        /// </summary>
        private void TraverseInlines(XDocument XDocumentPart, int paragraphCount, WrapPanel paragraph, Inline currentinline, int indent, TextAlignment alignment)
        {
            int i;
            // With indent 0 the indent step counts as already done. Otherwise a single TextBlock
            // of indent non-breaking spaces is added before the first inline. For example, indent
            // 3 adds three spaces.
            bool indentapplied = indent == 0 ? true : false;
            StringBuilder indent_string = new StringBuilder();
            for (i = 0; i < indent; i++)
            {
                // A non-breaking space, so that the leading indent is kept as text and is not
                // trimmed or treated as a wrap point.
                indent_string.Append((char)0x00A0);
            }

            while (currentinline != null)
            {
                // inlinetb is reset on every pass of the loop. A LineBreak therefore gets its own
                // new TextBlock, unless it is the first inline and the indent TextBlock was just
                // created on this pass, in which case the break is appended to the indent
                // TextBlock.
                TextBlock inlinetb = null;

                if (!indentapplied)
                {
                    indentapplied = true;
                    if (indent_string.Length > 0)
                    {
                        inlinetb = new TextBlock();
                        inlinetb.Text = indent_string.ToString();
                        paragraph.Children.Add(inlinetb);
                    }
                }

                Inline nextinline = currentinline.NextInline;

                if (currentinline is Run)
                {
                    Run CurrentInlineRun = currentinline as Run;

                    // The run is cut after every space, and each piece becomes its own NoWrap
                    // TextBlock. The WrapPanel can then wrap only between words. For example, "to
                    // be read" gives "to ", "be " and "read". The last piece, which has no
                    // trailing space, is handled after the loop.
                    StringReader stringreader = new StringReader(CurrentInlineRun.Text);

                    StringBuilder inlinestring = new StringBuilder();

                    while (stringreader.Peek() != -1) //stringreader.read returns an int of -1 when there is nothing left to read.
                    {
                        var nextcharacter = (char)stringreader.Read();

                        inlinestring.Append(nextcharacter);

                        if (nextcharacter == ' ')
                        {
                            if (inlinestring.Length > 0)
                            {
                                inlinetb = new TextBlock();   //create a new container for a row of wrappable text
                                paragraph.Children.Add(inlinetb); //add it to parent paragraph

                                //set inline Characteristics here
                                inlinetb.FontSize = currentinline.FontSize;
                                // Font size, weight, style, family and foreground are inheritable
                                // WPF properties. The values read from the Run therefore already
                                // include formatting from an enclosing Bold, Italic, Span or the
                                // paragraph, which is how nested formatting reaches each word
                                // block.
                                inlinetb.FontWeight = currentinline.FontWeight;
                                inlinetb.FontStyle = currentinline.FontStyle;
                                inlinetb.FontFamily = currentinline.FontFamily;
                                inlinetb.Foreground = currentinline.Foreground;
                                inlinetb.TextDecorations = currentinline.TextDecorations;

                                if (inlinetb.TextAlignment == TextAlignment.Justify)
                                {
                                    inlinetb.TextAlignment = TextAlignment.Left;
                                }
                                // NoWrap keeps each word block on one line, so all line breaking
                                // is left to the WrapPanel that holds the blocks.
                                inlinetb.TextWrapping = TextWrapping.NoWrap;
                                //set text
                                inlinetb.Text = inlinestring.ToString();

                                // A new builder starts the next word, so that the text already
                                // given to the previous TextBlock is not shared with it.
                                inlinestring = new StringBuilder();   //don't use a clear to measure unit efficiency
                            }
                        }
                    }
                    //now catch the leftovers
                    if (inlinestring.Length > 0)
                    {
                        // This handles the text after the last space, or the whole run if it
                        // contains no space at all. The same properties are copied as for the
                        // earlier word blocks.
                        inlinetb = new TextBlock();   //create a new container for a row of wrappable text
                        paragraph.Children.Add(inlinetb); //add it to parent paragraph

                        //set inline Characteristics here
                        inlinetb.FontSize = currentinline.FontSize;
                        inlinetb.FontWeight = currentinline.FontWeight;
                        inlinetb.FontStyle = currentinline.FontStyle;
                        inlinetb.FontFamily = currentinline.FontFamily;
                        inlinetb.Foreground = currentinline.Foreground;
                        inlinetb.TextDecorations = currentinline.TextDecorations;

                        if (inlinetb.TextAlignment == TextAlignment.Justify)
                        {
                            inlinetb.TextAlignment = TextAlignment.Left;
                        }
                        inlinetb.TextWrapping = TextWrapping.NoWrap;
                        //set text
                        inlinetb.Text = inlinestring.ToString();
                    }
                }
                else if (currentinline is Bold)
                {
                    // Bold adds no control of its own. Its children are walked into the same
                    // paragraph panel, and their weight comes from what the child Runs report.
                    Bold bold = currentinline as Bold;

                    Inline boldsinline = bold.Inlines.FirstInline;

                    if (boldsinline != null)
                    {
                        TraverseInlines(XDocumentPart, paragraphCount, paragraph, boldsinline, 0, TextAlignment.Left);
                    }
                } // end Bold
                else if (currentinline is Italic)
                {
                    // Italic is flattened like Bold. Its child inlines are added straight to the
                    // same panel.
                    Italic italics = currentinline as Italic;

                    Inline italicinline = italics.Inlines.FirstInline;

                    if (italicinline != null)
                    {
                        TraverseInlines(XDocumentPart, paragraphCount, paragraph, italicinline, 0, TextAlignment.Left);
                    }
                } // end Italic
                else if (currentinline is Underline)
                {
                    // Underline is flattened the same way. Its children are added to the same
                    // panel.
                    Underline underline = currentinline as Underline;
                    
                    Inline underlineinline = underline.Inlines.FirstInline;
                    
                    if (underlineinline != null)
                    {
                        TraverseInlines(XDocumentPart, paragraphCount, paragraph, underlineinline, 0, TextAlignment.Left);
                    }
                } // end Underline
                else if (currentinline is Hyperlink)
                {
                    // Hyperlink is tested before the generic Span branch because Hyperlink derives
                    // from Span. If the order were swapped, links would be flattened into plain
                    // text.
                    Hyperlink hyperlink = currentinline as Hyperlink;

                    // The link text gets its own horizontal WrapPanel, built by a recursive walk,
                    // so that the words can wrap inside the button. If the hyperlink has no
                    // inlines, the recursive call returns at once and the panel stays empty.
                    WrapPanel linkswrapper = new WrapPanel();
                    linkswrapper.Orientation = Orientation.Horizontal;
                    linkswrapper.Background = currentinline.Background;

                    Inline hyperlinkinline = hyperlink.Inlines.FirstInline;
                    TraverseInlines(XDocumentPart, paragraphCount, linkswrapper, hyperlinkinline, 0, TextAlignment.Left);

                    // A plain Button is used here. ConvertDocument later renames it to
                    // HyperlinkButton in the text and moves the target out of the extended
                    // property.
                    Button hb = new Button();
                    hb.Content = linkswrapper;
                    paragraph.Children.Add(hb);

                    if (hyperlink.NavigateUri != null)
                    {
                        // The target is stored only when one is set. ConvertDocument adds a
                        // NavigateUri attribute only for buttons that carry this property.
                        hb.SetExtendedProperty("NavigateUri", hyperlink.NavigateUri);
                    }
                }
                else if (currentinline is Figure)
                {
                    Figure fig = currentinline as Figure;

                    Expander figEx = new Expander();
                    figEx.Margin = new Thickness(5);

                    // The header is the start of the first top-level Run in the figure, up to 32
                    // characters. When FindFirst32Characters finds no Run it returns null, and
                    // "..." is used instead. An empty Run gives an empty header.
                    figEx.Header = FindFirst32Characters(fig.Blocks.FirstBlock);
                    if (figEx.Header == null)
                    {
                        figEx.Header = "...";
                    }

                    StackPanel figEx_sp = new StackPanel();
                    var fbl = fig.Blocks.FirstBlock;
                    string xtest = FindFirst32Characters(fbl);

                    // The figure's blocks are converted into a StackPanel by recursion. The
                    // figure's own serialisation is passed as XDocumentPart.
                    TraverseBlocks(fbl, figEx_sp, XDocument.Parse(System.Windows.Markup.XamlWriter.Save(fig)));

                    figEx.Content = figEx_sp;

                    paragraph.Children.Add(figEx);
                } // end fig
                else if (currentinline is Floater)
                {
                    // A Floater is handled the same way as a Figure: it becomes an Expander whose
                    // header is taken from its first Run and whose body comes from its blocks.
                    Floater fig = currentinline as Floater;

                    Expander figEx = new Expander();
                    figEx.Margin = new Thickness(5);

                    figEx.Header = FindFirst32Characters(fig.Blocks.FirstBlock);
                    if (figEx.Header == null)
                    {
                        figEx.Header = "...";
                    }

                    StackPanel figEx_sp = new StackPanel();
                    var fbl = fig.Blocks.FirstBlock;
                    
                    TraverseBlocks(fbl, figEx_sp, XDocument.Parse(System.Windows.Markup.XamlWriter.Save(fig)));

                    figEx.Content = figEx_sp;

                    paragraph.Children.Add(figEx);
                } // end floater
                else if (currentinline is InlineUIContainer)
                {
                    // Any exception in this branch is swallowed. An image whose source cannot be
                    // resolved is therefore left out of the panel, and the walk continues with the
                    // next inline.
                    try
                    {
                        InlineUIContainer currentuicontainer = currentinline as InlineUIContainer;

                        if (currentuicontainer.Child is Image)
                        {
                            XDocument newxmlpart = XDocument.Parse(System.Windows.Markup.XamlWriter.Save(XDocumentPart));

                            // The new Image takes its Source from the next ImageElements entry,
                            // not from the original control.
                            Image DisplayImage = CreateImage(newxmlpart, paragraphCount, currentuicontainer);

                            paragraph.Children.Add(DisplayImage);
                        }
                        else
                        {
                            UIElement DisplayUIElement = currentuicontainer.Child;
                            
                            // The child is detached from its container first, because a WPF
                            // UIElement can have only one parent. Adding it to the panel while it
                            // still has a parent would throw.
                            currentuicontainer.Child = null;
                            
                            paragraph.Children.Add(DisplayUIElement);
                        }
                    }
                    catch { }
                } // end inline ui container
                else if (currentinline is LineBreak)
                {
                    // A LineBreak is added to a TextBlock. Usually this is a new, empty TextBlock,
                    // because word blocks from earlier inlines are not carried across loop passes.
                    if (inlinetb == null)
                    {
                        inlinetb = new TextBlock();
                        paragraph.Children.Add(inlinetb);
                    }
                    inlinetb.Inlines.Add(new LineBreak());
                }

                else if (currentinline is Span)
                {
                    // Reached only for Span subclasses not caught earlier, because Bold, Italic,
                    // Underline and Hyperlink all derive from Span. The children are flattened
                    // into the same panel.
                    Span span = currentinline as Span;
                    Inline spansinline = span.Inlines.FirstInline;

                    if (spansinline != null)
                    {
                        TraverseInlines(XDocumentPart, paragraphCount, paragraph, spansinline, 0, TextAlignment.Left);
                    }
                } // end span
                // The next sibling is read only after the branches have run. A child moved out of
                // an InlineUIContainer does not remove the container inline from the chain.
                currentinline = currentinline.NextInline;
            } // end while
        } // end function
        /// <summary>
        /// This method starts at the upper most root of the flow document
        /// and makes a pass over each block found there, recursively calling
        /// itself if it encounters nested blocks.
        /// </summary>    
        public void TraverseBlocks(Block currentBlock, StackPanel containerStack, XDocument XDocumentPart)
        {
            // Starts at -1 so that the first Paragraph gets index 0. Only Paragraph blocks
            // increase the count, and the count restarts at -1 in each recursive call.
            int paragraphCounter = -1;

            while (currentBlock != null)
            {
                if (currentBlock is Paragraph)
                {
                    Paragraph SourceParagraph = currentBlock as Paragraph;

                    paragraphCounter++;

                    WrapPanel ParagraphWrapPanel = new WrapPanel();
                    ParagraphWrapPanel.Orientation = Orientation.Horizontal;

                    // The indent is truncated to a whole number and used as a count of spaces, not
                    // as pixels. A TextIndent of 20.7 gives 20 non-breaking spaces.
                    int indentsize = (int)SourceParagraph.TextIndent;

                    Inline firstinline = SourceParagraph.Inlines.FirstInline;

                    // SourceParagraph.TextAlignment is passed here, but alignment is applied
                    // through the panel's HorizontalAlignment below, and nested calls always pass
                    // Left.
                    TraverseInlines(XDocumentPart, paragraphCounter, ParagraphWrapPanel, firstinline, indentsize, SourceParagraph.TextAlignment);

                    Border sp_border = new Border();
                    sp_border.BorderThickness = SourceParagraph.BorderThickness;
                    sp_border.Padding = SourceParagraph.Padding;
                    sp_border.BorderBrush = SourceParagraph.BorderBrush;

                    // The layers are Border (border and padding), then Grid (background), then
                    // WrapPanel (the words). The margin is applied to the outer Border.
                    Grid sp_container = new Grid();
                    sp_container.Background = SourceParagraph.Background;
                    
                    sp_container.Children.Add(ParagraphWrapPanel);
                    // Justify has no HorizontalAlignment equivalent. SetHAlignment maps it to
                    // Stretch.
                    ParagraphWrapPanel.HorizontalAlignment = SetHAlignment(SourceParagraph.TextAlignment);
                    sp_border.Child = sp_container;

                    // The Paragraph overload of GetThicknessFromMargin also looks at the
                    // neighbouring blocks, so the spacing between paragraphs depends on the
                    // surrounding blocks as well as on this paragraph's own margin.
                    Thickness newMargin = GetThicknessFromMargin(SourceParagraph);

                    sp_border.Margin = newMargin;
                    containerStack.Children.Add(sp_border);
                    
                } // end paragraph
                else if (currentBlock is BlockUIContainer)
                {
                    // The Border copies the container's border and padding as they are. Unlike
                    // lists and table cells, the padding is not halved.
                    BlockUIContainer SourceUIContainer = currentBlock as BlockUIContainer;
                    
                    Border UIContainerborder = new Border();
                    UIContainerborder.BorderThickness = SourceUIContainer.BorderThickness;
                    UIContainerborder.Padding = SourceUIContainer.Padding;
                    UIContainerborder.BorderBrush = SourceUIContainer.BorderBrush;

                    // Any failure leaves out the whole block, Border included. If ConvertDocument
                    // has not run first, ImageElements is null, so every image block fails here
                    // and is dropped.
                    try
                    {
                        if (SourceUIContainer.Child is Image)
                        {
                            XDocument newxmlpart = XDocument.Parse(System.Windows.Markup.XamlWriter.Save(XDocumentPart));

                            Image DisplayImage = CreateImageFromBlock(newxmlpart, paragraphCounter, SourceUIContainer);

                            UIContainerborder.Child = DisplayImage;

                            containerStack.Children.Add(UIContainerborder);
                        }
                        else
                        {
                            UIElement DisplayUIElement = SourceUIContainer.Child;
                            
                            // The UI element is detached from the BlockUIContainer so that it can
                            // become the Border's child. A WPF element cannot have two parents.
                            SourceUIContainer.Child = null;

                            UIContainerborder.Child = DisplayUIElement;

                            containerStack.Children.Add(UIContainerborder);
                        }
                    }
                    catch { }
                } // end blockuicontainer
                else if (currentBlock is System.Windows.Documents.Section)
                {
                    // A Section becomes a Border around a StackPanel. The section's margin and
                    // background go on the inner panel, and its blocks are converted into that
                    // panel by recursion.
                    Section sourcesection = currentBlock as Section;

                    Border brd = new Border();
                    brd.BorderThickness = sourcesection.BorderThickness;
                    brd.Padding = sourcesection.Padding;
                    brd.BorderBrush = sourcesection.BorderBrush;

                    StackPanel sourcesection_inlinestack = new StackPanel();
                    brd.Child = sourcesection_inlinestack;

                    sourcesection_inlinestack.Margin = GetThicknessFromMargin(sourcesection);
                    sourcesection_inlinestack.Background = sourcesection.Background;

                    var firstblock = sourcesection.Blocks.FirstBlock;

                    TraverseBlocks(firstblock, sourcesection_inlinestack, XDocument.Parse(System.Windows.Markup.XamlWriter.Save(sourcesection)));

                    containerStack.Children.Add(brd);

                } // end section
                else if (currentBlock is List)
                {
                    // A List becomes a two-column Grid: column 0 holds the markers and column 1
                    // holds the item contents, with one row per ListItem.
                    List sourcelist = currentBlock as List;
                    ListItem li = sourcelist.ListItems.FirstListItem;

                    Border sl_border = new Border();
                    sl_border.BorderThickness = sourcelist.BorderThickness;
                    // List padding is halved and NaN becomes 0, like page and cell padding. A
                    // padding of 10 gives 5.
                    sl_border.Padding = GetThicknessFromPadding(sourcelist.Padding);
                    sl_border.BorderBrush = sourcelist.BorderBrush;

                    Grid sl_container = new Grid();
                    sl_border.Child = sl_container;
                    sl_container.Margin = GetThicknessFromMargin(sourcelist);
                    // Ten units are added to the left margin. A list with an explicit left margin
                    // of 20 ends up at 30.
                    sl_container.Margin = new Thickness(sl_container.Margin.Left + 10, sl_container.Margin.Top, sl_container.Margin.Right, sl_container.Margin.Bottom);

                    // The marker column fits its widest marker. The second definition keeps the
                    // default star width, so the item text takes the rest of the row.
                    sl_container.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    sl_container.ColumnDefinitions.Add(new ColumnDefinition());

                    int rowcounter = 0;
                    // Marker numbering starts at the list's StartIndex and goes up by one for each
                    // item, whatever the marker style.
                    int numerator = sourcelist.StartIndex;

                    while (li != null)
                    {
                        sl_container.RowDefinitions.Add(new RowDefinition());
                        // LISTITEM ORDINAL NUMBER

                        Block li_b1 = li.Blocks.FirstBlock;

                        // LISTITEM TEXT MARGIN STACK
                        StackPanel listtextborderstack = new StackPanel() { Orientation = Orientation.Vertical };

                        // A NaN MarkerOffset means no offset was set, and a 10-unit gap is used
                        // between marker and text instead.
                        if (!double.IsNaN(sourcelist.MarkerOffset))
                        {
                            listtextborderstack.Margin = new Thickness(sourcelist.MarkerOffset, 0, 0, 0);
                        }
                        else
                        {
                            listtextborderstack.Margin = new Thickness(10, 0, 0, 0);
                        }

                        listtextborderstack.SetValue(Grid.ColumnProperty, 1);
                        listtextborderstack.SetValue(Grid.RowProperty, rowcounter);

                        sl_container.Children.Add(listtextborderstack);

                        // Each item's blocks are converted into the column-1 StackPanel of its
                        // row, using the item's own serialisation as XDocumentPart.
                        TraverseBlocks(li_b1, listtextborderstack, XDocument.Parse(System.Windows.Markup.XamlWriter.Save(li)));

                        // list number = text;
                        WrapPanel ListItemOrdinalNumberWrapPanel = new WrapPanel();
                        sl_container.Children.Add(ListItemOrdinalNumberWrapPanel);
                        ListItemOrdinalNumberWrapPanel.SetValue(Grid.ColumnProperty, 0);
                        ListItemOrdinalNumberWrapPanel.SetValue(Grid.RowProperty, rowcounter);

                        TextBlock ListItemOrdinalNumber = new TextBlock();
                        ListItemOrdinalNumberWrapPanel.Children.Add(ListItemOrdinalNumber);

                        // The marker copies the list's font settings, so a list in 14-point bold
                        // gets 14-point bold markers.
                        ListItemOrdinalNumber.FontSize = sourcelist.FontSize;
                        ListItemOrdinalNumber.FontWeight = sourcelist.FontWeight;
                        ListItemOrdinalNumber.FontStyle = sourcelist.FontStyle;
                        ListItemOrdinalNumber.FontFamily = sourcelist.FontFamily;
                        ListItemOrdinalNumber.TextAlignment = sourcelist.TextAlignment;
                        if (ListItemOrdinalNumber.TextAlignment == TextAlignment.Justify)
                        {
                            ListItemOrdinalNumber.TextAlignment = TextAlignment.Left;
                        }
                        ListItemOrdinalNumber.TextWrapping = TextWrapping.Wrap;
                        // With StartIndex 3, the third item gets "5." for Decimal, "e." for
                        // LowerLatin and "V." for UpperRoman. MarkerStyle None matches no case and
                        // leaves the marker empty. The Roman styles throw for values above 3999,
                        // and nothing in this method catches that.
                        switch (sourcelist.MarkerStyle)
                        {
                            case TextMarkerStyle.Decimal:
                                ListItemOrdinalNumber.Text = Number2Decimal(numerator);
                                break;
                            case TextMarkerStyle.LowerLatin:
                                ListItemOrdinalNumber.Text = Number2Latin(numerator, true);
                                break;
                            case TextMarkerStyle.UpperLatin:
                                ListItemOrdinalNumber.Text = Number2Latin(numerator, false);
                                break;
                            case TextMarkerStyle.LowerRoman:
                                ListItemOrdinalNumber.Text = NumberToRoman(numerator, true);
                                break;
                            case TextMarkerStyle.UpperRoman:
                                ListItemOrdinalNumber.Text = NumberToRoman(numerator, false);
                                break;
                            // The bullet styles use fixed glyphs and ignore the numerator.
                            case TextMarkerStyle.Disc:
                                ListItemOrdinalNumber.Text = "•";
                                break;
                            case TextMarkerStyle.Box:
                                ListItemOrdinalNumber.Text = "▪";
                                break;
                            case TextMarkerStyle.Circle:
                                ListItemOrdinalNumber.Text = "○";
                                break;
                            case TextMarkerStyle.Square:
                                ListItemOrdinalNumber.Text = "□";
                                break;
                        }
                        // The item, the marker number and the grid row all advance together, so
                        // the row index always equals the item's position in the list.
                        li = li.NextListItem;
                        numerator++;
                        rowcounter++;
                    } // end foreach li

                    containerStack.Children.Add(sl_border);

                } // end list
                else if (currentBlock is Table)
                {
                    // rowcounter is not reset between row groups. Rows from every TableRowGroup
                    // therefore go into one Grid, one after another.
                    int rowcounter = 0;

                    int columnCounter = 0;

                    Table sourcetable = currentBlock as Table;

                    StackPanel tablestack = new StackPanel();

                    Border tablestackborder = new Border();
                    tablestackborder.BorderThickness = sourcetable.BorderThickness;
                    tablestackborder.Padding = sourcetable.Padding;
                    tablestackborder.BorderBrush = sourcetable.BorderBrush;
                    tablestackborder.Child = tablestack;

                    // The table margin goes on the inner StackPanel, and the border settings go on
                    // the Border around it.
                    tablestack.Margin = GetThicknessFromMargin(sourcetable);
                    
                    Grid tablegrid = new Grid();
                    Border borderTableGrid = new Border();
                    borderTableGrid.Child = tablegrid;

                    foreach (TableColumn tc in sourcetable.Columns)
                    {
                        ColumnDefinition cd = new ColumnDefinition();

                        // A new ColumnDefinition starts star-sized, so the TableSizing mode picks
                        // the unit. Under Star, source widths of 100 and 200 split the space 1:2.
                        // Under Auto, the columns size to their content.
                        if (cd.Width.IsAuto || cd.Width.IsStar)
                        {
                            if (TableSizing == TableSizingType.Auto)
                            {
                                cd.Width = new GridLength(tc.Width.Value, GridUnitType.Auto);
                            }
                            else if (TableSizing == TableSizingType.Star)
                            {
                                cd.Width = new GridLength(tc.Width.Value, GridUnitType.Star);
                            }
                        }
                        else
                        {
                            cd.Width = tc.Width;
                        }

                        tablegrid.ColumnDefinitions.Add(cd);
                    }

                    foreach (TableRowGroup trg in sourcetable.RowGroups)
                    {
                        // Maps a row index to the columns that row-spanning cells from earlier
                        // rows cover in it. The map is created again for each row group, so spans
                        // never carry from one group into the next.
                        Dictionary<int, List<int?>> occupied = new Dictionary<int, List<int?>>();
                        
                        foreach (TableRow tr in trg.Rows)
                        {
                            // A row with more cells than there are defined columns adds star-sized
                            // columns, so that every cell has a column index to use.
                            if (tr.Cells.Count > tablegrid.ColumnDefinitions.Count)
                            {
                                for (int i = tablegrid.ColumnDefinitions.Count; i < tr.Cells.Count; i++)
                                {
                                    tablegrid.ColumnDefinitions.Add(new ColumnDefinition());
                                }
                            }
                            RowDefinition rd = new RowDefinition();
                            tablegrid.RowDefinitions.Add(rd);
                            foreach (TableCell tc in tr.Cells)
                            {
                                if (occupied.ContainsKey(rowcounter))
                                {
                                    List<int?> occupythiscell = occupied[rowcounter];

                                    // This checks whether the current column is covered by a span
                                    // from above. If it is free, the cell goes there. If it is
                                    // covered, columnCounter moves past the covered columns first.
                                    // For example, if occupied[1] holds {0}, the first cell of row
                                    // 1 goes to column 1. SingleOrDefault throws if the same
                                    // column was recorded twice for this row.
                                    if (occupythiscell.Where(c => c == columnCounter).SingleOrDefault() == null)
                                    {
                                        Border tablecellborder = new Border();
                                        tablecellborder.BorderBrush = tc.BorderBrush;
                                        tablecellborder.BorderThickness = tc.BorderThickness;
                                        tablecellborder.Background = tc.Background;
                                        tablecellborder.Padding = GetThicknessFromPadding(tc.Padding);

                                        StackPanel tablecellstack = new StackPanel();
                                        tablecellborder.Child = tablecellstack;

                                        tablecellborder.SetValue(Grid.ColumnSpanProperty, tc.ColumnSpan);
                                        tablecellborder.SetValue(Grid.RowSpanProperty, tc.RowSpan);
                                        tablecellborder.SetValue(Grid.RowProperty, rowcounter);
                                        tablecellborder.SetValue(Grid.ColumnProperty,columnCounter);

                                        // For every later row the cell spans, its columns are
                                        // recorded as taken. A cell at row 2, column 1 with
                                        // RowSpan 3 and ColumnSpan 2 adds {1, 2} to rows 3 and 4.
                                        for (int i = 1; i < tc.RowSpan; i++)
                                        {
                                            if (!occupied.ContainsKey(rowcounter + i)) occupied.Add(rowcounter + i, new List<int?>());
                                            occupied[rowcounter + i].AddRange(Enumerable.Range(columnCounter, tc.ColumnSpan).Select(c => (int?)c));
                                        }

                                        var cellblock = tc.Blocks.FirstBlock;
                                        if (cellblock != null)
                                        {
                                            TraverseBlocks(cellblock, tablecellstack, XDocument.Parse(System.Windows.Markup.XamlWriter.Save(tc)));
                                        }
                                        // Every child that TraverseBlocks adds is a Border, so the
                                        // cast holds. Zeroing the first child's margin stops the
                                        // first paragraph's computed top margin from pushing the
                                        // cell content down.
                                        if (tablecellstack.Children.Count > 0)
                                        {
                                            (tablecellstack.Children[0] as Border).Margin = new Thickness(0);
                                        }
                                        // Half the cell spacing on each side of each cell. With
                                        // CellSpacing 4, two neighbouring cells end up 4 apart.
                                        tablecellborder.Margin = new Thickness(sourcetable.CellSpacing / 2);
                                        tablegrid.Children.Add(tablecellborder);
                                    }
                                    else
                                    {
                                        while (occupythiscell.Contains(columnCounter)) columnCounter += 1;

                                        Border tablecellborder = new Border();
                                        tablecellborder.BorderBrush = tc.BorderBrush;
                                        tablecellborder.BorderThickness = tc.BorderThickness;
                                        tablecellborder.Background = tc.Background;
                                        tablecellborder.Padding = GetThicknessFromPadding(tc.Padding);

                                        StackPanel tablecellstack = new StackPanel();
                                        tablecellborder.Child = tablecellstack;

                                        tablecellborder.SetValue(Grid.ColumnSpanProperty, tc.ColumnSpan);
                                        tablecellborder.SetValue(Grid.RowSpanProperty, tc.RowSpan);
                                        tablecellborder.SetValue(Grid.RowProperty, rowcounter);
                                        tablecellborder.SetValue(Grid.ColumnProperty,columnCounter);

                                        for (int i = 1; i < tc.RowSpan; i++)
                                        {
                                            if (!occupied.ContainsKey(rowcounter + i)) occupied.Add(rowcounter + i, new List<int?>());
                                            occupied[rowcounter + i].AddRange(Enumerable.Range(columnCounter, tc.ColumnSpan).Select(c => (int?)c));
                                        }

                                        var cellblock = tc.Blocks.FirstBlock;
                                        if (cellblock != null)
                                        {
                                            TraverseBlocks(cellblock, tablecellstack, XDocument.Parse(System.Windows.Markup.XamlWriter.Save(tc)));
                                        }
                                        if (tablecellstack.Children.Count > 0)
                                        {
                                            (tablecellstack.Children[0] as Border).Margin = new Thickness(0);
                                        }
                                        tablecellborder.Margin = new Thickness(sourcetable.CellSpacing / 2);
                                        tablegrid.Children.Add(tablecellborder);
                                    }
                                }
                                else
                                {
                                    // No spans reach this row, so the cell is placed at
                                    // columnCounter without any check.
                                    Border tablecellborder = new Border();
                                    tablecellborder.BorderBrush = tc.BorderBrush;
                                    tablecellborder.BorderThickness = tc.BorderThickness;
                                    tablecellborder.Background = tc.Background;
                                    tablecellborder.Padding = GetThicknessFromPadding(tc.Padding);

                                    StackPanel tablecellstack = new StackPanel();
                                    tablecellborder.Child = tablecellstack;

                                    tablecellborder.SetValue(Grid.ColumnSpanProperty, tc.ColumnSpan);
                                    tablecellborder.SetValue(Grid.RowSpanProperty, tc.RowSpan);
                                    tablecellborder.SetValue(Grid.RowProperty, rowcounter);
                                    tablecellborder.SetValue(Grid.ColumnProperty, columnCounter);

                                    for (int i = 1; i < tc.RowSpan; i++)
                                    {
                                        if (!occupied.ContainsKey(rowcounter + i)) occupied.Add(rowcounter + i, new List<int?>());
                                        occupied[rowcounter + i].AddRange(Enumerable.Range(columnCounter, tc.ColumnSpan).Select(c => (int?)c));
                                    }

                                    var cellblock = tc.Blocks.FirstBlock;
                                    if (cellblock != null)
                                    {
                                        TraverseBlocks(cellblock, tablecellstack, XDocument.Parse(System.Windows.Markup.XamlWriter.Save(tc)));
                                    }
                                    if (tablecellstack.Children.Count > 0)
                                    {
                                        (tablecellstack.Children[0] as Border).Margin = new Thickness(0);
                                    }
                                    tablecellborder.Margin = new Thickness(sourcetable.CellSpacing / 2);
                                    tablegrid.Children.Add(tablecellborder);
                                }
                                // The next cell starts after all the columns this one spans. A
                                // ColumnSpan of 2 at column 1 moves the counter to 3.
                                columnCounter += tc.ColumnSpan;
                            }
                            // Moves to the next grid row and resets the column to 0. Covered
                            // columns are skipped again when the next row's cells are placed.
                            rowcounter++;
                            columnCounter = 0;
                        }
                    }
                    tablestack.Children.Add(borderTableGrid);
                    containerStack.Children.Add(tablestackborder);
                }
                // Moves to the next sibling block. The loop ends when the last sibling has been
                // handled.
                currentBlock = currentBlock.NextBlock;
            }
        }

        /// <summary>
        /// Returns the first Run text found directly inside a top-level Paragraph of the chain, cut
        /// to 32 characters. Runs nested in Bold, Span or Hyperlink, and paragraphs inside
        /// Sections, Lists or Tables, are not searched. Returns null when no such Run exists.
        /// </summary>
        private string FindFirst32Characters(Block currentBlock)
        {

            while (currentBlock != null)
            {
                if (currentBlock is Paragraph)
                {
                    Paragraph Paragraph = currentBlock as Paragraph;
                    Inline CurrentInline = Paragraph.Inlines.FirstInline;
                    Inline nextinline = CurrentInline;
                    while (nextinline != null)
                    {
                        CurrentInline = nextinline;
                        nextinline = CurrentInline.NextInline;
                        if (CurrentInline is Run)
                        {
                            Run CurrentInlineRun = CurrentInline as Run;
                            // A 50-character run returns its first 32 characters. A 10-character
                            // run is returned whole.
                            return CurrentInlineRun.Text.Substring(0, Math.Min(32, CurrentInlineRun.Text.Length));
                        }
                        CurrentInline = CurrentInline.NextInline;
                    }
                }
                currentBlock = currentBlock.NextBlock;
            }
            return null;
        }

        /// <summary>
        /// Top, left and right margins copy the paragraph's own values, with NaN becoming 0. Bottom
        /// starts at 0 and is set only by the font-size rule at the end. The top margin is then
        /// adjusted using the block before this paragraph.
        /// </summary>
        private static Thickness GetThicknessFromMargin(Paragraph p)
        {
            Thickness sp = p.Margin;
            Thickness newMargin = new Thickness();
            newMargin.Top = double.IsNaN(sp.Top) ? 0 : sp.Top;
            newMargin.Left = double.IsNaN(sp.Left) ? 0 : sp.Left;
            newMargin.Right = double.IsNaN(sp.Right) ? 0 : sp.Right;

            var pre_b = p.PreviousBlock;
            
            // When the paragraph opens a Section, the previous block is taken from outside the
            // section: either the paragraph just before the section, or the last block of a
            // section just before it.
            var ps = p.Parent as Section;
            if (ps != null && ps.Blocks.FirstBlock == p)
            {
                var pre_sec = ps.PreviousBlock;
                if (pre_sec is Paragraph)
                {
                    pre_b = pre_sec as Paragraph;
                }
                else if (pre_sec is Section)
                {
                    pre_b = (pre_sec as Section).Blocks.LastBlock;
                }
            }

            // If both margins are unset, the top margin becomes the font size, so a 16-point
            // paragraph gets 16. If the previous block has a bottom margin, the larger of that and
            // the current top is used. For example, 10 below and an unset top give 10, so the two
            // gaps are not added together.
            if (pre_b != null)
            {
                if (double.IsNaN(sp.Top))
                {
                    if (double.IsNaN(pre_b.Margin.Bottom))
                    {
                        newMargin.Top = p.FontSize;
                    }
                }
                if (!double.IsNaN(pre_b.Margin.Bottom))
                {
                    newMargin.Top = Math.Max(pre_b.Margin.Bottom, newMargin.Top);
                }
            }
            // A bottom margin is added only before a block that is not a Paragraph, and only when
            // both facing margins are unset. Between paragraphs, spacing is carried only by the
            // next paragraph's top margin.
            if (p.NextBlock != null && !(p.NextBlock is Paragraph))
            {
                if (double.IsNaN(sp.Bottom))
                {
                    if (double.IsNaN(p.NextBlock.Margin.Top))
                    {
                        newMargin.Bottom = p.FontSize;
                    }
                }
            }
            return newMargin;
        }

        /// <summary>
        /// The Table, Section and List overloads only turn NaN sides into 0 and copy all four
        /// sides. They do not look at neighbouring blocks.
        /// </summary>
        private static Thickness GetThicknessFromMargin(Table p)
        {
            Thickness sp = p.Margin;
            Thickness newMargin = new Thickness()
            {
                Bottom = double.IsNaN(sp.Bottom) ? 0 : sp.Bottom,
                Top = double.IsNaN(sp.Top) ? 0 : sp.Top,
                Left = double.IsNaN(sp.Left) ? 0 : sp.Left,
                Right = double.IsNaN(sp.Right) ? 0 : sp.Right
            };
            return newMargin;
        }

        private static Thickness GetThicknessFromMargin(Section p)
        {
            Thickness sp = p.Margin;
            Thickness newMargin = new Thickness()
            {
                Bottom = double.IsNaN(sp.Bottom) ? 0 : sp.Bottom,
                Top = double.IsNaN(sp.Top) ? 0 : sp.Top,
                Left = double.IsNaN(sp.Left) ? 0 : sp.Left,
                Right = double.IsNaN(sp.Right) ? 0 : sp.Right
            };
            return newMargin;
        }

        private static Thickness GetThicknessFromMargin(List p)
        {
            Thickness sp = p.Margin;
            Thickness newMargin = new Thickness()
            {
                Bottom = double.IsNaN(sp.Bottom) ? 0 : sp.Bottom,
                Top = double.IsNaN(sp.Top) ? 0 : sp.Top,
                Left = double.IsNaN(sp.Left) ? 0 : sp.Left,
                Right = double.IsNaN(sp.Right) ? 0 : sp.Right
            };
            return newMargin;
        }

        /// <summary>
        /// Each side is halved, and NaN or 0 becomes 0. A padding of (10, 4, 0, NaN) gives (5, 2,
        /// 0, 0).
        /// </summary>
        private static Thickness GetThicknessFromPadding(Thickness element)
        {
            Thickness newpad = new Thickness()
            {
                Bottom = (double.IsNaN(element.Bottom) || element.Bottom == 0.0) ? 0 : element.Bottom / 2,
                Top = (double.IsNaN(element.Top) || element.Top == 0.0) ? 0 : element.Top / 2,
                Left = (double.IsNaN(element.Left) || element.Left == 0.0) ? 0 : element.Left / 2,
                Right = (double.IsNaN(element.Right) || element.Right == 0.0) ? 0 : element.Right / 2
            };
            return newpad;
        }

        /// <summary>
        /// Builds a new Image with the original's stretch and size, and a source taken from the
        /// next ImageElements entry as a relative Uri. The original control's own source is not
        /// used.
        /// </summary>
        private System.Windows.Controls.Image CreateImage(XDocument XDocumentPart, int paragraphCount, InlineUIContainer container)
        {
            System.Windows.Controls.Image orginglimage = container.Child as System.Windows.Controls.Image;

            System.Windows.Controls.Image DisplayImage = new System.Windows.Controls.Image();

            DisplayImage.Stretch = orginglimage.Stretch;

            DisplayImage.Width = orginglimage.Width;

            DisplayImage.Height = orginglimage.Height;

            try
            {
                // If the index is past the end of ImageElements, or the entry has no Source
                // attribute, the error is caught by the general handler below and reported as
                // "Error parsing Image element".
                string XAMLSource = ImageElements[imagecount].Attribute("Source").Value;
                Uri imageuri = new Uri(XAMLSource, UriKind.Relative);
                // The counter advances only after the Uri is built. A malformed Uri leaves the
                // same entry for the next image, while a failure creating the BitmapImage still
                // uses up the entry.
                imagecount++;

                DisplayImage.Source = new BitmapImage(imageuri);
            }
            catch (UriFormatException)
            {
                // Every failure is rethrown as a plain Exception with a message. Both callers
                // swallow it and leave the image out.
                throw new Exception("Image Uri was in incorrect format");
            }
            catch (ArgumentNullException)
            {
                throw new Exception("Image source was in incorrect format");
            }
            catch (Exception)
            {
                throw new Exception("Error parsing Image element");
            }

            return DisplayImage;
        }

        /// <summary>
        /// Same as CreateImage, but for images placed directly in a BlockUIContainer. It takes from
        /// the same ImageElements sequence and advances the same counter.
        /// </summary>
        private System.Windows.Controls.Image CreateImageFromBlock(XDocument XDocumentPart, int paragraphCount, BlockUIContainer container)
        {
            System.Windows.Controls.Image orginglimage = container.Child as System.Windows.Controls.Image;

            System.Windows.Controls.Image DisplayImage = new System.Windows.Controls.Image();

            DisplayImage.Stretch = orginglimage.Stretch;

            DisplayImage.Width = orginglimage.Width;

            DisplayImage.Height = orginglimage.Height;

            try
            {
                string XAMLSource = ImageElements[imagecount].Attribute("Source").Value;
                Uri imageuri = new Uri(XAMLSource, UriKind.Relative);
                imagecount++;

                DisplayImage.Source = new BitmapImage(imageuri);
            }
            catch (UriFormatException)
            {
                throw new Exception("Image Uri was in incorrect format");
            }
            catch (ArgumentNullException)
            {
                throw new Exception("Image source was in incorrect format");
            }
            catch (Exception)
            {
                throw new Exception("Error parsing Image element");
            }

            return DisplayImage;
        }

        /// <summary>
        /// Places the given Hyperlink as the only inline of a new TextBlock.
        /// </summary>
        private static TextBlock CreateHyperlinkButton(Hyperlink hyperlink)
        {
            return new TextBlock { Inlines = { hyperlink } };
        }

        /// <summary>
        /// Builds a Roman numeral by repeatedly subtracting the largest value that still fits. For
        /// example, 1994 gives M, CM, XC, IV and returns "MCMXCIV.". Zero returns "N" with no
        /// period, and values outside 0 to 3999 throw ArgumentException.
        /// </summary>
        public string NumberToRoman(int number, bool lower)
        {
            if ((number < 0) || (number > 3999)) throw new ArgumentException("Value must be in the range 0 - 3,999.");
            if (number == 0) return "N";


            // Conversion tuples. Each one contains arabic and numeral values.
            int[] arabicValues = new int[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            String[] numeralValues;

            if (lower)
            {
                numeralValues = new string[] { "m", "cm", "d", "cd", "c", "xc", "l", "xl", "x", "ix", "v", "iv", "i" };
            }
            else
            {
                numeralValues = new string[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            }

            StringBuilder result = new StringBuilder();

            // Loop through each of the values to diminish the number
            for (int i = 0; i < 13; i++)
            {
                // If the number being converted is less than the test value, append
                // the corresponding numeral or numeral pair to the resultant string
                while (number >= arabicValues[i])
                {
                    // The paired entries such as 900/"CM" and 4/"IV" produce the subtractive forms
                    // without any special-case logic.
                    number -= arabicValues[i];
                    result.Append(numeralValues[i]);
                }
            }

            // Every non-zero result ends with a period, matching the other list marker formatters.
            return result.ToString() + ".";
        }

        /// <summary>
        /// Appends a period, so 7 gives "7." and a negative start index gives, for example, "-2.".
        /// </summary>
        private string Number2Decimal(int numeralcounter)
        {
            return numeralcounter.ToString() + ".";
        }

        /// <summary>
        /// Converts a number to letters in bijective base 26: 1 is "a", 26 is "z", 27 is "aa". A
        /// period is appended, and values of 0 or less give only ".".
        /// </summary>
        private string Number2Latin(int number, bool lower)
        {
            string[] latinalphabets;

            if (lower)
            {
                latinalphabets = new string[] { "z", "y", "x", "w", "v", "u", "t", "s", "r", "q", "p", "o", "n", "m", "l", "k", "j", "i", "h", "g", "f", "e", "d", "c", "b", "a" };
            }
            else
            {
                latinalphabets = new string[] { "Z", "Y", "X", "W", "V", "U", "T", "S", "R", "Q", "P", "O", "N", "M", "L", "K", "J", "I", "H", "G", "F", "E", "D", "C", "B", "A" };
            }

            // The alphabet is listed from z to a and reversed here, so index 0 is "a" and index 25
            // is "z".
            latinalphabets = latinalphabets.Reverse().ToArray();

            StringBuilder stringbuilder = new StringBuilder();
            while (number > 0)
            {
                // Subtracting one before taking the remainder removes the zero digit. For 28: 27
                // mod 26 is 1, which gives "b", then 27/26 is 1. Next, 0 gives "a", and the loop
                // stops with "ab".
                number--;
                stringbuilder.Insert(0, latinalphabets[number % 26]);
                number /= 26;
            }

            return stringbuilder.ToString() + ".";
        }

        /// <summary>
        /// Maps a paragraph's text alignment to the HorizontalAlignment of its WrapPanel. Center,
        /// Left and Right map directly.
        /// </summary>
        public HorizontalAlignment SetHAlignment(TextAlignment alignment)
        {
            TextAlignment textalignment = alignment;
            switch (textalignment)
            {
                case TextAlignment.Center:
                    {
                        return HorizontalAlignment.Center;
                    }
                case TextAlignment.Left:
                    {
                        return HorizontalAlignment.Left;
                    }
                case TextAlignment.Right:
                    {
                        return HorizontalAlignment.Right;
                    }
                // Justify, and any other value, gives Stretch, so the panel fills the paragraph's
                // width.
                default:
                    {
                        return HorizontalAlignment.Stretch;
                    }
            }
        }
    }
}
