using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps.Serialization;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Security.Permissions;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Ionic.Zip;
using System.Windows.Interop;
using System.Diagnostics.CodeAnalysis;
using BELRIDOR.FoundationLibrary;
using System.Linq.Expressions;
using System.Xml;

namespace BELRIDOR.AppLibrary
  {
  // This source file contains all the singleton panes that declare classes derived from BELRIDOR.AppLibrary.Pane.

  #region Start Page Pane
  /// <summary>
  /// The start page of the application. It shows the getting started commands, the recent
  /// files or projects and the news feeds of the company and of the application.
  /// </summary>
  public class StartPagePane : Pane
    {
    #region Constructor & Destructor
    /// <summary>
    /// Constructor that registers this pane as the one that will manage a program operation called StartPage.
    /// </summary>
    public StartPagePane()
      {
      Name = PaneNames.StartPagePaneName;
      DesiredDock = PaneDockStyle.Document;
      Title = "Start Page";
      ContextHelpId = "StartPage_Window";
      EnableAutoFocus = false;
      EnableHeaderWhenTab = false;
      EnablePartOfCloseAll = false;
      }
    #endregion

    #region Receiving commands
    /// <summary>A command is being sent. Determine if and how this pane handles it.</summary>
    /// <param name="cc">CommandContext for the command being sent</param>
    /// <returns>Return True if the command was handled</returns>
    public override bool OnCommand(CommandContext cc)
      {
      // Runs on every update pass; LoadRecent returns at once unless the recent collection object
      // changed. There is no return here, so the command still reaches the checks below.
      if (cc.InUpdate)
        LoadRecent();
      if (cc.Command is ViewRefreshCommand)
        return OnViewRefreshCommand(cc);
      return base.OnCommand(cc);
      }
    #endregion

    protected override void SelectPrimary1()
      {
      // RecentPod exists only when RootEditor was set at content creation; its body is focused
      // before the base selection runs.
      if (RecentPod.BodyContent != null)
        RecentPod.BodyContent.Focus();
      base.SelectPrimary1();
      }

    protected override void RefreshPane()
      {
      // Both feeds are requested again; a feed whose Last-Modified is not newer than the last
      // download yields no stream and keeps its current viewer.
      DownloadApplicationNews();
      DownloadCompanyNews();
      }

    protected override void InitializeComponent1()
      {
      base.InitializeComponent1();
      EnableToolBar = false;

      }
    /// <summary>Construct the Start page</summary>
    /// <returns>System.Windows.UIElement</returns>
    protected override UIElement CreateContentControl()
      {
      var content = new ScrollViewer();
      content.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

      // DockPanel fills its last child: head docks top, the left column docks left, and
      // ApplicationNewsPod, added last, takes the remaining space.
      var container = new DockPanel();
      content.Content = container;
      var head = new CompanyHeader();
      container.Children.Add(head);
      DockPanel.SetDock(head, System.Windows.Controls.Dock.Top);

      var left = new Grid();
      DockPanel.SetDock(left, System.Windows.Controls.Dock.Left);
      left.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
      container.Children.Add(left);

      // Without a RootEditor the getting started and recent pods are never created and stay null;
      // the company news pod is always built.
      if (RootEditor != null)
        {
        GettingStartedPod = new Pod();
        GettingStartedPod.Header = "Getting Started";
        // MaxWidth equal to MinWidth pins the pod to its minimum width, so only the news pod on
        // the right grows.
        GettingStartedPod.MaxWidth = GettingStartedPod.MinWidth;
        left.AddRow(GettingStartedPod);

        RecentPod = new Pod();
        RecentPod.MaxWidth = RecentPod.MinWidth;

        if (RootEditor.EnableProjects)
          RecentPod.Header = "Recent Projects";
        else
          RecentPod.Header = "Recent Files";

        left.AddRow(RecentPod);
        }


      CompanyNewsPod = new Pod();
      CompanyNewsPod.AddBottomMargin(Pod.DefaultMargin);
      CompanyNewsPod.Header = GlobalVariables.CompanyShort + " Headlines";
      CompanyNewsPod.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
      CompanyNewsPod.MaxWidth = CompanyNewsPod.MinWidth;
      left.AddRow(CompanyNewsPod);


      ApplicationNewsPod = new Pod();
      ApplicationNewsPod.Margin = new Thickness(Pod.DefaultMargin);
      ApplicationNewsPod.Header = GlobalVariables.ProgramShortTitle + " News";
      ApplicationNewsPod.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
      container.Children.Add(ApplicationNewsPod);
      
      return content;
      }

    #region Application News Pod

    private DateTime LastApplicationNewsDownload { get; set; }

    private FlowDocument ApplicationNewsDocument { get; set; }

    private MemoryStream ApplicationNewsStream { get; set; }

    private Exception ApplicationNewsException { get; set; }

    private BackgroundWorker ApplicationDownloadWorker { get; set; }


    private void DownloadApplicationNews()
      {
      // With no address, show a note and start no worker.
      if (CustomApplication.Current.ApplicationNewsDocumentAddress == null)
        {
        ApplicationNewsPod.NoteContainer.NoteText = "Oops, this software does not have a news feed";
        ApplicationNewsPod.NoteContainer.ShowNote = true;
        return;
        }

      String waitingLab = "Downloading".Ellipses();
      ApplicationNewsPod.NoteContainer.ShowNote = true;
      ApplicationNewsPod.NoteContainer.NoteText = waitingLab;

      // A fresh worker per call. DoWork runs off the UI thread and hands back its result through
      // ApplicationNewsStream and ApplicationNewsException rather than e.Result.
      // RunWorkerCompleted is raised on the starting thread's context, where the pod can be
      // updated.
      ApplicationDownloadWorker = new BackgroundWorker();
      ApplicationDownloadWorker.DoWork += new DoWorkEventHandler(OnDownloadApplicationNews);
      ApplicationDownloadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnDownloadApplicationNewsCompleted);
      ApplicationDownloadWorker.RunWorkerAsync();
      }

    void OnDownloadApplicationNewsCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
      // Set by the worker. A name resolution failure is taken as being offline and shown as a
      // short note; anything else is shown as the full exception.
      if (ApplicationNewsException != null)
        {
        var webEx = ApplicationNewsException as WebException;
        if (webEx != null && webEx.Status == WebExceptionStatus.NameResolutionFailure)
          {
          ApplicationNewsPod.NoteContainer.ShowNote = true;
          ApplicationNewsPod.NoteContainer.NoteText = "You are not connected to the Internet".Paren();
          }
        else
          ApplicationNewsPod.NoteContainer.ShowException("When downloading the news document".Colon(), ApplicationNewsException);
        return;
        }

      // Maybe we did a download but the server said 
      // that we already have the latest version
      if (ApplicationNewsStream == null)
        {
        ApplicationNewsPod.NoteContainer.ShowNote = false;
        return;
        }

      try
        {
        var document = LoadNewsDocument(ApplicationNewsStream);
        // LoadNewsDocument returns whatever root the XAML has. A FlowDocument is used as is, a
        // Page gives up its FlowDocument content, and any other root leaves
        // ApplicationNewsDocument unchanged.
        if (document is FlowDocument)
          ApplicationNewsDocument = document as FlowDocument;
        else if (document is Page)
          {
          var page = document as Page;
          var flow = page.Content as FlowDocument;
          // Detaches the document from the page first, since an element can have only one logical
          // parent and the viewer takes it next.
          page.Content = null;
          ApplicationNewsDocument = flow;
          }

        FlowDocumentScrollViewer viewer = new FlowDocumentScrollViewer();
        viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        viewer.Document = ApplicationNewsDocument;

        // Capping the viewer's MaxWidth at the container's actual width stops it widening to the
        // document's width, so content wraps or scrolls inside the pod.
        var binding = new Binding("ActualWidth") { Source = ApplicationNewsPod.NoteContainer, Mode = BindingMode.OneWay };
        viewer.SetBinding(FrameworkElement.MaxWidthProperty, binding);
        ApplicationNewsPod.NoteContainer.Container = viewer;
        }
      catch (Exception exc)
        {
        // Failures from the XML check, the XAML parser or the viewer end here; the notice stays up
        // with the exception.
        ApplicationNewsPod.NoteContainer.ShowException("When parsing downloaded news document".Colon(), exc);
        return;
        }
      // Show no notice, it is working!
      ApplicationNewsPod.NoteContainer.ShowNote = false;
      }

    void OnDownloadApplicationNews(object sender, DoWorkEventArgs e)
      {
      // Cleared first so the completed handler sees only this run's outcome; a run that finds
      // nothing new leaves both null.
      ApplicationNewsException = null;
      ApplicationNewsStream = null;
      string url = WebServiceAddresses.OnUpdateServer(CustomApplication.Current.ApplicationNewsDocumentAddress);

      try
        {
        var request = WebRequest.Create(url);
        using (WebResponse response = request.GetResponse())
          {
          String dt = response.Headers[HttpResponseHeader.LastModified];
          // The MinValue default is never greater than the stored time, which itself starts at
          // MinValue, so a date that yields it downloads nothing.
          var remoteDate = dt.GetDateTimeValue(DateTime.MinValue);
          // Has it changed?
          if (remoteDate > LastApplicationNewsDownload)
            {
            Stream stream = response.GetResponseStream();
            ApplicationNewsStream = new MemoryStream();
            // The body is buffered in memory so it outlives the response, and Position goes back
            // to 0 for parsing. The stored time advances only after the copy succeeds.
            FileSystem.CopyToStream(stream, ApplicationNewsStream);
            ApplicationNewsStream.Position = 0;
            LastApplicationNewsDownload = remoteDate;
            }
          }
        }
      catch (Exception exc)
        {
        ApplicationNewsException = exc;
        }
      }
    #endregion

    /// <summary>
    /// The recent list and commands fill their pods before the downloads start; the downloads
    /// finish later on their own.
    /// </summary>
    protected override void OnPaneLoadedAndDocked1()
      {
      LoadRecent();

      LoadCommands();

      DownloadApplicationNews();

      DownloadCompanyNews();
      }

    void LoadCommands()
      {
      // Fills the pod once; later load or dock calls keep the existing list.
      if (GettingStartedPod.BodyContent != null)
        return;
      ListBox list = new ListBox();
      list.Background = Brushes.Transparent;
      list.BorderThickness = new Thickness(0);
      GettingStartedPod.BodyContent = list;

      RootPane.InitializeStartPage(list);
      }
    RecentFilesCollection LastRecent { get; set; }
    Pod RecentPod { get; set; }
    Pod GettingStartedPod { get; set; }
    Pod ApplicationNewsPod { get; set; }
    Pod CompanyNewsPod { get; set; }

    void LoadRecent()
      {
      // With projects enabled, recent projects replace recent files.
      var recent = RootEditor.RecentFiles;
      if (RootEditor.EnableProjects)
        recent = RootEditor.RecentProjects;
      // Compares references only: a different collection object rebuilds the list, and the same
      // object is skipped whatever its items.
      if (recent == LastRecent)
        return;
      LastRecent = recent;
      // An empty collection shows a placeholder text instead of an empty list.
      if (LastRecent.Count == 0)
        {
        var tb = new TextBlock();
        tb.Inlines.SetFormat("there are no recent files".Paren(), null);
        tb.Margin = new Thickness(8);
        RecentPod.BodyContent = tb;
        return;
        }
      ListBox list = new ListBox();
      list.Background = Brushes.Transparent;
      list.BorderThickness = new Thickness(0);
      RecentPod.BodyContent = list;
      foreach (var item in LastRecent)
        {
        var url = item;
        FileOpenRecentCommand cc = new FileOpenRecentCommand(url);
        cc.AddTo(list, this);
        }
      }





    /// <summary>
    /// Same flow as DownloadApplicationNews, for the company feed.
    /// </summary>
    void DownloadCompanyNews()
      {

      String waitingLab = "Downloading".Ellipses();
      CompanyNewsPod.NoteContainer.ShowNote = true;
      CompanyNewsPod.NoteContainer.NoteText = waitingLab;

      CompanyDownloadWorker = new BackgroundWorker();
      CompanyDownloadWorker.DoWork += new DoWorkEventHandler(OnDownloadCompanyNews);
      CompanyDownloadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnDownloadCompanyNewsCompleted);
      CompanyDownloadWorker.RunWorkerAsync();
      }

    void OnDownloadCompanyNewsCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
      // Same handling as the application news result, with company wording.
      if (CompanyNewsException != null)
        {
        var webEx = CompanyNewsException as WebException;
        if (webEx != null && webEx.Status == WebExceptionStatus.NameResolutionFailure)
          {
          CompanyNewsPod.NoteContainer.ShowNote = true;
          CompanyNewsPod.NoteContainer.NoteText = "No Internet connection".Paren();
          }
        else
          CompanyNewsPod.NoteContainer.ShowException("When downloading the company news document".Colon(), CompanyNewsException);
        return;
        }

      // Maybe we did a download but the server said 
      // that we already have the latest version
      if (CompanyNewsStream == null)
        {
        CompanyNewsPod.NoteContainer.ShowNote = false;
        return;
        }

      try
        {
        var document = LoadNewsDocument(CompanyNewsStream);
        if (document is FlowDocument)
          CompanyNewsDocument = document as FlowDocument;
        else if (document is Page)
          {
          var page = document as Page;
          var flow = page.Content as FlowDocument;
          page.Content = null;
          CompanyNewsDocument = flow;
          }

        FlowDocumentScrollViewer viewer = new FlowDocumentScrollViewer();
        viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        viewer.Document = CompanyNewsDocument;

        var binding = new Binding("ActualWidth") { Source = CompanyNewsPod.NoteContainer, Mode = BindingMode.OneWay };
        viewer.SetBinding(FrameworkElement.MaxWidthProperty, binding);
        CompanyNewsPod.NoteContainer.Container = viewer;
        }
      catch (Exception exc)
        {
        CompanyNewsPod.NoteContainer.ShowException("When parsing downloaded company news document".Colon(), exc);
        return;
        }
      // Show no notice, it is working!
      CompanyNewsPod.NoteContainer.ShowNote = false;
      }

    
    
    /// <summary>
    /// Checks the XML against a list of allowed WPF types and markup extensions before handing it
    /// to XamlReader. Any element or attribute outside that list throws InvalidDataException, which
    /// the callers show in the pod.
    /// </summary>
    private static object LoadNewsDocument(MemoryStream stream)
      {
      const string presentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
      var xml = new XmlDocument();
      // No resolver and DTDs prohibited: a document with a DTD fails to load. CloseInput false
      // keeps the stream open for the second read below.
      xml.XmlResolver = null;
      using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, CloseInput = false }))
        xml.Load(reader);
      foreach (XmlElement element in xml.SelectNodes("//*"))
        {
        // Property elements are checked by their owning type, so "Paragraph.Inlines" gives
        // "Paragraph".
        var typeName = element.LocalName.Split('.')[0];
        // Searched under four namespaces in the assemblies holding FlowDocument and Brush; the
        // first type found wins, and finding none means rejection.
        var type = new[] { "System.Windows.", "System.Windows.Documents.", "System.Windows.Controls.", "System.Windows.Media." }
          .SelectMany(ns => new[] { typeof(FlowDocument).Assembly.GetType(ns + typeName), typeof(Brush).Assembly.GetType(ns + typeName) })
          .FirstOrDefault(t => t != null);
        // Only elements in the WPF presentation XAML namespace pass, so x: elements and other
        // namespaces are rejected. The allowed types are FrameworkContentElement subclasses,
        // Freezables, Page, Image, Style and Setter.
        if (element.NamespaceURI != presentationNs || type == null
            || !(typeof(FrameworkContentElement).IsAssignableFrom(type) || type == typeof(Page) || type == typeof(System.Windows.Controls.Image)
                 || type == typeof(System.Windows.Style) || type == typeof(System.Windows.Setter) || typeof(Freezable).IsAssignableFrom(type)))
          throw new InvalidDataException("Unsupported element in news document: " + element.Name);
        foreach (XmlAttribute attribute in element.Attributes)
          {
          // Trimmed so leading whitespace cannot hide the opening brace.
          var value = attribute.Value.Trim();
          // A leading brace marks a markup extension; only the "{}" escape, {x:Null}, {x:Type},
          // StaticResource and DynamicResource pass. Values without a leading brace are not
          // checked further.
          if (value.StartsWith("{") && !value.StartsWith("{}") && value != "{x:Null}" && !value.StartsWith("{x:Type ")
              && !value.StartsWith("{StaticResource ") && !value.StartsWith("{DynamicResource "))
            throw new InvalidDataException("Unsupported attribute value in news document: " + attribute.Name);
          }
        }
      // XmlDocument consumed the stream; rewinding lets XamlReader parse the same bytes that were
      // checked.
      stream.Position = 0;
      return XamlReader.Load(stream);
      }

    DateTime LastCompanyNewsDownload { get; set; }

    FlowDocument CompanyNewsDocument { get; set; }

    MemoryStream CompanyNewsStream { get; set; }

    Exception CompanyNewsException { get; set; }

    BackgroundWorker CompanyDownloadWorker { get; set; }

    void OnDownloadCompanyNews(object sender, DoWorkEventArgs e)
      {
      CompanyNewsException = null;
      CompanyNewsStream = null;
      string url = WebServiceAddresses.OnUpdateServer(CustomApplication.Current.CompanyNewsDocument);

      try
        {
        var request = WebRequest.Create(url);
        using (WebResponse response = request.GetResponse())
          {
          String dt = response.Headers[HttpResponseHeader.LastModified];
          var remoteDate = dt.GetDateTimeValue(DateTime.MinValue);
          // Has it changed?
          if (remoteDate > LastCompanyNewsDownload)
            {
            Stream stream = response.GetResponseStream();
            CompanyNewsStream = new MemoryStream();
            FileSystem.CopyToStream(stream, CompanyNewsStream);
            CompanyNewsStream.Position = 0;
            LastCompanyNewsDownload = remoteDate;
            }
          }
        }
      catch (Exception exc)
        {
        CompanyNewsException = exc;
        }
      }
    }
  #endregion

  #region Undo History Pane
  /// <summary>Pane that shows the undo and redo history of the active editor</summary>
  public class ChangeHistoryPane : Pane
    {
    #region Public Variables
    /// <summary>The page that lists the actions that can be undone</summary>
    public ChangeHistoryDialogPage UndoPage;
    /// <summary>The page that lists the actions that can be redone</summary>
    public ChangeHistoryDialogPage RedoPage;
    #endregion
    
    #region Receiving commands
    /// <summary>A command is being sent. Determine if and how this pane handles it.</summary>
    /// <param name="cc">CommandContext for the command being sent</param>
    /// <returns>Return True if a background or foreground process was established</returns>
    public override bool OnCommand(CommandContext cc)
      {
      // The two sequence commands act on this pane's selected rows; everything else goes to the
      // base.
      if (cc.Command is EditUndoSequenceCommand)
        return OnEditUndoSequenceCommand(cc);
      if (cc.Command is EditRedoSequenceCommand)
        return OnEditRedoSequenceCommand(cc);
      return base.OnCommand(cc);
      }
    #endregion

    #region Constructor & Destructor
    /// <summary>Default constructor</summary>
    public ChangeHistoryPane()
      {
      DesiredDock = PaneDockStyle.Right;
      Title = "Change History";
      Name = PaneNames.ChangeHistoryPaneName;
      ContextHelpId = "ChangeHistory_Window";
      EnableAutoFocus = false;
      EnablePageSelector = true;
      EnableToolBar = true;
      }
    #endregion

    #region Pane initialization
    /// <summary>Called once to initialize all the Wpf controls owned by this pane.</summary>
    protected override void InitializeComponent1()
      {
      base.InitializeComponent1();
      }

    /// <summary>
    /// Create the pages in the page selector control at the bottom of the pane.
    /// </summary>
    protected override void InitializePageSelector(PageSelector selector)
      {
      // Created here rather than in the constructor. The sequence handlers dereference these
      // pages, so the page selector must be initialized before they run.
      UndoPage = new ChangeHistoryDialogPage(ChangeHistoryDialogPage.Mode.Undo);
      RedoPage = new ChangeHistoryDialogPage(ChangeHistoryDialogPage.Mode.Redo);
      selector.AddPage(UndoPage);
      selector.AddPage(RedoPage);
      selector.SelectorStyle = PageSelectorStyle.BottomTab;
      }

    /// <summary>
    /// Create the command buttons on this panes tool bar
    /// </summary>
    protected override void InitializeToolBar(CustomToolBar item)
      {
      (new EditUndoSequenceCommand()).AddTo(item, this);
      (new EditRedoSequenceCommand()).AddTo(item, this);
      }
    #endregion


    #region Refresh Override

    /// <summary>
    /// This implementation simply calls the base class implementation.
    /// </summary>
    protected override void CheckRefreshStatus()
      {
      base.CheckRefreshStatus();
      }
    #endregion


    #region Operation Handlers
    /// <summary>Redo handler</summary>
    protected bool OnEditRedoSequenceCommand(CommandContext cc)
      {
      // Count covers everything up to the furthest selected row: a max index of 2 gives 3 actions.
      // A result below 0 leaves the command disabled.
      int count = RedoPage.Content.GetMaxSelectedIndex() + 1;
      if (cc.InUpdate)
        {
        cc.IsEnabled = count > 0;
        // Visible only while the redo tab is selected, so the toolbar shows one of the two buttons
        // at a time.
        cc.IsVisible = RedoPage == PageSelector.SelectedPage;
        if (cc.IsEnabled)
          cc.NewTitle = "Redo {0} action(s)".Fmt(count);
        else
          cc.NewTitle = cc.Command.Text;
        return true;
        }
      // Acts on Editor.ActiveEditor, not on any editor tied to this pane.
      Editor.ActiveEditor.OperationManager.Redo(count);
      return true;
      }

    /// <summary>Undo handler</summary>
    protected bool OnEditUndoSequenceCommand(CommandContext cc)
      {
      int count = UndoPage.Content.GetMaxSelectedIndex() + 1;
      if (cc.InUpdate)
        {
        cc.IsEnabled = count > 0;
        cc.IsVisible = UndoPage == PageSelector.SelectedPage;
        if(cc.IsEnabled)
          cc.NewTitle = "Undo {0} action(s)".Fmt(count);
        else
          cc.NewTitle = cc.Command.Text;
        return true;
        }
      Editor.ActiveEditor.OperationManager.Undo(count);
      return true;
      }
    #endregion
    }
  #endregion

  #region Responder Controller

  /// <summary>
  /// This class serves as the foundation for a host of objects that would benefit from
  /// the ability to process commands, get the status of commands, manage modal dialogs,
  /// show messages to the user, show warnings and exception dialogs, etc.
  /// 
  /// Follow the bouncing ball a ResponderController has a UIElement owner and this object
  /// is commonly referred to as the owner. Given the owner, this object can go find the
  /// Window that is the top most container of the owning UIElement. It can also find
  /// whatever user interface display that is associated to the underlying object model.
  /// 
  /// Responder Controllers are designed to be used in a heirarchical manner. Commands
  /// are sent to the first resonder. If the first responder answers no to the command,
  /// the command is sent to the next responder. This process continues until the command
  /// is handled by some object.
  /// 
  /// The chain of command always starts with the focus element. It proceeds to the next
  /// logical responder in the heirarchy. If the focus element does not know how to
  /// process the command, the command goes next to the pane/page the focus element
  /// resides within and then to the editor that pane/page happens to contain. Next, the
  /// document, the application and finally the window.
  /// 
  /// The last logical responder is a few elements to the window.
  /// 
  ///   window > editor > document > application > editor > data set
  ///
  ///  window > pane(s) > editor(s) > document(s) > application > window 
  /// </summary>
  public class ResponderController : FrameworkElement, IResponderController, ICommandResponder
    {
    /// <summary>
    /// This allows the object build the structure of the ResponderController to know the
    /// owner of the ResponderController.
    /// </summary>
    public UIElement Owner { get; private set; }

    /// <summary>
    /// If the Owner is a IResponderController, this ResponderController can pass along
    /// events that it doesn't process itself (for example: asking for a server send).
    /// </summary>
    public IResponderController ResponderOwner { get { return Owner as IResponderController; } }

    /// <summary>
    /// The window that contains the Owner
    /// </summary>
    public CustomWindow CustomWindow { get { return Window as CustomWindow; } }

    /// <summary>
    /// The window that contains the Owner, or the window of the owning ResponderController.
    /// </summary>
    public Window Window
      {
      get
        {
        Window window = null;
        // GetWindow returns null when Owner is not in a window's tree. An Owner that is itself a
        // ResponderController then supplies its own Window, recursively up the chain.
        if (Owner != null)
          window = System.Windows.Window.GetWindow(Owner);
        // this code was here to support the DrawingController, but PaneController has been changed to work
        // in a more similar fashion without risk
        if (window == null && Owner is ResponderController)
          window = (Owner as ResponderController).Window;
        return window;
        }
      }

    /// <summary>
    /// Determine the MDI editor that can act as the MDI parent editor for this child
    /// responder controller.
    /// </summary>
    public MdiEditor MdiEditor 
      { 
      get 
        {
        // Owner is cast to FrameworkElement, so a UIElement owner of another kind makes this throw
        // InvalidCastException. A miss falls back to the owning controller's lookup.
        MdiEditor mdiEditor = ((FrameworkElement)Owner).FindMdiEditor();
        if (mdiEditor == null && Owner is ResponderController)
          mdiEditor = (Owner as ResponderController).FindMdiEditor();
        return mdiEditor;
        }
      }

    /// <summary>
    /// Convenient shortcut to the Mdi Parent which defines a user messenger property
    /// for this Mdi tree.
    /// </summary>
    public UserMessenger UM { get { return UserMessenger.Get(Window); } }


    /// <summary>
    /// Consructor that remembers the Owner.
    /// </summary>
    /// <param name="owner">our owner</param>
    public ResponderController(UIElement owner)
      {
      // Owner is set only here; the private setter keeps it fixed for the controller's life.
      Owner = owner;
      }

    #region Subclass Overrides

    #region Abstract Command Interface
    /// <summary>
    /// When a command is send to this object, it is possible that nothing is available
    /// to process the command. Therefore on a command by command basis the command
    /// may or may not be handled by this object. If it is not then it will get passed
    /// along to the OnCommand which allows the controller to handle it as a ioslarted
    /// function that does not get a chance to learn about other commands.
    /// </summary>
    public virtual bool OnCommand(CommandContext cc) { return false; }

    /// <summary>
    /// This method does nothing but return the same object. It is assumed that any object
    /// that has subordinates will or should change this function.
    /// 
    /// This function is used by commands as it traverses the chain of command responders.
    /// Here is the problem that this tries to solve. You may have cascaded editors or
    /// panes. At the time the command is being processed, some other control may have
    /// focus. You can have a ribbon for the parent editor/pane and the child editor/pane
    /// will actually have focus. Where does the command start? With the focus element. The
    /// first responder then (with this system) would be determined by the focus element
    /// and a sequence call to GetFirstReponsive.
    /// </summary>
    public virtual object GetFirstResponder() { return this; }
    #endregion

    #region Exec Context
    /// <summary>
    /// For many programs, the current exec context can be shared among many document and
    /// other points of focus. However, in an MDI window, there might be more than one
    /// active thing where each need to track its own exec context. QueryCommand, for
    /// example, might kick off an exec from an editor that needs the exec context for the
    /// command operation. Each editor will want to maintain its own.
    /// 
    /// (Update 8/4/15) Note that this exec context applies to a background worker
    /// irrespective of whether that background worker is a pane exec or an editor exec
    /// or not.
    /// </summary>
    protected ExecContext _mExecContext;
    /// <summary>
    /// Property interface to _mExecContext
    /// </summary>
    public virtual ExecContext ExecContext
      {
      get { return _mExecContext; }
      set { _mExecContext = value; }
      }

    public Exception LastException
      {
      // With no ExecContext the getter gives null and the setter drops the value.
      get 
        {
        if (ExecContext == null)
          return null;
        return ExecContext.LastException; 
        }
      set { if (ExecContext != null) ExecContext.LastException = value; }
      }

    public string LastExceptionString
      {
      get 
        {
        if (ExecContext == null)
          return null;
        return ExecContext.LastExceptionString; 
        }
      }
    protected Exception _mSavedException;
    public Exception SavedException { get { return _mSavedException;} set { _mSavedException = value; } }
    #endregion

    #region Create Child
    /// <summary>A subordinate editor is needed.</summary>
    /// <param name="url">The file url that the editor will edit.</param>
    /// <returns>The editor that was constructed.</returns>
    public virtual Editor CreateEditor(IUrl url) { return null; }

    /// <summary>
    /// A subordinate pane is needed.
    /// </summary>
    /// <param name="name">The unique name of the Pane</param>
    /// <returns>The pane that was constructed.</returns>
    public virtual Pane CreatePane(string name) { return null; }
    #endregion
    #endregion
    }

  #region Disposable Responder Controller
  /// <summary>
  /// This pattern highlights the concept of having borrowed a shared resource (an editor
  /// object can share a file stream, for example) but responsible for knowning when to
  /// dispose of it. I would hope to find a better situation for relying on explicit
  /// diposal (and for remembering to do it). Also, a two pass dispose is required because
  /// determing when a UI editor is GC'ed takes some time.
  /// </summary>
  public class DisposableResponderController : ResponderController, IDisposable
    {
    private bool _mDisposed = false;
    public bool IsDisposed { get { return _mDisposed; } }

    /// <summary>
    /// Disposed in insertion order. If one Dispose throws, the later items stay undisposed and the
    /// list keeps its entries.
    /// </summary>
    private List<IDisposable> _mThingsToDispose = new List<IDisposable>();

    public List<IDisposable> ThingsToDispose { get { return _mThingsToDispose; } }

    /// <summary>
    /// Disposes and empties ThingsToDispose; subclasses override it to release their own resources.
    /// </summary>
    protected virtual void Clear()
      {
      // Dispose those things that the base class might wish to include
      foreach (IDisposable dsp in _mThingsToDispose)
        dsp.Dispose();
      _mThingsToDispose.Clear();
      }

    public DisposableResponderController(UIElement owner)
      : base(owner)
      {
      }

    public void Dispose()
      {
      // SuppressFinalize skips finalization for this object after an explicit dispose.
      Dispose(true);
      GC.SuppressFinalize(this);
      }

    /// <summary>
    /// Only Dispose() calls this, and always with true.
    /// </summary>
    private void Dispose(bool disposing)
      {
      // Check if Dispose has already been called.
      if (IsDisposed)
        return;
      // Marked before anything is released, so a repeated or re-entrant Dispose returns at the
      // check above.
      _mDisposed = true;

      // If disposing equals true, dispose the object and it owned objects.
      if (disposing)
        {
        // Dispose this objects things
        foreach (IDisposable dsp in _mThingsToDispose)
          dsp.Dispose();
        // The list is emptied before Clear() runs, so the base Clear disposes nothing a second
        // time and an override can handle what it owns.
        _mThingsToDispose.Clear();

        // Let subclasses look after what ever they have
        Clear();
        }
      }
    }
  #endregion
  #endregion
  }
