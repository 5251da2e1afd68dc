/*
 * Writes an xlsx workbook with ExcelWriter and a pptx presentation with PowerPointWriter into
 * temporary files. Each file is checked with the Open XML SDK validator after its writer is
 * disposed, then read back through ExcelReader's lookups or the SDK's part model. Each test
 * deletes its files at the end.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml.Validation;
using Xunit;

namespace BELRIDOR.Tests
{
    public class OpenOfficeTests
    {
        static IUrl TempFile(string extension)
        {
            return new Url(Path.Combine(Path.GetTempPath(), "belridor-tests", Path.GetRandomFileName() + "." + extension));
        }

        // A spreadsheet report as SpreadsheetReportWriter writes one with its round-trip
        // information, read back as ReportSheet reads it.
        [Fact]
        public void ExcelWriterSheetsReadBackThroughExcelReader()
        {
            var file = TempFile("xlsx");
            var info = new XDocument(new XElement("ReportTable", new XElement("FooterCount", 1)));
            using (var writer = new ExcelWriter())
            {
                writer.Create(file);
                // Colon and brackets are not allowed in a workbook's sheet names; later lookups
                // use 1.2 Visits by medium web, the name the test expects to be stored.
                writer.SetCurrentSheetName("1.2 Visits by medium: [web]");
                writer.SetColumns("200px", "auto");
                writer.AddRowWithSpan("1:10", "Visits by medium");
                writer.AddRowWithSpan("1:1");
                // Rows from BeginTable: Visits to EndTable form the table that LookupTable reads:
                // the info XML, a row of column types, a header row, then the data rows.
                writer.AddRowWithSpan("1:1", "BeginTable: Visits");
                writer.AddRowWithSpan("1:1", info.ToString());
                writer.AddRowWithSpan("1:1", new object[] { typeof(string), typeof(int), typeof(double), typeof(DateTime) }.AsEnumerable());
                writer.AddRowWithSpan("1:1", new object[] { "Medium", "Visits", "Share", "Day" }.AsEnumerable());
                writer.AddRowWithSpan("1:1", new object[] { "organic", 120, 0.75, new DateTime(2010, 3, 1) }.AsEnumerable());
                // A row of empty values: the test expects an empty string, DBNull and NaN to come
                // back as they went in, and the time of day to survive.
                writer.AddRowWithSpan("1:1", new object[] { "", DBNull.Value, double.NaN, new DateTime(2010, 3, 2, 14, 30, 0) }.AsEnumerable());
                writer.AddRowWithSpan("1:1", "EndTable");

                // A new sheet becomes the current one, so the rename and the two rows below go to
                // it.
                writer.AddSheet("Untitled");
                writer.SetCurrentSheetName("Report");
                // Two-cell rows are label and value pairs, which LookupTabularValue finds by sheet
                // name and label.
                writer.AddRow(new object[] { "Report mode:", "Standard" });
                writer.AddRow(new object[] { "Backend:", "<Settings Mode=\"x\" />" });
                // Switches back to the first sheet by its stored name; the row added now is
                // expected there.
                writer.SelectSheetNamed("1.2 Visits by medium web");
                writer.AddRow(new object[] { "Later:", "added to the first sheet" });
            }

            using (var package = SpreadsheetDocument.Open(file.ToFileSystemPath(), false))
                Assert.Empty(new OpenXmlValidator().Validate(package));

            using (var reader = new ExcelReader())
            {
                reader.OpenReadOnly(file);
                Assert.Equal("<Settings Mode=\"x\" />", reader.LookupTabularValue("Report", "Backend:"));
                Assert.Equal("added to the first sheet", reader.LookupTabularValue("1.2 Visits by medium web", "Later:"));
                Assert.Null(reader.LookupTabularValue("Report", "Missing:"));
                Assert.Null(reader.LookupTabularValue("NoSuchSheet", "Backend:"));

                XDocument doc;
                // Without a sheet name the table is looked up by its name alone; doc receives the
                // info XML written in the row after BeginTable.
                DataTable table = reader.LookupTable("Visits", out doc);
                Assert.Equal("1", doc.Root.Element("FooterCount").Value);
                Assert.Equal(new[] { "Medium", "Visits", "Share", "Day" }, table.Columns.Cast<DataColumn>().Select(p => p.ColumnName));
                Assert.Equal(typeof(int), table.Columns["Visits"].DataType);
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal("organic", table.Rows[0]["Medium"]);
                Assert.Equal(120, table.Rows[0]["Visits"]);
                Assert.Equal(0.75, table.Rows[0]["Share"]);
                Assert.Equal(new DateTime(2010, 3, 1), table.Rows[0]["Day"]);
                Assert.Equal("", table.Rows[1]["Medium"]);
                Assert.Equal(DBNull.Value, table.Rows[1]["Visits"]);
                Assert.True(double.IsNaN((double)table.Rows[1]["Share"]));
                Assert.Equal(new DateTime(2010, 3, 2, 14, 30, 0), table.Rows[1]["Day"]);

                // With a sheet name the lookup is limited to that sheet, so Report, which has no
                // table, gives null, as does an unknown table name.
                Assert.NotNull(reader.LookupTable("1.2 Visits by medium web", "Visits", out doc));
                Assert.Null(reader.LookupTable("Report", "Visits", out doc));
                Assert.Null(reader.LookupTable("Pages", out doc));
            }
            File.Delete(file.ToFileSystemPath());
        }
    
        // A 200 x 100 pixels PNG (96 dpi)
        const string Png200x100 = "iVBORw0KGgoAAAANSUhEUgAAAMgAAABkCAIAAABM5OhcAAAAzElEQVR42u3SMQ0AAAgEsZeEJCQhGRMMDE2q4HKpHjgXCTAWxsJYYCyMhbHAWBgLY4GxMBbGAmNhLIwFxsJYGAuMhbEwFhgLY2EsMBbGwlhgLIyFscBYGAtjgbEwFsYCY2EsjAXGwlgYC4yFsTAWGAtjYSwwFsbCWGAsjIWxwFgYC2OBsTAWxgJjYSyMBcbCWBgLjIWxMBYYC2NhLDAWxsJYYCyMhbHAWBgLY4GxMBbGAmNhLIyFsVTAWBgLY4GxMBbGAmNhLIwFxuK3BYk76RpP6z7IAAAAAElFTkSuQmCC";

        // A report as PowerPointReportWriter writes one: slides of a layout with titles and a chart's
        // picture (handed over as BitmapSource.Save writes it); Save's RemoveLastSlide keeps every slide.
        [Fact]
        public void PowerPointWriterSlidesOpenAsAValidPresentation()
        {
            var file = TempFile("pptx");
            var picture = TempFile("png");
            // The PNG bytes go to a file through a memory stream, and AddGraphic later takes that
            // file.
            var png = new MemoryStream();
            new BinaryWriter(png).Write(Convert.FromBase64String(Png200x100));
            FileSystem.Default.WriteUrl(png, picture);
            using (var writer = new PowerPointWriter())
            {
                writer.Create(file);
                // The test expects ArgumentException for the layout name Two Content; the slide
                // count below shows that the failed call added no slide.
                Assert.Throws<ArgumentException>(() => writer.SetCurrentLayout("Two Content"));
                writer.SetCurrentLayout("Title Slide");
                writer.OpenNewSlide();
                writer.AddSlideTitleText("Visits 2010");
                writer.SetCurrentLayout("SmallSizeBody");
                writer.OpenNewSlide();
                writer.AddSlideTitleText("1.1 Visits by medium");
                writer.AddGraphic(picture);
                writer.OpenNewSlide();
                writer.AddSlideTitleText("Section Timing");
                writer.RemoveLastSlide();
            }

            using (var package = PresentationDocument.Open(file.ToFileSystemPath(), false))
            {
                Assert.Empty(new OpenXmlValidator().Validate(package));
                var presentation = package.PresentationPart;
                // Slides are taken in SlideIdList order and resolved through their relationship
                // ids, so the list follows the presentation's order. The SlideParts count then
                // checks that no slide part is left outside the list.
                var slides = presentation.Presentation.SlideIdList.Elements<SlideId>()
                    .Select(p => (SlidePart)presentation.GetPartById(p.RelationshipId)).ToList();
                Assert.Equal(3, slides.Count);
                Assert.Equal(3, presentation.SlideParts.Count());
                // A slide's title is the first shape with a Title or CenteredTitle placeholder,
                // which covers both the title-slide layout and the body layout.
                Assert.Equal(new[] { "Visits 2010", "1.1 Visits by medium", "Section Timing" }, slides.Select(p => p.Slide.Descendants<Shape>()
                    .First(s => s.Descendants<PlaceholderShape>().Any(ph => ph.Type != null && (ph.Type.Value == PlaceholderValues.Title || ph.Type.Value == PlaceholderValues.CenteredTitle)))
                    .TextBody.InnerText));
                Assert.Equal("Title Slide", slides[0].SlideLayoutPart.SlideLayout.CommonSlideData.Name.Value);
                Assert.Equal("SmallSizeBody", slides[1].SlideLayoutPart.SlideLayout.CommonSlideData.Name.Value);

                // Fitted (uniform) into the body's area, 8229600 x 4800600 EMU at (457200, 1600200), and centred
                var xfrm = slides[1].Slide.Descendants<Picture>().Single().ShapeProperties.Transform2D;
                // Worked: the 200 x 100 picture has ratio 2:1, so at the body width of 8229600 its
                // height is 4114800, below 4800600, and the width limits it. The 685800 left over
                // is split, 342900 above, giving Y = 1600200 + 342900 = 1943100, while X stays
                // 457200.
                Assert.Equal(new long[] { 457200, 1943100, 8229600, 4114800 }, new long[] { xfrm.Offset.X, xfrm.Offset.Y, xfrm.Extents.Cx, xfrm.Extents.Cy });
                Assert.Single(slides[1].ImageParts);
            }
            File.Delete(file.ToFileSystemPath());
            File.Delete(picture.ToFileSystemPath());
        }
    }
}
