using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using DocumentFormat.OpenXml.Packaging;

namespace BELRIDOR.OpenOfficeLibrary
{
    /// <summary>
    /// Writes a PowerPoint presentation (.pptx) slide by slide: each slide has a layout, a title,
    /// a subtitle, a body (text, or the default body), graphics placed in the body's area and
    /// notes. The presentation's master and layouts are built in code (PresentationTemplate).
    /// The file is written when the writer is disposed.
    /// </summary>
    /// <remarks>
    /// The fields hold no WPF types (texts are kept as objects, the graphic settings as numbers
    /// of the same values): the class loads where WPF is missing.
    /// </remarks>
    public class PowerPointWriter : DisposableController
    {
        // The values of System.Windows.Media.Stretch and of the alignments
        const int StretchNone = 0, StretchFill = 1, StretchUniform = 2, StretchUniformToFill = 3;
        const int AlignStart = 0, AlignCenter = 1, AlignEnd = 2, AlignStretch = 3;

        class SlideState
        {
            public SlidePart Part;
            public SlideLayoutInfo Layout;
            // Texts are read when they are added (notes when the slide is done): strings or TextParagraph lists
            public object Title, SubTitle, Body, DefaultBody;
            public readonly List<XElement> Pictures = new List<XElement>();
            public bool Finished;
        }

        PresentationDocument _mDocument;
        MemoryStream _mStream;
        IUrl _mUrl;
        SlideMasterPart _mMaster;
        NotesMasterPart _mNotesMaster;
        List<SlideLayoutInfo> _mLayouts;
        SlideLayoutInfo _mCurrentLayout;
        readonly List<SlideState> _mSlides = new List<SlideState>();
        SlideState _mCurrent;
        object _mNotes;
        object _mDefaultBody;
        int _mGraphicStretch = StretchUniform;
        int _mVerticalGraphicAlignment = AlignCenter;
        int _mHorizontalGraphicAlignment = AlignCenter;

        public PowerPointWriter()
        {
        }

        /// <summary>
        /// The notes of the current slide (null at a new slide); they are written when the slide is
        /// done, so blocks added to them until then go in too.
        /// </summary>
        public Block Notes
        {
            get { return (Block)_mNotes; }
            set { _mNotes = value; }
        }

        /// <summary>
        /// The body the slides opened from now on get when nothing is added to their body.
        /// </summary>
        public Block DefaultBody
        {
            get { return (Block)_mDefaultBody; }
            set { _mDefaultBody = value; }
        }

        /// <summary>How AddGraphic fits a graphic to the body's area (as WPF's Image.Stretch).</summary>
        public Stretch GraphicStretch
        {
            get { return (Stretch)_mGraphicStretch; }
            set { _mGraphicStretch = (int)value; }
        }

        public VerticalAlignment VerticalGraphicAlignment
        {
            get { return (VerticalAlignment)_mVerticalGraphicAlignment; }
            set { _mVerticalGraphicAlignment = (int)value; }
        }

        public HorizontalAlignment HorizontalGraphicAlignment
        {
            get { return (HorizontalAlignment)_mHorizontalGraphicAlignment; }
            set { _mHorizontalGraphicAlignment = (int)value; }
        }

        /// <summary>
        /// Starts a presentation, to be written at url, with no slides.
        /// </summary>
        public void Create(IUrl url)
        {
            _mUrl = url;
            _mStream = new MemoryStream();
            _mDocument = PresentationDocument.Create(_mStream, DocumentFormat.OpenXml.PresentationDocumentType.Presentation);
            var presentation = _mDocument.AddPresentationPart();
            _mLayouts = PresentationTemplate.CreateLayouts();
            _mMaster = PresentationTemplate.Build(presentation, _mLayouts);
            _mCurrentLayout = _mLayouts[0];
        }

        /// <summary>
        /// Sets the layout of the slides opened from now on, by its name ("Title Slide", "SmallSizeBody").
        /// </summary>
        public void SetCurrentLayout(string name)
        {
            var layout = _mLayouts.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (layout == null)
                throw new ArgumentException("There is no slide layout named {0}; the layouts are: {1}".Fmt(
                    name.Quote(), string.Join(", ", _mLayouts.Select(p => p.Name.Quote()).ToArray())));
            _mCurrentLayout = layout;
        }

        /// <summary>
        /// Ends the current slide and opens a new one after it, with the current layout and the
        /// default body.
        /// </summary>
        public void OpenNewSlide()
        {
            FinishSlide();

            var part = _mDocument.PresentationPart.AddNewPart<SlidePart>();
            part.AddPart(_mCurrentLayout.Part);
            _mCurrent = new SlideState { Part = part, Layout = _mCurrentLayout, DefaultBody = TextContent.ToParagraphs(_mDefaultBody) };
            _mSlides.Add(_mCurrent);
        }

        /// <summary>
        /// Removes what the writer leaves after the last slide opened: nothing, as the presentation
        /// starts with no slides and gets a slide only from OpenNewSlide (every one of them stays).
        /// </summary>
        public void RemoveLastSlide()
        {
        }

        public void AddSlideTitle(Block title)
        {
            CurrentSlide.Title = TextContent.ToParagraphs(title);
        }

        internal void AddSlideTitleText(string title)
        {
            CurrentSlide.Title = title;
        }

        public void AddSlideSubTitle(Block subtitle)
        {
            CurrentSlide.SubTitle = TextContent.ToParagraphs(subtitle);
        }

        public void AddSlideBody(Block body)
        {
            CurrentSlide.Body = TextContent.ToParagraphs(body);
        }

        /// <summary>
        /// Puts the picture in file (PNG) in the body's area of the current slide, fitted by
        /// GraphicStretch and placed by the alignments; what overflows the area is cropped.
        /// </summary>
        public void AddGraphic(IUrl file)
        {
            var slide = CurrentSlide;
            var bytes = FileSystem.Default.ReadBytes(file);
            int pixelWidth, pixelHeight;
            double dpiX, dpiY;
            ReadPngSize(bytes, out pixelWidth, out pixelHeight, out dpiX, out dpiY);

            var image = slide.Part.AddImagePart(ImagePartType.Png);
            using (var stream = new MemoryStream(bytes))
                image.FeedData(stream);

            var area = slide.Layout.Body;
            double width = pixelWidth / dpiX * 914400;
            double height = pixelHeight / dpiY * 914400;
            double scaleX = area.Width / width, scaleY = area.Height / height;
            switch (_mGraphicStretch)
            {
                case StretchNone:
                    scaleX = scaleY = 1;
                    break;
                case StretchUniform:
                    scaleX = scaleY = Math.Min(scaleX, scaleY);
                    break;
                case StretchUniformToFill:
                    scaleX = scaleY = Math.Max(scaleX, scaleY);
                    break;
            }

            long x, y, cx, cy;
            int cropLeft, cropRight, cropTop, cropBottom;
            Place(area.X, area.Width, width * scaleX, _mHorizontalGraphicAlignment, out x, out cx, out cropLeft, out cropRight);
            Place(area.Y, area.Height, height * scaleY, _mVerticalGraphicAlignment, out y, out cy, out cropTop, out cropBottom);

            var A = PresentationTemplate.A;
            var P = PresentationTemplate.P;
            var srcRect = new XElement(A + "srcRect");
            if (cropLeft > 0) srcRect.Add(new XAttribute("l", cropLeft));
            if (cropTop > 0) srcRect.Add(new XAttribute("t", cropTop));
            if (cropRight > 0) srcRect.Add(new XAttribute("r", cropRight));
            if (cropBottom > 0) srcRect.Add(new XAttribute("b", cropBottom));

            slide.Pictures.Add(new XElement(P + "pic",
                new XElement(P + "nvPicPr",
                    new XElement(P + "cNvPr", new XAttribute("id", 0), new XAttribute("name", "Picture"), new XAttribute("descr", file.Name ?? "")),
                    new XElement(P + "cNvPicPr", new XElement(A + "picLocks", new XAttribute("noChangeAspect", 1))),
                    new XElement(P + "nvPr")),
                new XElement(P + "blipFill",
                    new XElement(A + "blip", new XAttribute(PresentationTemplate.R + "embed", slide.Part.GetIdOfPart(image))),
                    srcRect,
                    new XElement(A + "stretch", new XElement(A + "fillRect"))),
                new XElement(P + "spPr",
                    PresentationTemplate.Xfrm(new SlideRect(x, y, cx, cy)),
                    new XElement(A + "prstGeom", new XAttribute("prst", "rect"), new XElement(A + "avLst")))));
        }

        /// <summary>
        /// Places a length in an area along one axis: its start and length on the slide, and the
        /// parts of the picture cut off at each end (in thousandths of a percent), where it overflows.
        /// </summary>
        static void Place(long areaStart, long areaLength, double length, int alignment, out long start, out long shown, out int cutStart, out int cutEnd)
        {
            cutStart = cutEnd = 0;
            if (length <= areaLength)
            {
                shown = (long)Math.Round(length);
                long room = areaLength - shown;
                start = areaStart + (alignment == AlignStart ? 0 : alignment == AlignEnd ? room : room / 2);
                return;
            }

            start = areaStart;
            shown = areaLength;
            int cut = (int)Math.Round((length - areaLength) / length * 100000);
            if (alignment == AlignStart)
                cutEnd = cut;
            else if (alignment == AlignEnd)
                cutStart = cut;
            else
            {
                cutStart = cut / 2;
                cutEnd = cut - cut / 2;
            }
        }

        static void ReadPngSize(byte[] png, out int width, out int height, out double dpiX, out double dpiY)
        {
            if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G')
                throw new NotSupportedException("PowerPointWriter.AddGraphic takes PNG pictures");
            width = BigEndian(png, 16);
            height = BigEndian(png, 20);
            dpiX = dpiY = 96;
            // The pHYs chunk gives the resolution, in pixels per metre
            for (int i = 8; i + 8 <= png.Length; i += 12 + BigEndian(png, i))
            {
                if (png[i + 4] == 'p' && png[i + 5] == 'H' && png[i + 6] == 'Y' && png[i + 7] == 's' && png[i + 16] == 1)
                {
                    dpiX = BigEndian(png, i + 8) * 0.0254;
                    dpiY = BigEndian(png, i + 12) * 0.0254;
                    break;
                }
                if (png[i + 4] == 'I' && png[i + 5] == 'D' && png[i + 6] == 'A' && png[i + 7] == 'T')
                    break;
            }
        }

        static int BigEndian(byte[] b, int i)
        {
            return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
        }

        SlideState CurrentSlide
        {
            get
            {
                if (_mCurrent == null)
                    throw new InvalidOperationException("There is no open slide: call OpenNewSlide first");
                return _mCurrent;
            }
        }

        /// <summary>
        /// Writes the current slide's shapes and notes.
        /// </summary>
        void FinishSlide()
        {
            var slide = _mCurrent;
            var notes = _mNotes;
            _mCurrent = null;
            _mNotes = null;
            if (slide == null || slide.Finished)
                return;
            slide.Finished = true;

            var A = PresentationTemplate.A;
            var P = PresentationTemplate.P;
            var layout = slide.Layout;
            var shapes = new List<XElement>();
            if (slide.Title != null)
                shapes.Add(PresentationTemplate.Placeholder(0, "Title", layout.TitleType, null, null, null, ToDrawingParagraphs(slide.Title)));
            if (slide.SubTitle != null)
                shapes.Add(PresentationTemplate.Placeholder(0, "Subtitle", layout.SubTitleType, 1, null, null, ToDrawingParagraphs(slide.SubTitle)));
            var body = slide.Body ?? slide.DefaultBody;
            if (body != null && TextContent.ToParagraphs(body).Count > 0)
                shapes.Add(PresentationTemplate.Placeholder(0, "Content", null, 2, null, null, ToDrawingParagraphs(body)));
            shapes.AddRange(slide.Pictures);

            int id = 2;
            foreach (var shape in shapes)
            {
                var cNvPr = shape.Descendants(P + "cNvPr").First();
                cNvPr.SetAttributeValue("id", id);
                cNvPr.SetAttributeValue("name", cNvPr.Attribute("name").Value + " " + (id - 1));
                id++;
            }

            PresentationTemplate.Feed(slide.Part, new XElement(P + "sld", PresentationTemplate.Namespaces(),
                new XElement(P + "cSld", PresentationTemplate.SpTree(shapes)),
                new XElement(P + "clrMapOvr", new XElement(A + "masterClrMapping"))));

            if (notes != null)
            {
                if (_mNotesMaster == null)
                    _mNotesMaster = PresentationTemplate.BuildNotesMaster(_mDocument.PresentationPart);
                var notesPart = slide.Part.AddNewPart<NotesSlidePart>();
                notesPart.AddPart(_mNotesMaster);
                notesPart.AddPart(slide.Part);
                PresentationTemplate.Feed(notesPart, new XElement(P + "notes", PresentationTemplate.Namespaces(),
                    new XElement(P + "cSld", PresentationTemplate.SpTree(
                        PresentationTemplate.Placeholder(2, "Slide Image Placeholder 1", "sldImg", null, null, null, null),
                        PresentationTemplate.Placeholder(3, "Notes Placeholder 2", "body", 1, null, null, ToDrawingParagraphs(notes)))),
                    new XElement(P + "clrMapOvr", new XElement(A + "masterClrMapping"))));
            }
        }

        /// <summary>
        /// Text content (a string or a WPF block) as DrawingML paragraphs, with bold, italic and
        /// underline, list markers and alignment.
        /// </summary>
        static IEnumerable<XElement> ToDrawingParagraphs(object content)
        {
            var A = PresentationTemplate.A;
            foreach (var paragraph in TextContent.ToParagraphs(content))
            {
                var p = new XElement(A + "p");
                var pPr = new XElement(A + "pPr");
                bool marker = !string.IsNullOrEmpty(paragraph.Marker);
                if (paragraph.ListLevel > 0)
                    pPr.Add(new XAttribute("marL", paragraph.ListLevel * 342900), new XAttribute("lvl", Math.Min(8, paragraph.ListLevel - 1)), new XAttribute("indent", marker ? -342900 : 0));
                switch (paragraph.Alignment)
                {
                    case "Center": pPr.Add(new XAttribute("algn", "ctr")); break;
                    case "Right": pPr.Add(new XAttribute("algn", "r")); break;
                    case "Justify": pPr.Add(new XAttribute("algn", "just")); break;
                }
                if (pPr.HasAttributes || pPr.HasElements)
                    p.Add(pPr);

                // The list item's marker, hanging in the indent
                if (marker)
                    p.Add(new XElement(A + "r", new XElement(A + "rPr", new XAttribute("lang", "en-US")), new XElement(A + "t", paragraph.Marker + "\t")));

                foreach (var run in paragraph.Runs.Where(r => r.Element == null))
                {
                    if (run.IsBreak)
                    {
                        p.Add(new XElement(A + "br", new XElement(A + "rPr", new XAttribute("lang", "en-US"))));
                        continue;
                    }
                    var rPr = new XElement(A + "rPr", new XAttribute("lang", "en-US"));
                    if (run.Bold) rPr.Add(new XAttribute("b", 1));
                    if (run.Italic) rPr.Add(new XAttribute("i", 1));
                    if (run.Underline) rPr.Add(new XAttribute("u", "sng"));
                    p.Add(new XElement(A + "r", rPr, new XElement(A + "t", run.Text)));
                }
                yield return p;
            }
        }

        protected override void Clear()
        {
            if (_mDocument != null)
            {
                FinishSlide();
                PresentationTemplate.WritePresentation(_mDocument.PresentationPart, _mMaster, _mNotesMaster, _mSlides.Select(p => p.Part));
                _mDocument.Dispose();
                _mDocument = null;

                _mStream.Position = 0;
                FileSystem.Default.WriteUrl(_mStream, _mUrl);
                _mStream.Dispose();
            }
            base.Clear();
        }
    }
}
