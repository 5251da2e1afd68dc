/*
 * Declares shared enumerations and three console-facing interfaces. Nothing here has behaviour, so
 * what a value means is decided by the code that switches on it. Many enums give an existing value
 * a second name. In C# such an alias is the same number, so either name parses to one value and a
 * switch cannot tell them apart. Members without an explicit value count on from the one before,
 * so the order of members fixes each number.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.IO.Packaging;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Security;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.XPath;


namespace BELRIDOR.FoundationLibrary
{
  /// <summary>
  /// Help through DocSet4MobileEmulator are 0 to 9, and the aliases reuse 0 to 8.
  /// DocSet4MobileEmulator is therefore the only member with no second name, and
  /// DocSetType.XamlHelp == DocSetType.Help is true.
  /// </summary>
  public enum DocSetType : int { Help, Survey, Survey4Mobile, Quiz, Ballot, Help4Mobile, DocSet, DocSet4Mobile, Slideshow, DocSet4MobileEmulator,
    // the names the doc set compiler (BELRIDOR.DocSetLibrary, TargetType.GetDocSetType) uses for the same types
    XamlHelp = Help, SilverlightSurvey = Survey, SilverlightSurvey4Mobile = Survey4Mobile, SilverlightSurveyQuiz = Quiz, SilverlightSurveyBallot = Ballot,
    SilverlightHelp4Mobile = Help4Mobile, SilverlightDocSet = DocSet, SilverlightDocSet4Mobile = DocSet4Mobile, SilverlightSlideshow = Slideshow }

  /// <summary>
  /// Forms is 0 and the plain list runs to WebAnalyticsDemo at 41. The four aliases at the end
  /// reuse 1, 15, 17 and 16. A member added after them without a value would continue from the last
  /// alias, so one placed after RalrarexHelpStats would get 17 and collide with GAStudio.
  /// </summary>
  public enum Brand : int
  {
    Forms, 
    HelpBrowser ,
    XamlHelpStudio ,
    Xaml4Word ,
    Droid4Word ,
    SurveyStudio ,
    QuizStudio ,
    BallotStudio ,
    Twister ,
    SubmissionServer ,
    ExceptionServer ,
    LicenseKeyManager ,
    Analytics ,
    Analytics4Edu ,
    Analytics4Enterprise ,
    Statistics ,
    HelpStats ,
    GAStudio ,
    TrackingServer ,
    Installer ,
    PhoneTeldedor ,
    PhoneWebStats ,
    PhoneAppStats ,
    PhoneHelpStats ,
    AppAnalysis,
    TeldedorReporting,
    Orange,
    Education,
    SyncEngine,
    VisualBallot,
    BallotMaker,
    SurveyMaker,
    VisencalSurvey,
    Lineverlight,
    Quiz,
    Survey,
    Ballot,
    // the web-analysis brands the TELDEDOR user interface (BELRIDOR.WebAnalyticsUILibrary) names
    Garsano,
    Quadetro_Web_Analytics,
    Quadetro_Melnofen_Web_Analytics,
    Quadetro_OnDemand_Analytics,
    WebAnalyticsDemo,
    NorreVel = HelpBrowser, // the Doc Viewer is NorreVel's help browser
    RalrarexStatistics = Statistics, // the names the TELDEDOR user interface gives these brands
    RalrarexGAStudio = GAStudio,
    RalrarexHelpStats = HelpStats
  }

  /// <summary>
  /// None is 3, not 0, so default(Manufacturer) is NorreVel rather than None.
  /// </summary>
  public enum Manufacturer : int
  {
    NorreVel,
    ValriRex,
    LorroNor,
    None,
    JallatoMedia,
    WebAnalysis,
    RallaLio,
    NorreVelMedia
  }

  /// <summary>
  /// Archive has the same value as ReleaseBuild (5), and Public the same as Release (4), so
  /// Enum.ToString on these values may print either name.
  /// </summary>
  public enum ReleaseStatus {Alpha, Beta, Final, Debug, Release, ReleaseBuild,
    Archive = ReleaseBuild, Public = Release}; // the names the TELDEDOR user interface gives the released builds

  /// <summary>
  /// Invalid is 0, so an unset LicenseKeyStatus reads as Invalid.
  /// </summary>
  public enum LicenseKeyStatus { Invalid, Valid, InTrial, TrialExpired, Expired};

  public enum HelpLayout { Standard, Phone, PhonePanorama, PhonePivot }

  public enum AndroidHelpLayout { Tabs, ToggleButtons, ImageButtons }

  public enum EnvironmentType { Production, Staging, Development };

  /// <summary>
  /// Normal is 0 like Windows, and None sits at 7, so default(ApplicationType) is Windows, not
  /// None.
  /// </summary>
  public enum ApplicationType { Windows, Console, OfficeAddIn, Silverlight, Phone, Azure, Web, None, Normal = Windows }

  public enum DeleteOldAction { Delete, Skip, BackupAndDelete };

  public enum ReadOnlyAction { MakeWritable, Skip, Throw, Clear = MakeWritable };

  public enum FolderCopy { SkipEmpty, CopyEmpty, IncludeHidden };

  public enum PostCopyAction { None, MakeWritable, MakeReadOnly }

  public enum FileCopy
  {
    CopyAll,
    CopyNewAndChanged,
    CopyNew,
    CopyChanged,
    Destination = CopyAll
  }

  public enum Depth { Shallow, Deep }

  /// <summary>
  /// Recurse equals Deep (1). Depth has the same names and numbers, but it is a separate type, so
  /// using one where the other is expected needs a cast.
  /// </summary>
  public enum FileTreeOperation { Shallow, Deep, Recurse = Deep };

  public enum ListEnd : int { Head, Tail };

  public enum SubmitStatus { Pending, Submitted, NotInvited, Expired };

  public enum InsertTarget { Before, After, AfterHead, BeforeTail };

  public enum HiddenAttributeOperation { Include, Exclude };

  /// <summary>
  /// The base methods run from Newlines at 0 to TrimTokens at 41 and must stay below 0x10000, so
  /// the modifiers never overlap them. For example, Comma | NoTrim is 9 + 0x20000 = 131081, and
  /// masking with 0xFFFF gives back 9. Because Newlines is 0, NoQuotes alone is the same value as
  /// Newlines | NoQuotes. Without a [Flags] attribute, ToString on a combination prints a number.
  /// </summary>
  public enum StringParseMethod
  {
    Newlines, NewlinesAllowEmpty, None, Space, SemiColon, EscapedSemiColon,
    EqualSign, EscapedEqualSign, Ampersand, Comma, CSV, Dot, Path, FileSystemPath,
    UrlPath, EscapedAmpersand, EscapedComma, Pipe, EscapedPipe, EscapedPipeAllowEmpty, Colon,
    Hyphen, Underline, Tabs, IndexKeywordList, IndexKeyword, WhiteSpace, WhiteSpaceAllowStrings, UrlQuery,
    QueryString, CommaSeparated, SplitOnCommaQuoted, SplitOnLines, SemicolonStrict, Legible,
    Column, ExtensionsFilter, UnescapedCSharp, NewLineSeparated, SimpleSplit, UseSubstringsDiscardEmptyEntries, TrimTokens,

    // Modifiers, combined with | with one of the methods above.
    NoQuotes = 0x10000, NoTrim = 0x20000
  }

  public enum RegistryMode : int { Writable, ReadOnly, System }

  /// <summary>
  /// The values start at 1, so default(Store) is 0, which names no member.
  /// </summary>
  public enum Store { MachineStore = 1, UserStore = 2, }

  public enum PageTransition
  {
    None,
    Roll,
    Turnstile,
    Rotate90,
    Rotate180,
    SlideVertical,
    SlideHorizontal,
    Swivel,
    SwivelFullscreen
  }

  public enum EndMode
  {
    Cancel,
    Commit
  }

  public enum Unit
  {
    Null,
    Inherit,
    Auto,
    Token,
    Percent,
    Number,
    Star,
    TWIPS,
    EMU,
    PT,
    PX,
    MM,
    CM,
    IN,
    PC,
    DD,
    CC,
    EX,
    EM,
    DEG,
    GRAD,
    RAD,
    S,
    MS,
    HZ,
    KHZ
  }

  public enum Reminder { OnLaunch, InOneDay, InOneWeek, InTwoWeeks, InOneMonth, Never };

  public enum FindMode { Find, Replace, FindInFiles }

  public enum FindOption { Text, RegularExpression, Wildcards }

  /// <summary>
  /// Has access to Dispatcher and control over a progressbar
  /// </summary>
  public interface IConsoleProgressBar
  {
    /// <summary>
    /// WPF objects may only be touched on their dispatcher's thread, so a caller on another thread
    /// can marshal its progress calls through this Dispatcher's Invoke or BeginInvoke.
    /// </summary>
    Dispatcher Dispatcher { get; }

    /// <summary>
    /// Each of the three bars (overall, main, secondary) has an Inc form that moves by the delta d
    /// and a Set form that takes an absolute v together with its maximum max.
    /// </summary>
    void IncOverallProgress(int d);

    void SetOverallProgress(int v, int max);

    void IncProgress(int d);

    void SetProgress(int v, int max);

    void IncSecondaryProgress(int d);

    void SetSecondaryProgress(int v, int max);
  }

  /// <summary>
  /// Has access to Dispatcher and control over a statusbar
  /// </summary>
  public interface IConsoleStatusBar
  {
    /// <summary>
    /// Each of the three levels has Set plus a Push/Pop pair. Pop takes no argument, so which
    /// message it removes is decided by the implementation, not by the caller.
    /// </summary>
    Dispatcher Dispatcher { get; }

    void SetOverallStatus(string message);
    void PushOverallStatus(string message);
    void PopOverallStatus();

    void SetStatus(string message);
    void PushStatus(string message);
    void PopStatus();

    void SetSecondaryStatus(string message);
    void PushSecondaryStatus(string message);
    void PopSecondaryStatus();
  }

  public interface IConsoleText
  {
    /// <summary>
    /// Text is routed by the tab string. IndentText shifts that tab's indent by dc, which the
    /// signature allows to be negative.
    /// </summary>
    void AddText(string tab, LogEntry entry);

    void ClearText(string tab);

    void IndentText(string tab, int dc);
  }
}
