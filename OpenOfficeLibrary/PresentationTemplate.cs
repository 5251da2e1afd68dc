/*
 * Builds the parts of a new presentation in code, as XML that LINQ to XML assembles and Feed
 * writes into each part. CreateLayouts describes the layouts. Build then adds the slide master,
 * its theme and one layout part per description, storing each part in that description's Part
 * field. BuildNotesMaster is optional. WritePresentation comes last, once the slides exist,
 * because it needs the relationship ids of the master, the notes master and every slide.
 * Placeholder, SpTree, ListStyle and Levels build the shapes and text styles that the master,
 * layout and notes-master XML share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace BELRIDOR.OpenOfficeLibrary
{
    /// <summary>
    /// A rectangle on a slide, in EMU (914400 to the inch).
    /// </summary>
    internal struct SlideRect
    {
        /// <summary>
        /// Offsets are measured from the slide's top-left corner; all four values go unchanged into
        /// a:off and a:ext.
        /// </summary>
        public long X, Y, Width, Height;

        public SlideRect(long x, long y, long width, long height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// A slide layout of the presentation PowerPointWriter writes: a title, a subtitle and a
    /// body, where graphics go too.
    /// </summary>
    internal class SlideLayoutInfo
    {
        /// <summary>
        /// Written as the layout's cSld name.
        /// </summary>
        public string Name;
        /// <summary>The layout's type in PresentationML: "title" or "obj".</summary>
        public string Type;
        /// <summary>The title placeholder's type: "ctrTitle" or "title".</summary>
        public string TitleType;
        /// <summary>The subtitle placeholder's type (index 1): "subTitle" or "body".</summary>
        public string SubTitleType;
        /// <summary>
        /// Boxes for the layout's three placeholders. The last layout's Title and Body also place
        /// the master's placeholders.
        /// </summary>
        public SlideRect Title, SubTitle, Body;
        /// <summary>Font sizes in hundredths of a point.</summary>
        public int TitleSize, SubTitleSize, BodySize;
        /// <summary>
        /// Adds algn="ctr" to the title and subtitle list styles only; the body is left-aligned in
        /// every layout.
        /// </summary>
        public bool Centered;
        /// <summary>
        /// Null until Build creates the layout part and stores it here.
        /// </summary>
        public SlideLayoutPart Part;
    }

    /// <summary>
    /// Builds the parts every presentation of PowerPointWriter holds (presentation, slide master,
    /// slide layouts, themes, notes master), in code: it needs no template file.
    /// </summary>
    internal static class PresentationTemplate
    {
        /// <summary>
        /// The prefixes a, r and p that Namespaces declares on each part's root element.
        /// </summary>
        public static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        public static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public static readonly XNamespace P = "http://schemas.openxmlformats.org/presentationml/2006/main";

        /// <summary>
        /// 9144000 / 914400 gives a 10-inch width, and 6858000 / 914400 gives a 7.5-inch height: a
        /// 4:3 page, matching the "screen4x3" that WritePresentation writes.
        /// </summary>
        public const long SlideWidth = 9144000;
        public const long SlideHeight = 6858000;
        /// <summary>
        /// This is 2^31, the lowest id PresentationML allows for masters and layouts. Build numbers
        /// the layouts from MasterId + 1.
        /// </summary>
        const uint MasterId = 2147483648;

        /// <summary>The layouts: the names are those the report writers ask for.</summary>
        public static List<SlideLayoutInfo> CreateLayouts()
        {
            // Order matters: Build takes the master's title and body boxes from the last entry,
            // here SmallSizeBody.
            return new List<SlideLayoutInfo>
            {
                new SlideLayoutInfo
                {
                    // The boxes are centred across the 9144000 width. Title: 685800 + 7772400 =
                    // 8458200, leaving 685800 on each side. Subtitle: 1371600 + 6400800 = 7772400,
                    // leaving 1371600 on each side. Body: 457200 margins (half an inch).
                    Name = "Title Slide", Type = "title", TitleType = "ctrTitle", SubTitleType = "subTitle", Centered = true,
                    Title = new SlideRect(685800, 457200, 7772400, 1470025), TitleSize = 4000,
                    SubTitle = new SlideRect(1371600, 1927225, 6400800, 685800), SubTitleSize = 2400,
                    Body = new SlideRect(457200, 2743200, 8229600, 3657600), BodySize = 1800,
                },
                new SlideLayoutInfo
                {
                    Name = "SmallSizeBody", Type = "obj", TitleType = "title", SubTitleType = "body",
                    Title = new SlideRect(457200, 274638, 8229600, 868362), TitleSize = 3200,
                    SubTitle = new SlideRect(457200, 1143000, 8229600, 457200), SubTitleSize = 1600,
                    Body = new SlideRect(457200, 1600200, 8229600, 4800600), BodySize = 1200,
                },
            };
        }

        /// <summary>
        /// Replaces the part's whole content with the element. Every part here is written through
        /// this method.
        /// </summary>
        public static void Feed(OpenXmlPart part, XElement root)
        {
            // XElement.ToString emits no XML declaration, so one is prepended. It declares UTF-8
            // to match the bytes produced on the next line.
            var xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + root.ToString(SaveOptions.DisableFormatting);
            // FeedData reads the stream during the call, so the stream can be disposed straight
            // after.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                part.FeedData(stream);
        }

        /// <summary>
        /// Adds the master, its layouts and theme to the (new) presentation part.
        /// </summary>
        public static SlideMasterPart Build(PresentationPart presentation, List<SlideLayoutInfo> layouts)
        {
            var master = presentation.AddNewPart<SlideMasterPart>();
            // The theme is created under the master, then related to the presentation as well, so
            // both share one theme part.
            var theme = master.AddNewPart<ThemePart>();
            Feed(theme, Theme("Office Theme"));
            presentation.AddPart(theme);

            // Collects the master's sldLayoutIdLst entries while the layouts are created.
            var layoutIds = new List<XElement>();
            // With two layouts the ids are 2147483649 and 2147483650, following the master's
            // 2147483648.
            uint id = MasterId + 1;
            foreach (var layout in layouts)
            {
                // The master owns each layout part through a relationship from master to layout.
                layout.Part = master.AddNewPart<SlideLayoutPart>();
                // Each layout also needs a relationship back to its master.
                layout.Part.AddPart(master);
                Feed(layout.Part, Layout(layout));
                // The r:id is the master's relationship id for the layout part, which is what the
                // master's layout list refers to.
                layoutIds.Add(new XElement(P + "sldLayoutId", new XAttribute("id", id++), new XAttribute(R + "id", master.GetIdOfPart(layout.Part))));
            }
            // The master is fed last because its XML embeds the layout ids. An empty layouts list
            // fails here with an index exception.
            Feed(master, Master(layouts[layouts.Count - 1], layoutIds));
            return master;
        }

        /// <summary>
        /// Writes the presentation's root element, listing its master, notes master and slides.
        /// </summary>
        public static void WritePresentation(PresentationPart presentation, SlideMasterPart master, NotesMasterPart notesMaster, IEnumerable<SlidePart> slides)
        {
            // Slide ids start at 256, the lowest PresentationML allows. The Select lambda
            // increments the id, so the slides get 256, 257, ... in enumeration order.
            uint slideId = 256;
            // XElement skips null children. Without a notes master there is no notesMasterIdLst,
            // and with no slides there is no sldIdLst. The notes size swaps width and height
            // (6858000 × 9144000), giving a portrait notes page.
            Feed(presentation, new XElement(P + "presentation", Namespaces(), new XAttribute("saveSubsetFonts", 1),
                new XElement(P + "sldMasterIdLst",
                    new XElement(P + "sldMasterId", new XAttribute("id", MasterId), new XAttribute(R + "id", presentation.GetIdOfPart(master)))),
                notesMaster == null ? null : new XElement(P + "notesMasterIdLst",
                    new XElement(P + "notesMasterId", new XAttribute(R + "id", presentation.GetIdOfPart(notesMaster)))),
                slides.Any() ? new XElement(P + "sldIdLst", slides.Select(p =>
                    new XElement(P + "sldId", new XAttribute("id", slideId++), new XAttribute(R + "id", presentation.GetIdOfPart(p))))) : null,
                new XElement(P + "sldSz", new XAttribute("cx", SlideWidth), new XAttribute("cy", SlideHeight), new XAttribute("type", "screen4x3")),
                new XElement(P + "notesSz", new XAttribute("cx", SlideHeight), new XAttribute("cy", SlideWidth))));
        }

        /// <summary>The notes master (with its theme) that notes slides need.</summary>
        public static NotesMasterPart BuildNotesMaster(PresentationPart presentation)
        {
            // The notes master gets its own "Notes Theme", which stays under the notes master and
            // is not related to the presentation.
            var notesMaster = presentation.AddNewPart<NotesMasterPart>();
            var theme = notesMaster.AddNewPart<ThemePart>();
            Feed(theme, Theme("Notes Theme"));
            // The slide-image placeholder gets no text body (Placeholder skips it for "sldImg").
            // The notes body uses idx 1 and 12-point text levels.
            Feed(notesMaster, new XElement(P + "notesMaster", Namespaces(),
                new XElement(P + "cSld", new XElement(P + "bg", new XElement(P + "bgRef", new XAttribute("idx", 1001), new XElement(A + "schemeClr", new XAttribute("val", "bg1")))),
                    SpTree(
                        Placeholder(2, "Slide Image Placeholder 1", "sldImg", null, new SlideRect(1143000, 685800, 4572000, 3429000), null, null),
                        Placeholder(3, "Notes Placeholder 2", "body", 1, new SlideRect(685800, 4343400, 5486400, 4114800), null, null))),
                ColorMap(),
                new XElement(P + "notesStyle", Levels(1200))));
            return notesMaster;
        }

        /// <summary>
        /// Declared on every root element so the serialized parts use the a, r and p prefixes.
        /// </summary>
        public static XAttribute[] Namespaces()
        {
            return new[]
            {
                new XAttribute(XNamespace.Xmlns + "a", A),
                new XAttribute(XNamespace.Xmlns + "r", R),
                new XAttribute(XNamespace.Xmlns + "p", P),
            };
        }

        /// <summary>
        /// The group shape takes id 1 and a zero transform. Callers number their shapes from 2 so
        /// that ids do not clash.
        /// </summary>
        public static XElement SpTree(params object[] shapes)
        {
            return new XElement(P + "spTree",
                new XElement(P + "nvGrpSpPr", new XElement(P + "cNvPr", new XAttribute("id", 1), new XAttribute("name", "")), new XElement(P + "cNvGrpSpPr"), new XElement(P + "nvPr")),
                new XElement(P + "grpSpPr", new XElement(A + "xfrm",
                    new XElement(A + "off", new XAttribute("x", 0), new XAttribute("y", 0)),
                    new XElement(A + "ext", new XAttribute("cx", 0), new XAttribute("cy", 0)),
                    new XElement(A + "chOff", new XAttribute("x", 0), new XAttribute("y", 0)),
                    new XElement(A + "chExt", new XAttribute("cx", 0), new XAttribute("cy", 0)))),
                shapes);
        }

        /// <summary>
        /// Turns a SlideRect into the offset and extent of an a:xfrm.
        /// </summary>
        public static XElement Xfrm(SlideRect r)
        {
            return new XElement(A + "xfrm",
                new XElement(A + "off", new XAttribute("x", r.X), new XAttribute("y", r.Y)),
                new XElement(A + "ext", new XAttribute("cx", r.Width), new XAttribute("cy", r.Height)));
        }

        /// <summary>A placeholder shape; rect null keeps the position of the layout or master.</summary>
        public static XElement Placeholder(int id, string name, string type, int? index, SlideRect? rect, XElement lstStyle, IEnumerable<XElement> paragraphs)
        {
            // With no type attribute, PresentationML takes the placeholder as "obj", as the
            // layouts' content placeholder does. The idx ties a slide's placeholder to the layout
            // or master placeholder with the same idx.
            var ph = new XElement(P + "ph");
            if (type != null)
                ph.Add(new XAttribute("type", type));
            if (index.HasValue)
                ph.Add(new XAttribute("idx", index.Value));

            // With rect null, spPr stays empty, so the shape takes its position from the layout or
            // master.
            var shape = new XElement(P + "sp",
                new XElement(P + "nvSpPr",
                    new XElement(P + "cNvPr", new XAttribute("id", id), new XAttribute("name", name)),
                    new XElement(P + "cNvSpPr", new XElement(A + "spLocks", new XAttribute("noGrp", 1))),
                    new XElement(P + "nvPr", ph)),
                new XElement(P + "spPr", rect.HasValue ? Xfrm(rect.Value) : null));
            // Every placeholder except a slide image gets a text body. A txBody needs at least one
            // paragraph, so an empty or null list yields one empty a:p. Note that paragraphs is
            // enumerated twice: once by Any and once as content.
            if (type != "sldImg")
                shape.Add(new XElement(P + "txBody", new XElement(A + "bodyPr"), lstStyle ?? new XElement(A + "lstStyle"),
                    paragraphs != null && paragraphs.Any() ? paragraphs : new[] { new XElement(A + "p") }));
            return shape;
        }

        /// <summary>
        /// Title without idx, subtitle idx 1 and body idx 2, each with a one-level list style sized
        /// from the description. masterClrMapping keeps the master's colour map.
        /// </summary>
        static XElement Layout(SlideLayoutInfo layout)
        {
            return new XElement(P + "sldLayout", Namespaces(), new XAttribute("type", layout.Type), new XAttribute("preserve", 1),
                new XElement(P + "cSld", new XAttribute("name", layout.Name),
                    SpTree(
                        Placeholder(2, "Title 1", layout.TitleType, null, layout.Title, ListStyle(layout.TitleSize, layout.Centered), null),
                        Placeholder(3, "Subtitle 2", layout.SubTitleType, 1, layout.SubTitle, ListStyle(layout.SubTitleSize, layout.Centered), null),
                        Placeholder(4, "Content Placeholder 3", null, 2, layout.Body, ListStyle(layout.BodySize, false), null))),
                new XElement(P + "clrMapOvr", new XElement(A + "masterClrMapping")));
        }

        /// <summary>
        /// Only level 1 is styled: no margin, indent or bullet. The size is in hundredths of a
        /// point, so 4000 becomes 40 pt.
        /// </summary>
        static XElement ListStyle(int size, bool centered)
        {
            var level = new XElement(A + "lvl1pPr", new XAttribute("marL", 0), new XAttribute("indent", 0), new XElement(A + "buNone"), new XElement(A + "defRPr", new XAttribute("sz", size)));
            if (centered)
                level.Add(new XAttribute("algn", "ctr"));
            return new XElement(A + "lstStyle", level);
        }

        /// <summary>
        /// Places the master's title and body placeholders from the given layout's boxes. Titles
        /// are 32 pt and left-aligned; body and other text use Levels(1800).
        /// </summary>
        static XElement Master(SlideLayoutInfo layout, List<XElement> layoutIds)
        {
            return new XElement(P + "sldMaster", Namespaces(),
                new XElement(P + "cSld",
                    new XElement(P + "bg", new XElement(P + "bgRef", new XAttribute("idx", 1001), new XElement(A + "schemeClr", new XAttribute("val", "bg1")))),
                    SpTree(
                        Placeholder(2, "Title Placeholder 1", "title", null, layout.Title, null, null),
                        Placeholder(3, "Text Placeholder 2", "body", 1, layout.Body, null, null))),
                ColorMap(),
                new XElement(P + "sldLayoutIdLst", layoutIds),
                new XElement(P + "txStyles",
                    new XElement(P + "titleStyle", new XElement(A + "lvl1pPr", new XAttribute("algn", "l"),
                        new XElement(A + "defRPr", new XAttribute("sz", 3200), new XAttribute("kern", 1200),
                            new XElement(A + "solidFill", new XElement(A + "schemeClr", new XAttribute("val", "tx1"))),
                            new XElement(A + "latin", new XAttribute("typeface", "+mj-lt"))))),
                    new XElement(P + "bodyStyle", Levels(1800)),
                    new XElement(P + "otherStyle", Levels(1800))));
        }

        static IEnumerable<XElement> Levels(int size)
        {
            // Nine levels, each indented 457200 EMU (half an inch) more, with 20% space before.
            // The size drops 2 pt per level, with a floor of 10 pt. For Levels(1800), level 1 is
            // 18 pt and level 5 is 1000; level 6 would be 800, so it is clamped to 1000. For
            // Levels(1200), levels 3 to 9 are all 1000.
            for (int i = 1; i <= 9; i++)
                yield return new XElement(A + ("lvl" + i + "pPr"), new XAttribute("marL", (i - 1) * 457200), new XAttribute("indent", 0), new XAttribute("algn", "l"),
                    new XElement(A + "spcBef", new XElement(A + "spcPct", new XAttribute("val", 20000))),
                    new XElement(A + "buNone"),
                    new XElement(A + "defRPr", new XAttribute("sz", Math.Max(1000, size - (i - 1) * 200)),
                        new XElement(A + "solidFill", new XElement(A + "schemeClr", new XAttribute("val", "tx1"))),
                        new XElement(A + "latin", new XAttribute("typeface", "+mn-lt"))));
        }

        static XElement ColorMap()
        {
            // Maps backgrounds to the theme's light colours and text to its dark colours; accents
            // and hyperlink colours map to themselves. The master and the notes master use it.
            return new XElement(P + "clrMap",
                new XAttribute("bg1", "lt1"), new XAttribute("tx1", "dk1"), new XAttribute("bg2", "lt2"), new XAttribute("tx2", "dk2"),
                new XAttribute("accent1", "accent1"), new XAttribute("accent2", "accent2"), new XAttribute("accent3", "accent3"),
                new XAttribute("accent4", "accent4"), new XAttribute("accent5", "accent5"), new XAttribute("accent6", "accent6"),
                new XAttribute("hlink", "hlink"), new XAttribute("folHlink", "folHlink"));
        }

        static XElement Theme(string name)
        {
            Func<string, string, XElement> rgb = (n, v) => new XElement(A + n, new XElement(A + "srgbClr", new XAttribute("val", v)));
            // System colours: lastClr is black for dk1 and white for the other call (lt1).
            Func<string, string, XElement> sys = (n, v) => new XElement(A + n, new XElement(A + "sysClr", new XAttribute("val", v), new XAttribute("lastClr", n == "dk1" ? "000000" : "FFFFFF")));
            // phClr takes the colour of whatever uses the style, so every fill style is a plain
            // solid fill.
            Func<XElement> phFill = () => new XElement(A + "solidFill", new XElement(A + "schemeClr", new XAttribute("val", "phClr")));
            // The three line widths are 9525, 25400 and 38100 EMU. At 12700 EMU per point, these
            // are 0.75, 2 and 3 pt.
            Func<int, XElement> line = w => new XElement(A + "ln", new XAttribute("w", w), new XAttribute("cap", "flat"), new XAttribute("cmpd", "sng"), new XAttribute("algn", "ctr"),
                phFill(), new XElement(A + "prstDash", new XAttribute("val", "solid")));
            Func<XElement> effect = () => new XElement(A + "effectStyle", new XElement(A + "effectLst"));
            // Only the Latin typeface is named; the East Asian and complex-script typefaces are
            // left empty.
            Func<string, XElement> font = typeface => new XElement(A + "latin", new XAttribute("typeface", typeface));

            // Each format-scheme list holds three entries, built by the helpers above.
            return new XElement(A + "theme", new XAttribute(XNamespace.Xmlns + "a", A), new XAttribute("name", name),
                new XElement(A + "themeElements",
                    new XElement(A + "clrScheme", new XAttribute("name", "Office"),
                        sys("dk1", "windowText"), sys("lt1", "window"), rgb("dk2", "1F497D"), rgb("lt2", "EEECE1"),
                        rgb("accent1", "4F81BD"), rgb("accent2", "C0504D"), rgb("accent3", "9BBB59"), rgb("accent4", "8064A2"),
                        rgb("accent5", "4BACC6"), rgb("accent6", "F79646"), rgb("hlink", "0000FF"), rgb("folHlink", "800080")),
                    new XElement(A + "fontScheme", new XAttribute("name", "Office"),
                        new XElement(A + "majorFont", font("Calibri"), new XElement(A + "ea", new XAttribute("typeface", "")), new XElement(A + "cs", new XAttribute("typeface", ""))),
                        new XElement(A + "minorFont", font("Calibri"), new XElement(A + "ea", new XAttribute("typeface", "")), new XElement(A + "cs", new XAttribute("typeface", "")))),
                    new XElement(A + "fmtScheme", new XAttribute("name", "Office"),
                        new XElement(A + "fillStyleLst", phFill(), phFill(), phFill()),
                        new XElement(A + "lnStyleLst", line(9525), line(25400), line(38100)),
                        new XElement(A + "effectStyleLst", effect(), effect(), effect()),
                        new XElement(A + "bgFillStyleLst", phFill(), phFill(), phFill()))),
                new XElement(A + "objectDefaults"),
                new XElement(A + "extraClrSchemeLst"));
        }
    }
}
