/*
 * An editor that displays a file read-only. It swaps one of four viewers, created on demand, into
 * a NoteContainer according to the file's extension. OpenFile1 picks the viewer and loads the
 * content. Each Use method records CurrentViewMode before UpdateToolbars runs, and
 * InitializeToolBar rebuilds the toolbar from that mode. Saving only copies the file that is
 * already open, and the save dialog offers the extensions that fit the active viewer.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Xps.Packaging;

namespace BELRIDOR.AppLibrary
{
    public class DocumentViewerEditor : Editor
    {
        /// <summary>
        /// Picks the extension filter by comparing the active container with the viewer instances:
        /// XPS for the fixed viewer or web browser, XAML for anything else, including no viewer at
        /// all.
        /// </summary>
        protected override void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method)
        {
            if (InnerNote.Container == FixedViewer)
            {
                dlg.AddExtensionList(FileExtensions.Xps.Type, FileExtensions.Xps.Extensions);
            }
            else if (InnerNote.Container == WebBrowser)
            {
                dlg.AddExtensionList(FileExtensions.Xps.Type, FileExtensions.Xps.Extensions);
            }
            else
            {
                dlg.AddExtensionList(FileExtensions.Xaml.Type, FileExtensions.Xaml.Extensions);
            }

            dlg.AddAll();
        }

        /// <summary>
        /// Nothing is serialised from the view. The open file is copied byte for byte to the new
        /// location, and saving to the same url does nothing.
        /// </summary>
        protected override void SaveToFile(IUrl url, SaveMethod method)
        {
            if (!url.Equals(CurrentUrl))
            {
                FileSystem.Default.CopyFile(CurrentUrl, url);
            }
        }

        public CustomFlowDocumentComboViewer FlowViewer { get; set; }

        public CustomFixedDocumentViewer FixedViewer { get; set; }

        public CustomWebBrowser WebBrowser { get; set; }

        public System.Windows.Controls.Frame Frame { get; set; }

        public NoteContainer InnerNote { get; set; }

        /// <summary>
        /// Set only by the Use methods; InitializeToolBar reads it to choose which commands to
        /// show.
        /// </summary>
        public enum ViewMode
        {
            Flow,
            Fixed,
            Web,
            Frame,
        }

        public ViewMode CurrentViewMode { get; set; }

        /// <summary>
        /// Save starts disabled, since the content is only viewed here.
        /// </summary>
        public DocumentViewerEditor()
        {
            this.HeaderTitle = "Document Viewer";
            this.EnableToolBar = true;
            this.EnableSaveFile = false;
        }
        
        protected override void InitializeComponent1()
        {
 	        base.InitializeComponent1();
        }

        /// <summary>
        /// Creates the host whose Container is swapped later. The Use methods and GetFirstResponder
        /// dereference InnerNote, so this must run before them.
        /// </summary>
        protected override UIElement CreateContentControl()
        {
            this.InnerNote = new NoteContainer();
            return this.InnerNote;
        }

        /// <summary>
        /// The toolbar is cleared and rebuilt from scratch. Fixed mode gets zoom, fit and paging
        /// commands, Flow mode gets zoom and preview-mode commands, and Web and Frame share the
        /// navigation set.
        /// </summary>
        protected override void InitializeToolBar(CustomToolBar menu)
        {
            menu.Items.Clear();

            new FilePrintCommand().AddTo(menu, this);
            new FileSendToExternalViewerCommand().AddTo(menu, this);
            new MenuSendToCommand().AddTo(menu, this);
            Command.AddSeparator(menu);

            if (this.CurrentViewMode == ViewMode.Fixed)
            {
                new ViewZoomResetCommand().AddTo(menu, this);
                new ViewZoomDecreaseCommand().AddTo(menu, this);
                new ViewZoomIncreaseCommand().AddTo(menu, this);
                Command.AddSeparator(menu);

                new ViewFitToWidthCommand().AddTo(menu, this);
                new ViewFitToHeightCommand().AddTo(menu, this);
                new ViewFitToMaxPagesAcrossCommand().AddTo(menu, this);
                Command.AddSeparator(menu);
                
                new ViewPageFirstCommand().AddTo(menu, this);
                new ViewPagePreviousCommand().AddTo(menu, this);
                new ViewPageNextCommand().AddTo(menu, this);
                new ViewPageLastCommand().AddTo(menu, this);
            }
            else if (this.CurrentViewMode == ViewMode.Flow)
            {
                new ViewZoomResetCommand().AddTo(menu, this);
                new ViewZoomDecreaseCommand().AddTo(menu, this);
                new ViewZoomIncreaseCommand().AddTo(menu, this);
                Command.AddSeparator(menu);
                new ViewPreviewModeSinglePageCommand().AddTo(menu, this);
                new ViewPreviewModeTwoPageCommand().AddTo(menu, this);
                new ViewPreviewModeScrollPageCommand().AddTo(menu, this);
            }
            else
            {
                Command.AddSeparator(menu);
                new NavigateBrowseBackCommand().AddTo(menu, this);
                new NavigateBrowseForwardCommand().AddTo(menu, this);
                new NavigateBrowseStopCommand().AddTo(menu, this);
                new ViewRefreshCommand().AddTo(menu, this);
            }
        }

        /// <summary>
        /// Returns null until some Use method has put a viewer in place.
        /// </summary>
        public override object GetFirstResponder()
        {
            return InnerNote.Container;
        }

        protected override void SelectPrimary1()
        {
            if (this.InnerNote.Container != null)
            {
                this.InnerNote.Container.Focus();
            }
        }

        /// <summary>
        /// The viewer is created on first use and reused afterwards. The mode is set before
        /// UpdateToolbars so that the rebuilt toolbar matches the new viewer.
        /// </summary>
        protected void UseFlowViewer()
        {
            if (this.FlowViewer == null)
            {
                this.FlowViewer = new CustomFlowDocumentComboViewer();
                this.FlowViewer.Background = Brushes.White;
                this.FlowViewer.BorderThickness = new Thickness(0);
            }

            this.CurrentViewMode = ViewMode.Flow;
            this.InnerNote.Container = this.FlowViewer;
            this.UpdateToolbars();
        }

        protected void UseFrame()
        {
            if (this.Frame == null)
            {
                this.Frame = new Frame();
            }

            this.CurrentViewMode = ViewMode.Frame;
            this.InnerNote.Container = this.Frame;
            this.UpdateToolbars();
        }

        protected void UseFixedViewer()
        {
            if (this.FixedViewer == null)
            {
                this.FixedViewer = new CustomFixedDocumentViewer();
                this.FixedViewer.Background = Brushes.White;
                this.FixedViewer.BorderThickness = new Thickness(0);
            }

            this.CurrentViewMode = ViewMode.Fixed;
            this.InnerNote.Container = this.FixedViewer;
            this.UpdateToolbars();
        }

        protected void UseWebBrowser()
        {
            if (this.WebBrowser == null)
            {
                this.WebBrowser = new CustomWebBrowser();
                this.WebBrowser.Background = Brushes.White;
                this.WebBrowser.BorderThickness = new Thickness(0);
            }

            this.CurrentViewMode = ViewMode.Web;
            this.InnerNote.Container = this.WebBrowser;
            this.UpdateToolbars();
        }

        protected override void OnPaneClosed()
        {
            base.OnPaneClosed();
        }

        /// <summary>
        /// Branches are tested in order and the first extension match wins, so an extension found
        /// in two lists goes to the earlier branch. A null url shows the note with a "no file"
        /// message and leaves the current viewer as it is.
        /// </summary>
        protected override void OpenFile1(IUrl url)
        {
            if (url == null)
            {
                this.ShowNote = true;
                NoteText = ("no file").Paren();
            }
            else
            {
                this.ShowNote = false;

                if (url.HasExtensionIn(FileExtensions.Html.Extensions))
                {
                    this.UseWebBrowser();
                    this.WebBrowser.Navigate(url);
                }
                else if (url.HasExtensionIn(FileExtensions.Image.Extensions))
                {
                    this.UseFlowViewer();
                    // Scroll mode shows the image as one continuous page instead of splitting it
                    // into pages.
                    this.FlowViewer.ViewingMode = FlowDocumentReaderViewingMode.Scroll;
                    FlowDocument doc = new FlowDocument();
                    BlockUIContainer container = new BlockUIContainer();
                    doc.Blocks.Add(container);
                    Image imgTest = new Image();
                    // Stretch.None shows the image at its own pixel size, not scaled to the
                    // viewer.
                    imgTest.Stretch = Stretch.None;
                    container.Child = imgTest;

                    // An image already held in url.Tag is shown as is; otherwise it is loaded from
                    // the url. UriSource must be set between BeginInit and EndInit for the
                    // BitmapImage to use it.
                    if (url.Tag is BitmapSource)
                    {
                        imgTest.Source = url.Tag as BitmapSource;
                    }
                    else
                    {
                        BitmapImage src = new BitmapImage();
                        src.BeginInit();
                        src.UriSource = url.ToSystemUri();
                        src.EndInit();
                        imgTest.Source = src;
                    }

                    this.FlowViewer.Document = doc;
                }
                else if (url.HasExtensionIn(FileExtensions.Xps.Extensions))
                {
                    this.UseFixedViewer();

                    // The previous document is disposed and detached, when it supports disposal,
                    // before another one replaces it.
                    if (this.FixedViewer.Document is IDisposable)
                    {
                        (this.FixedViewer.Document as IDisposable).Dispose();
                        this.FixedViewer.Document = null;
                    }

                    // The package is opened read-only and must stay open while its pages are
                    // shown. It is therefore added to ThingsToDispose rather than closed here.
                    XpsDocument doc = new XpsDocument(url.ToFileSystemPath(), FileAccess.Read);
                    this.FixedViewer.Document = doc.GetFixedDocumentSequence();
                    this.ThingsToDispose.Add(doc);
                }
                else if (url.HasExtensionIn(FileExtensions.RalrarexTopic.Extensions) || url.HasExtensionIn(FileExtensions.RalrarexSnippet.Extensions))
                {
                    this.UseFlowViewer();
                    XamlPageFile f = new XamlPageFile();
                    f.Load(url);
                    // Links are made absolute before the content leaves the file object, so
                    // relative links still resolve once the document is shown on its own.
                    f.MakeAbsoluteLinks();
                    f.SaveToInternal();
                    FlowDocument doc = f.Content.Content as FlowDocument;
                    // The FlowDocument is detached from its current content holder before the
                    // viewer takes it, so it never has two parents at once.
                    f.Content.Content = null;
                    this.FlowViewer.Document = doc;
                }
                else if (url.HasExtensionIn(FileExtensions.Xaml.Extensions))
                {
                    this.UseFlowViewer();

                    using (Stream stream = FileSystem.Default.OpenFile(url))
                    {
                        // The root object decides the result. A FlowDocument root is shown
                        // directly, a Page root gives up its FlowDocument content, and any other
                        // root leaves doc null, so the viewer shows nothing.
                        object obj = System.Windows.Markup.XamlReader.Load(stream);
                        FlowDocument doc = obj as FlowDocument;
                        Page page = obj as Page;

                        if (page != null)
                        {
                            doc = page.Content as FlowDocument;
                            page.Content = null;
                        }

                        this.FlowViewer.Document = doc;
                    }
                }
                else
                {
                    // Any extension not matched above is handed to the web browser to display.
                    this.UseWebBrowser();
                    this.WebBrowser.Navigate(url);
                }
            }
        }
    }
}
