/*
 * Defines three fixed lists of values with display labels: how application statistics are split,
 * how many observations to use, and which selection percentages to offer. All three follow one
 * pattern. The parameterless constructor passes false, false to the two-argument constructor,
 * which gives both flags to UIValueCollection before adding its entries.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class SplitMethodForAppStatsUIValueCollection : UIValueCollection
    {
        public SplitMethodForAppStatsUIValueCollection()
            : this(false, false)
        {
        }

        public SplitMethodForAppStatsUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // The labels do not follow the enum names: SplitOnFeed shows as "Other Application"
            // and SplitOnGeos as "Geo(s)". Match on the value, not the label.
            Add(SplitMethod.NoSplit, "(no split)");
            Add(SplitMethod.SplitOnTime, "Time");
            Add(SplitMethod.SplitOnGeos, "Geo(s)");
            Add(SplitMethod.SplitOnTenPlusers, "TenPlusers");
            Add(SplitMethod.SplitOnFeed, "Other Application");
        }
    }

    public class NumberOfObservationsUIValueCollection : UIValueCollection
    {
        public NumberOfObservationsUIValueCollection()
            : this(false, false)
        {
        }

        public NumberOfObservationsUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // The keys are ints from 10 to 50000, and each label is the key's decimal text with no
            // digit grouping.
            Add(10, "10");
            Add(25, "25");
            Add(50, "50");
            Add(100, "100");
            Add(250, "250");
            Add(500, "500");
            Add(1000, "1000");
            Add(5000, "5000");
            Add(10000, "10000");
            Add(50000, "50000");
        }
    }

    public class GreatSelectPercentageUIValueCollection : UIValueCollection
    {
        public GreatSelectPercentageUIValueCollection()
            : this(false, false)
        {
        }

        public GreatSelectPercentageUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // Starts at 5, unlike the source list in AppEngine-reporting.cs, which also offers 0
            // to 4.
            Add(5, "5%");
            Add(10, "10%");
            Add(20, "20%");
            Add(30, "30%");
            Add(40, "40%");
            Add(50, "50%");
        }
    }

}
