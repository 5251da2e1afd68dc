/*
 * Declares the shared enumerations of the web analytics library: date ranges, filter, split and
 * period options, visit types, comparison and logical operators, report generation and output
 * types, request status and schedule times. Several enums give an existing member a second name by
 * assigning it the same value, so both names compare equal and parse to the same value, and
 * ToString returns only one of them. Members without an explicit value are numbered by position,
 * so inserting one shifts every later value and every alias defined from it.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    /// <summary>
    /// The ordinary ranges take 0 to 11 by position, from Last7Days at 0 to BetweenDates at 11.
    /// </summary>
    public enum DateRange { 
        Last7Days, 
        Last30Days,
        Last60Days,
        Last90Days,
        Last180Days, 
        Last365Days,
        Last730Days,
        ThisYearSofar, 
        FromFirstEventToNow, 
        BetweenFirstEventAndLastEvent, 
        FromDateToNow, 
        BetweenDates,
        /// <summary>
        /// The explicit 100 leaves a gap after BetweenDates (11), so new ordinary ranges can be
        /// added there without moving TestPeriod1 to TestPeriod60 off 100 to 159.
        /// </summary>
        TestPeriod1 = 100,
        TestPeriod2,
        TestPeriod3,
        TestPeriod4,
        TestPeriod5,
        TestPeriod6,
        TestPeriod7,
        TestPeriod8,
        TestPeriod9,
        TestPeriod10,
        TestPeriod11,
        TestPeriod12,
        TestPeriod13,
        TestPeriod14,
        TestPeriod15,
        TestPeriod16,
        TestPeriod17,
        TestPeriod18,
        TestPeriod19,
        TestPeriod20,

        TestPeriod21,
        TestPeriod22,
        TestPeriod23,
        TestPeriod24,
        TestPeriod25,
        TestPeriod26,
        TestPeriod27,
        TestPeriod28,
        TestPeriod29,
        TestPeriod30,

        TestPeriod31,
        TestPeriod32,
        TestPeriod33,
        TestPeriod34,
        TestPeriod35,
        TestPeriod36,
        TestPeriod37,
        TestPeriod38,
        TestPeriod39,
        TestPeriod40,

        TestPeriod41,
        TestPeriod42,
        TestPeriod43,
        TestPeriod44,
        TestPeriod45,
        TestPeriod46,
        TestPeriod47,
        TestPeriod48,
        TestPeriod49,
        TestPeriod50,

        TestPeriod51,
        TestPeriod52,
        TestPeriod53,
        TestPeriod54,
        TestPeriod55,
        TestPeriod56,
        TestPeriod57,
        TestPeriod58,
        TestPeriod59,
        TestPeriod60,

        // ranges the TELDEDOR user interface (BELRIDOR.WebAnalyticsUILibrary) names
        OnDate,
        /// <summary>
        /// These continue after TestPeriod60 (159): OnDate is 160, PreviousRange 161 and so on, up
        /// to Previous6Months at 166.
        /// </summary>
        PreviousRange,
        UniqueVisitors,
        RangeOf2Weeks,
        Yesterday,
        Previous7DaysFromYesterday,
        Previous6Months,

        // the names other versions of the user interface give the ranges above
        Custom = BetweenDates,
        /// <summary>
        /// Each alias equals an earlier member: Custom, CustomRange and Range are all 11, Range2 is
        /// 10 like FromDateToNow, and Last2Years is 6.
        /// </summary>
        CustomRange = BetweenDates,
        Range = BetweenDates,
        Range2 = FromDateToNow,
        Last_7_Days = Last7Days,
        Last_30_Days = Last30Days,
        Last_90_Days = Last90Days,
        Last2Years = Last730Days,
        Year_To_Date = ThisYearSofar
    };

    public enum CategoryFilter { Safe, Unsafe }
    /// <summary>
    /// NA is declared first and so is 0, the value an unassigned field of this type holds; the same
    /// holds for RestOfMode.
    /// </summary>
    public enum PageFilterMode { NA, PagesAndCategories, CategoriesOnly, PagesOnly }
    public enum RestOfMode { NA, IncludeROWandROP, ExcludeROWandROP, IncludeROW, ExcludeROW, IncludeROP, ExcludeROP, Combined, Single }

    public enum GranularityType { Day, Week, Month, Year }
    public enum SplitMethod { 
        NoSplit, 
        SplitOnTime, 
        SplitOnGeos, 
        SplitOnPages, 
        SplitOnSources, 
        SplitOnBouncers, 
        SplitOnTenPlusers,
        SplitOnFeed,
        SplitOnSite,
        SplitOnDemoSite }

    /// <summary>
    /// None is 0 and All is 9; Month and Yearly follow as 10 and 11, and EntireRange is another
    /// name for 9.
    /// </summary>
    public enum OverTime { None, 
        Period, 
        PeriodOverTime, 
        PeriodAndSplit, 
        PeriodAndSplitOverTime, 
        Split, 
        SplitOverTime, 
        CurrentDates,
        CurrentDatesOverTime,
        All,

        // periods the TELDEDOR user interface downloads its selection data for
        Month,
        Yearly,
        EntireRange = All }

    public enum Reward
    {
        AccountSetup, FirstPurchase, FirstUse, RealPurchase
    }

    public enum Timers { Standard, WithFirstTimers, WithTwoTimersAndUp }
    /// <summary>
    /// The second group continues after TenPlusers (4), so Any is 5 and RepeatSession is 9.
    /// </summary>
    public enum VisitType { Bouncers, OneTimers, TwoTimers, ThreetoNiners, TenPlusers,
        // visit types BatchDownloadDialogPage downloads
        Any, NotBounce, KeyEvent, FirstSession, RepeatSession }

    public enum SortOrder { Descending, Ascending }
    public enum Op { Equals, NotEquals, GreaterThan, LesserThan, GreaterThanOrEqual, LesserThanOrEqual, DoesMatchRegex, DoesNotMatchRegex, DoesContainSubstring, DoesNotContainSubstring,
        /// <summary>
        /// GREATER_THAN equals GreaterThan (2), so Enum.Parse accepts either spelling and both
        /// compare equal.
        /// </summary>
        GREATER_THAN = GreaterThan } // the name UIFilterExtendedDataGridView gives it
    public enum LogOp { And, Or, None }
    /// <summary>
    /// Neutral is declared as NA, so a FilterType of 0 reads as either name.
    /// </summary>
    public enum FilterType { NA, Include, Exclude, IncludeOnly, Neutral = NA }

    /// <summary>
    /// User and Interactive are both 0, OnDemand and Unattended both 1, DataArchive is 2 and Batch
    /// is 3.
    /// </summary>
    public enum GenerationType { User, OnDemand, DataArchive,
        Batch, // RunBatchTestDialogPage
        // the names the TELDEDOR user interface gives the types above
        Interactive = User, Unattended = OnDemand }
    /// <summary>
    /// Xps is 0 and is also the fallback the ReportType getter of ReportRequestFile returns when
    /// its element gives no value.
    /// </summary>
    public enum ReportType { Xps, Xaml, Pdf, Word, PowerPoint, Spreadsheet }
    /// <summary>
    /// None is the fallback of the RequestStatus getter in ReportRequestFile.
    /// </summary>
    public enum RequestStatus { None, Uploaded, Downloaded, Done }

    public enum ScheduleTime
    {
        /// <summary>
        /// Never is 0, so an unset ScheduleTime is Never. The eleven aliases from Off to Monthly
        /// map one-to-one onto the eleven times above.
        /// </summary>
        Never,
        EveryDay,
        EveryWorkDay,
        EveryMonday,
        EveryTuesday,
        EveryWednesday,
        EveryThursday,
        EveryFriday,
        EverySaturday,
        EverySunday,
        FirstDayOfMonth,

        // the names the TELDEDOR user interface (AnalyticsEditor's report scheduler) gives the times above
        Off = Never,
        Daily = EveryDay,
        Weekdays = EveryWorkDay,
        MondayWeekly = EveryMonday,
        TuesdayWeekly = EveryTuesday,
        WednesdayWeekly = EveryWednesday,
        ThursdayWeekly = EveryThursday,
        FridayWeekly = EveryFriday,
        SaturdayWeekly = EverySaturday,
        SundayWeekly = EverySunday,
        Monthly = FirstDayOfMonth
    }

}
