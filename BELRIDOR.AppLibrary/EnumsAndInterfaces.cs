/*
 * Declares shared enums, event delegates and small interfaces for the application library's UI,
 * search index, panes and document import and export. Several enums give a member a second name.
 * In C# that alias is the same number, so code cannot tell the two names apart once a value is
 * stored or switched on.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Documents;
using System.Windows.Forms;
using System;
using System.Diagnostics.Contracts;
using BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Xsl;

namespace BELRIDOR.AppLibrary
{
  /// <summary>
  /// Normal and Standard are both 0, so IndexKeyword is 1.
  /// </summary>
  public enum UIType
  {
    Standard,
    Normal = Standard,
    IndexKeyword,
    Concept,
    Matrix
  }

  public enum StatusPart
  {
    Main,
    Secondary,
    Overall
  }

  public enum IconLabelRelationship
  {
    IconAndLabel,
    Icon,
    Label
  }

  public enum SerializationLoop
  {
    Serialize,
    Unserialize
  }

  public enum PublishMethod
  {
    FTP,
    SubmissionServer
  }

  public enum MatrixControlType
  {

    RadioButton,
    Checkbox,
    TextBox
  }

  /// <summary>
  /// RadioButton, Checkbox and TextBox are 0, 1 and 2 here, as in MatrixControlType, so a cast
  /// between the two enums keeps those three. ListBox (3) and the members after it have no
  /// counterpart there.
  /// </summary>
  public enum QuestionControlType
  {
    RadioButton,
    Checkbox,
    TextBox,
    ListBox,
    ComboBox,
    MatrixRadioButton,
    MatrixCheckbox
  }

  public enum OperateOn
  {
    Text,
    Document,
    Element,
    Paragraph,
    ListItem,
    List,
    TableCell,
    TableRow,
    TableRowGroup,
    TableColumn,
    Table,
    Nothing,
    Unknown
  }

  public enum TransitionList
  {
    Defined,
    Used
  }

  public enum Transition
  {
    Inherit,
    None,
    Push,
    Slide,
    Fade
  }

  /// <summary>
  /// None, Deferred and Mode1 are all 0, the default; InitializeComponent is 1.
  /// </summary>
  public enum InitMode
  {
    None,
    InitializeComponent,
    Deferred = None, // the names the TELDEDOR user interface gives None (the page is set up before Run)
    Mode1 = None,
  }

  public enum SearchType { Stem, NGram1, NGram2, NGram3 };

  public delegate void SearchIndexEventHandler(object sender, SearchIndexEventArgs e);

  public enum SearchIndexChangeType { FilesAdded, FilesChanged, FilesRemoved, FilesCreated, FilesRenamed }

  public enum SearchIndexStatus { Unloaded, FullyLoaded }

  public enum StyleList
  {
    Defined,
    Used
  }

  public enum TablePatternList
  {
    Defined,
    Used
  }

  /// <summary>
  /// TopTab is 2 and LeftTab is 0. ComboBoxStyle, ComboBox, TabStyle and Tabs all equal TopTab, and
  /// Tree and List equal LeftTab, while Wizard (4) and SinglePage (5) stay distinct.
  /// </summary>
  public enum PageSelectorStyle
  {
    LeftTab,
    RightTab,
    TopTab,
    BottomTab,
    Wizard,
    SinglePage,
    // the styles the TELDEDOR user interface names; the page selector draws them as tabs
    ComboBoxStyle = TopTab,
    ComboBox = TopTab,
    TabStyle = TopTab,
    Tabs = TopTab,
    Tree = LeftTab,
    List = LeftTab
  }

  public enum SaveMethod
  {
    Save,
    SaveTo,
    SaveAs
  }

  public enum PaneContainerStyle
  {
    AutoSplitter,
    VerticalSplitter,
    HorizontalSplitter,
    Accordion,
    AutoAccordion,
    Mdi,
    Tab,
    BottomTab,
    LeftTab,
    RightTab,
    Tabbed = Tab
  }

  public enum PaneDockStyle
  {
    PinnedLeft,
    PinnedRight,
    PinnedTop,
    PinnedBottom,
    Left,
    Right,
    Top,
    Bottom,
    Floating,
    Filled,
    Document
  }

  public enum PaneOrientation
  {
    Vertical,
    Horizontal
  }

  public delegate void OperationEventHandler(object sender, OperationEventArgs e);

  public delegate void PrepareDragRoutedEventHandler(object sender, PrepareDragEventRoutedEventArgs e);

  public interface ISelector
  {
    object SelectedValue { get; set; }
  }

  public interface StemmerInterface
  {
    string stemNoCaseTerm(string s);
  }

  /// <summary>
  /// The two strings are fixed inline buffers of 260 and 80 characters. With no StructLayout
  /// attribute, the fields are marshalled in declared order with the default ANSI character set, so
  /// reordering or resizing a field changes the native layout.
  /// </summary>
  public struct SHFILEINFO
  {
    public IntPtr hIcon;
    public int iIcon;
    public uint dwAttributes;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string szDisplayName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
    public string szTypeName;
  }

  public interface IXamlImporter
  {
    XamlPageFile Import(IUrl target);
  }

  public interface IXamlConverter
  {
    void Save(FlowDocument doc, IUrl target);
  }
}
