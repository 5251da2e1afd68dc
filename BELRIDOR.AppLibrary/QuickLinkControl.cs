/*
 * Search panel for finding documents. Typing in the editable combo box starts a wildcard search
 * over the current find-in-files index on a background thread. The first 30 hits that match
 * FilePattern fill a results grid, and selecting a row opens that file in a preview without a
 * toolbar. Each new edit aborts the running search thread before starting another, and results
 * return to the UI thread through the Dispatcher. The SearchIndex is fetched on the first search
 * and reused after that.
 */
using BELRIDOR.FoundationLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading;

namespace BELRIDOR.AppLibrary
{
    public class QuickLinkControl : DockPanel
    {
        /// <summary>
        /// While WithinLoading is locked, OnInputChanged ignores text changes and starts no search.
        /// </summary>
        public CounterLock WithinLoading;

        /// <summary>
        /// When null, every result is listed; otherwise only results whose topic name matches the
        /// pattern are shown.
        /// </summary>
        public PatternList FilePattern
        {
            get;
            set;
        }

        public NoteContainer NoteContainer
        {
            get;
            set;
        }

        public Label Caption
        {
            get;
            set;
        }

        public ComboBox SearchBox
        {
            get;
            set;
        }

        public ExtendedDataGridView<UIUrl> ResultsView
        {
            get;
            set;
        }

        public DocumentViewerEditor Preview
        {
            get;
            set;
        }

        Grid Bottom
        {
            get;
            set;
        }

        Thread SearchThread
        {
            get;
            set;
        }

        SearchIndex SearchIndex
        {
            get;
            set;
        }
        public QuickLinkControl()
        {
            NoteContainer = new NoteContainer();
            Children.Add(NoteContainer);
            TextBlock tb = new TextBlock();
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Background = Brushes.Transparent;
            tb.Inlines.Add(new Run("Quickly find a document by searching content and file names (note that you can use wildcards, i.e. *foobar*)"));
            Caption = new Label();
            Caption.Content = tb;
            DockPanel.SetDock(Caption, Dock.Top);
            NoteContainer.Bottom.Children.Add(Caption);

            SearchBox = new ComboBox();
            SearchBox.IsEditable = true;
            SearchBox.Margin = new Thickness(0, 0, 0, 5);
            DockPanel.SetDock(SearchBox, Dock.Top);
            NoteContainer.Bottom.Children.Add(SearchBox);
            // Registered on this control, the handler catches TextChanged events bubbling up from
            // text boxes inside it, including the combo box's editable text.
            AddHandler(TextBoxBase.TextChangedEvent, new RoutedEventHandler(OnInputChanged));

            ResultsView = new ExtendedDataGridView<UIUrl>();
            ResultsView.Table.AddUrlColumn("Topic");
            ResultsView.Table.AddColumn("UIType", "Type");
            ResultsView.Table.AddColumn("Folder", "Folder");
            ResultsView.Table.AddColumn("Extension", "Extension");
            ResultsView.Table.SelectionChanged += Table_SelectionChanged;

            Preview = new DocumentViewerEditor();
            Preview.EnableToolBar = false;
            Preview.EnableSafeOpen = true;
            Preview.BadOpenNote = "no preview".Paren();
            Preview.InitializeComponent();
            // Opening null leaves the preview empty until a result is selected.
            Preview.OpenFile(null, false);
            Border previewBorder = new Border();
            previewBorder.BorderBrush = Brushes.Gray;
            previewBorder.BorderThickness = new Thickness(1);
            previewBorder.Child = Preview;

            Bottom = new Grid();
            NoteContainer.Bottom.Children.Add(Bottom);
            // The results grid goes above the preview, with a splitter between them.
            Bottom.AddRow(ResultsView);
            Bottom.AddVSplitter();
            Bottom.AddRow(previewBorder);
        }

        private void Table_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var u = ResultsView.SelectedItem;
            // When the selection is cleared, for example after ItemsSource is reset, the preview
            // is emptied instead of showing the previous file.
            if (u == null)
            {
                Preview.OpenFile(null, false);
                return;
            }
            Preview.OpenFile(u.Url, false);
        }
        void OnInputChanged(object sender, RoutedEventArgs e)
        {
            if (WithinLoading.IsLocked)
                return;
            StopSearch();
            StartSearch();
        }
        void StopSearch()
        {
            if (SearchThread != null)
            {
                // The previous thread is aborted and dropped, so at most one search thread is
                // tracked at a time.
                SearchThread.Abort();
                SearchThread = null;
            }
        }
        void StartSearch()
        {
            // Results are cleared before any early return, so empty input or a missing index
            // leaves the grid blank.
            ResultsView.Table.ItemsSource = null;
            if (SearchIndex == null)
            {
                // The index comes from the current find-in-files target and is cached. If none is
                // available, the search is skipped and tried again on the next edit.
                SearchIndex = (SearchIndex)FindTextPane.CurrentFindInFilesTarget.SearchIndex;
                if (SearchIndex == null)
                    return;
            }
            var s = SearchBox.GetControlString();
            if (s.IsNull())
                return;
            // Input without an asterisk becomes a substring match: "report" turns into "*report*",
            // while "rep*" is used as typed.
            if (!s.Contains("*"))
                s = "*" + s + "*";
            Action action = () => Find(s);
            SearchThread = new Thread(() => action());
            SearchThread.SetApartmentState(ApartmentState.STA);
            // As a background thread, it does not keep the process running on exit.
            SearchThread.IsBackground = true;
            SearchThread.Start();
        }

        void Find(string text)
        {
            SearchQuery q = new SearchQuery(text);
            q.IncludeFileNames = true;
            q.MatchCase = false;
            var r = q.Search(SearchIndex.SearchDatabases);
            // The search runs on the worker thread, but LoadItems is queued to the control's UI
            // thread because the grid may only be changed there.
            Dispatcher.BeginInvoke((Action)(() => LoadItems(r)));
        }
        void LoadItems(SearchResult r)
        {
            // Results that arrive after the control has been hidden are dropped.
            if (!IsVisible)
                return;
            ResultsView.Table.ItemsSource = EnumerateMatches(r);
        }
        IEnumerable<UIUrl> EnumerateMatches(SearchResult r)
        {
            // Only the first 30 matches are considered, so with a FilePattern set, fewer than 30
            // rows may appear even when more matching files exist.
            foreach (var m in r.Take(30))
            {
                if (FilePattern == null || FilePattern.Matches(m.Topic.Name))
                {
                    var u = new UIUrl(m.Topic);
                    yield return u;
                }
            }
        }
    }
}
