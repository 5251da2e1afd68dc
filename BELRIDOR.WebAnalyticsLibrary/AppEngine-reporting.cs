/*
 * Supplies two fixed lists that pair values with display labels for report settings: the formats a
 * report can be written in, and the percentages offered for source selection. Each parameterless
 * constructor passes false, false to the two-argument one, which hands both flags to
 * UIValueCollection and then adds its entries.
 */
using BELRIDOR.ChartLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class ReportTypeUIValueCollection : UIValueCollection
    {
        public ReportTypeUIValueCollection()
            : this(false, false)
        {
        }

        public ReportTypeUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // Each Add pairs a ReportType value with the label shown for it.
            Add(ReportType.Xps, "Microsoft XPS");
            Add(ReportType.Pdf, "Adobe PDF (via Microsoft Word)");
            Add(ReportType.Word, "Microsoft Word");
            Add(ReportType.PowerPoint, "Microsoft PowerPoint");
            Add(ReportType.Spreadsheet, "Microsoft Excel");
        }
    }

    public class GreatSelectSourcePercentageUIValueCollection : UIValueCollection
    {
        public GreatSelectSourcePercentageUIValueCollection()
            : this(false, false)
        {
        }

        public GreatSelectSourcePercentageUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // The steps are 1 up to 5, then 10 up to 50. Each int key equals the number in its
            // label, and 0 is included, unlike the percentage list in AppEngine.cs.
            Add(0, "0%");
            Add(1, "1%");
            Add(2, "2%");
            Add(3, "3%");
            Add(4, "4%");
            Add(5, "5%");
            Add(10, "10%");
            Add(20, "20%");
            Add(30, "30%");
            Add(40, "40%");
            Add(50, "50%");
        }
    }
}
