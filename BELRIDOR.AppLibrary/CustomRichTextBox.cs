/*
 * Extends the WPF RichTextBox with file drag-and-drop, a command responder, find and replace, and
 * editing of tables, lists, hyperlinks, images and embedded controls. Most features follow the
 * command protocol in OnCommand: a command arrives once in an update pass (cc.InUpdate) to set
 * IsEnabled and IsChecked, and again to run. Dragged files are captured on drag enter, tracked
 * with a drop caret drawn by the ancestor SelectionLayer during preview drag over, and inserted on
 * preview drop through DropFiles. Selection changes made with the left mouse button down are
 * counted and resolved on mouse up by ComputeOperateOn. ComputeOperateOn writes the shared
 * CustomApplication.OperateOn and OperateOnElement state that other panes read. Document edits are
 * mostly wrapped in BeginChange/EndChange, so each command forms a single undo unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Xps.Packaging;
using System.Windows.Threading;
using BELRIDOR.FoundationLibrary;
using System.Windows.Xps.Serialization;



namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Rich text editor that answers application commands through ICommandResponder and acts as a
    /// search target for the find pane through IFindTextTarget.
    /// </summary>
    public class CustomRichTextBox : RichTextBox, ICommandResponder, IFindTextTarget {

        /// <summary>
        /// Turns on drop support so file drags reach the drag handlers below, and raises the undo
        /// history limit to 10000 units.
        /// </summary>
        public CustomRichTextBox() {
            this.AllowDrop = true;
            this.UndoLimit = 10000;
        }

        #region Drag & Drop

        /// <summary>
        /// Files carried by the current drag, wrapped as an IUrlList. Set on drag enter for file
        /// drops and null for any other payload. OnPreviewDragOver only draws a drop caret while
        /// this is non-null.
        /// </summary>
        public IUrlList DraggedFiles { get; set; }

        /// <summary>
        /// Pointer position compared on each preview drag-over; when the new position equals it,
        /// the hit test and caret update are skipped.
        /// </summary>
        private Point LastDragPosition { get; set; }

        private TextRange _mDragTarget;
        /// <summary>
        /// Collapsed text range where dropped files will be inserted. OnPreviewDragOver sets it,
        /// and OnDragOver and OnPreviewDrop clear it. OnPreviewDrop inserts nothing while it is
        /// null.
        /// </summary>
        public TextRange DragTarget {
            get { return _mDragTarget; }
            set {
                if (_mDragTarget == value)
                    return;
                _mDragTarget = value;
            }
        }

        /// <summary>
        /// Looked up on every access by walking the visual ancestors, so it is null when the box is
        /// not hosted under a SelectionLayer; every caller checks for null before drawing or hiding
        /// the drop caret.
        /// </summary>
        public SelectionLayer SelectionLayer {
            get { return this.FindVisualAncestor<SelectionLayer>(); }
        }

        /// <summary>
        /// Clears any drop target and marks the event handled after the base handler runs. The
        /// target that a drop actually uses is set in OnPreviewDragOver.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e) {
            base.OnDragOver(e);
            DragTarget = null;
            e.Handled = true;
        }

        /// <summary>
        /// Captures the file names of a file drop and focuses the box so the drop caret and later
        /// insertion act on this editor. Any other payload resets DraggedFiles to null, which turns
        /// off the file-drop caret logic.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                string[] fileNames = (string[]) e.Data.GetData(DataFormats.FileDrop);
                DraggedFiles = new IUrlList(fileNames);
                this.Focus();
            }
            else {
                DraggedFiles = null;
            }
            base.OnDragEnter(e);
        }

        protected override void OnPreviewDragEnter(DragEventArgs e) {
            base.OnPreviewDragEnter(e);
        }

        /// <summary>
        /// Hides the drop caret when the drag leaves the box, so no stale caret remains drawn.
        /// </summary>
        protected override void OnPreviewDragLeave(DragEventArgs e) {
            base.OnPreviewDragLeave(e);
            if (SelectionLayer != null)
                SelectionLayer.SetDropCaret(null);
        }

 
        /// <summary>
        /// Runs only when no earlier handler marked the event handled. When files are being dragged
        /// it claims the event, maps the pointer to a text position and asks the SelectionLayer to
        /// draw a caret at that spot.
        /// </summary>
        protected override void OnPreviewDragOver(DragEventArgs e) {
            base.OnPreviewDragOver(e);
            if (e.Handled) return;

            if (DraggedFiles != null && SelectionLayer != null) {

                e.Handled = true;
                // Position relative to this control, the same coordinate space that
                // GetPositionFromPoint expects.
                Point ptCurrentPosition = e.GetPosition(this);
                if (ptCurrentPosition == LastDragPosition)
                    return;

        
                // With snapToText true, the nearest text position is returned rather than only an
                // exact hit; when null comes back, the caret is hidden and the previous DragTarget
                // is left as it was.
                TextPointer tp = GetPositionFromPoint(ptCurrentPosition, true);
                if (tp == null) {
                    SelectionLayer.SetDropCaret(null);
                    return;
                }

                // An empty range at the hit position serves as the insertion point. The caret
                // rectangle comes from the character just after that point, so the caret sits at
                // its leading edge.
                DragTarget = new TextRange(tp, tp);
                Rect rect = tp.GetCharacterRect(LogicalDirection.Forward);
                SelectionLayer.SetDropCaret(rect);
            }
        }

        /// <summary>
        /// Hides the drop caret first so it never stays visible after a drop, even when the
        /// insertion throws. Files are inserted only when both a target and a file list exist.
        /// </summary>
        protected override void OnPreviewDrop(DragEventArgs e) {
            base.OnPreviewDrop(e);
            if (SelectionLayer != null)
                SelectionLayer.SetDropCaret(null);

            if (DragTarget != null) {
                try {

                    if (DraggedFiles != null) {
                        DropFiles(DragTarget, DraggedFiles);
                    }
                }
                catch (Exception ex) {
                    // A failure while inserting dropped files is reported through the UM of the
                    // editor found among the ancestors, tagged "Drop", instead of escaping the
                    // drag-drop handler.
                    this.FindEditor().UM.ReportOpenableException("Drop", ex);
                }
            }
            // Reset for every drop, successful or not, so the next drag starts without a target.
            DragTarget = null;
        }

        /// <summary>
        /// Inserts dropped files in three stages. A dialog chooses the drop action, the enclosing
        /// Editor (when there is one) runs its import UI and may replace the file list, and then
        /// hyperlinks or images are inserted at the end of the target range.
        /// </summary>
        protected void DropFiles(TextRange range, IUrlList files) {
            GenericDialog<DropFilesDialogPage> dlg = new GenericDialog<DropFilesDialogPage>();
            dlg.InitializeComponent();
            dlg.MakeCloseDialog();
            dlg.Page.Files = files;
            // Any result other than true (cancel, or no result) aborts the drop before anything is
            // imported.
            bool? result = dlg.Run(this);
            if (!(result.IsTrue()))
                return;

            // Import into the project
            Editor editor = this.FindVisualAncestor<Editor>();
            // Without an Editor ancestor the files are inserted exactly as dropped. With one, the
            // list returned by the import UI replaces them, and null from it ends the drop.
            if (editor != null) {
                files = editor.RunImportFilesUI(this, files);
                if (files == null) {
                    // user hit cancel
                    return;
                }
            }

            // Now do the default action to insert hyperlinks or images
            TextPointer where = range.End;

            // For a single file, an existing link or the current selection is retargeted where
            // possible. Otherwise every file becomes its own new hyperlink.
            if (dlg.Page.DropAction == DropAction.CreateHyperlinks) {

                if (files.Count == 1) {

                    IUrl file = files[0];
                    Hyperlink h = Selection.GetHyperlink();
                    // When the drop point lies inside the current selection, that selection
                    // becomes the link: an existing hyperlink under it gets the new URI, or a new
                    // Hyperlink is wrapped around the selected text.
                    if (Selection.Contains(where)) {
                        if (h != null) {
                            // Selection fully on top
                            h.NavigateUri = file.ToSystemUri();
                        }
                        else {
                            Hyperlink hyperlink = new Hyperlink(Selection.Start, Selection.End);
                            hyperlink.NavigateUri = file.ToSystemUri();
                        }
                        return;
                    }
                    else {
                        // The drop point is outside the selection, but the selection sits in a
                        // hyperlink, so that link is retargeted. Otherwise control falls through
                        // to inserting a new link.
                        if (h != null) {
                            // Selection inside a hyperlink
                            h.NavigateUri = file.ToSystemUri();
                            return;
                        }
                    }
                }

                // Groups all inserted links and separators into one undo unit.
                BeginChange();

                int n = 0;
                // Each insertion moves `where` to the end of the new element, so files appear in
                // list order. A ", " run goes before every file except the first; three files A,
                // B, C become "A, B, C".
                foreach (IUrl file in files) {
                    if (n > 0) {
                        Run comma = new Run(", ", where);
                        where = comma.ElementEnd;
                    }

                    // The link text is the file's TitleOrNameWithoutExtension, and the URI comes
                    // from ToSystemUri.
                    Hyperlink hyperlink = new Hyperlink(new Run(file.TitleOrNameWithoutExtension), where);
                    hyperlink.NavigateUri = file.ToSystemUri();

                    where = hyperlink.ElementEnd;
                    n++;
                }

                EndChange();
            }
            else if (dlg.Page.DropAction == DropAction.CreateImage) {

                // Images are chained one after another in the same way as links, with no
                // separators. The finally block closes the change block even when loading an image
                // throws.
                BeginChange();
                try {
                    int n = 0;
                    foreach (IUrl file in files) {
                        // Each image sits in its own InlineUIContainer, and the next one goes
                        // right after it.
                        InlineUIContainer container = CreateImageContainer(file, where);
                        where = container.ElementEnd;
                        n++;
                    }
                }
                finally {
                    EndChange();
                }
            }
        }
        #endregion
          

        /// <summary>
        /// Captured at the start of ComputeOperateOn from the application-wide mode, so the method
        /// can tell whether it is leaving Element mode.
        /// </summary>
        private OperateOn LastOperateOn { get; set; }
        /// <summary>
        /// Number of selection changes seen while the left mouse button was down. OnMouseUp
        /// computes the mode only when it is positive, and ComputeOperateOn resets it to zero.
        /// </summary>
        private int PendingComputeOperateOn { get; set; }

        /// <summary>
        /// Reentrancy guard for OnTextChanged: raised while that handler runs, and checked through
        /// IsLocked so a nested text change returns at once.
        /// </summary>
        public CounterLock WithinTextChanged { get; set; }
        /// <summary>
        /// Reentrancy guard for OnSelectionChanged, used the same way as WithinTextChanged.
        /// </summary>
        public CounterLock WithinSelectionChanged { get; set; }
        /// <summary>
        /// Attached Boolean property that defaults to true and can be set on any element. The
        /// IsSearchable instance property reads and writes it on this box.
        /// </summary>
        public static readonly DependencyProperty IsSearchableProperty = DependencyProperty.RegisterAttached(
           "IsSearchable", typeof(Boolean), typeof(CustomRichTextBox),
           new FrameworkPropertyMetadata(true));

        /// <summary>
        /// When false, undo and redo commands are not handled by OnCommand, which then returns
        /// false for them.
        /// </summary>
        public bool EnableSystemUndoHandling { get; set; }

        #region Events
        /// <summary>
        /// Returns at once when already inside a selection change, so the re-selection done here
        /// cannot recurse. The guard is released in finally even if base handling throws.
        /// </summary>
        protected override void OnSelectionChanged(RoutedEventArgs e) {
            if (WithinSelectionChanged.IsLocked)
                return;
            try {
                WithinSelectionChanged++;
                #region Selection widening and table cell priority for matrix tables
                // A table tagged with the extended property ControlType = "Matrix" is treated as
                // one unit. A selection inside it, touching neither its start nor its end, is
                // widened to the whole table.
                Table selectedMatrix = this.Selection.GetPrimaryTable();
                if (selectedMatrix != null && selectedMatrix.GetExtendedProperty("ControlType") == "Matrix" &&
                    Selection.Start.CompareTo(selectedMatrix.ElementStart) != 0 &&
                    Selection.End.CompareTo(selectedMatrix.ElementEnd) != 0) {

                    // Any selection change raised by this call while the guard is held returns at
                    // once instead of widening again.
                    Selection.Select(selectedMatrix.ElementStart, selectedMatrix.ElementEnd);
                }
                #endregion
                base.OnSelectionChanged(e);
                // compute the operate on after a selection change on mouse up
                if (Mouse.LeftButton == MouseButtonState.Pressed) {
                    // Mode computation is deferred while the mouse is down, so a drag-select is
                    // resolved once on release. Selection changes without the button held add
                    // nothing here.
                    PendingComputeOperateOn++;
                }
            }
            finally {
                WithinSelectionChanged--;
            }
        }

        /// <summary>
        /// Base mouse handling runs first, then the computation deferred by OnSelectionChanged runs
        /// if any change is pending.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e) {
            base.OnMouseUp(e);
            if (PendingComputeOperateOn > 0) {
                DelayedComputeOperateOn();
            }
        }

        /// <summary>
        /// Returns without work when nothing is pending, then recomputes the mode through
        /// ComputeOperateOn.
        /// </summary>
        private void DelayedComputeOperateOn() {
            if (PendingComputeOperateOn == 0)
                return;

            OperateOn lastAppOperateOn = CustomApplication.OperateOn;
            DependencyObject lastAppElement = CustomApplication.OperateOnElement;

            ComputeOperateOn();
        }
        /// <summary>
        /// Sets CustomApplication.OperateOn and OperateOnElement from the current selection.
        /// Element candidates are tested in fixed priority: a block with a non-Normal UI type, then
        /// such a table, any enclosing Span, a hyperlink under a bare caret, and an embedded
        /// UIElement. The first one found becomes the operated element.
        /// </summary>
        private void ComputeOperateOn() {
            PendingComputeOperateOn = 0;
            LastOperateOn = CustomApplication.OperateOn;

            // All candidates are read up front. Each may be null, and the checks below test for
            // that before use.
            Block b = Selection.GetPrimaryBlock();
            Table t = Selection.GetPrimaryTable();
            Hyperlink link = Selection.GetHyperlink();
            Span span = Selection.GetInnermostSpan<Span>();
            UIElement embedded = Selection.GetPrimaryEmbedded();


            // Only blocks and tables whose UIType is not Normal count as elements; ordinary
            // paragraphs and tables fall through to the text-level rules.
            if (b != null) {
                UIType type = b.GetUIType();
                if (type != UIType.Normal) {
                    CustomApplication.OperateOn = OperateOn.Element;
                    CustomApplication.OperateOnElement = b;
                    return;
                }
            }

            if (t != null) {
                UIType type = t.GetUIType();
                if (type != UIType.Normal) {
                    CustomApplication.OperateOn = OperateOn.Element;
                    CustomApplication.OperateOnElement = t;
                    return;
                }
            }

            // Any enclosing Span wins over a hyperlink. The hyperlink is chosen only when the
            // selection is a caret, so a ranged selection over a link is treated as text.
            if (span != null) {
                CustomApplication.OperateOn = OperateOn.Element;
                CustomApplication.OperateOnElement = span;
                return;
            }
            if (Selection.IsCaret() && link != null) {
                CustomApplication.OperateOn = OperateOn.Element;
                CustomApplication.OperateOnElement = link;
                return;
            }
            if (embedded != null) {
                CustomApplication.OperateOn = OperateOn.Element;
                CustomApplication.OperateOnElement = embedded;
                return;
            }

            // Reached only when no element matched. If the previous mode was Element, the mode
            // drops straight to Text and the cell, list and paragraph checks below are skipped for
            // this update.
            if (LastOperateOn == OperateOn.Element) {
                // Make sure selection browser doesn't highlight this element
                LastOperateOn = OperateOn.Text;
                CustomApplication.OperateOn = OperateOn.Text;
            }
            else if (Selection.IsCellSelection()) {
                CustomApplication.OperateOn = OperateOn.TableCell;
            }
            else if (Selection.IsListItemSelection()) {
                CustomApplication.OperateOn = OperateOn.ListItem;
            }
            else if (Selection.IsMultiBlockSelection()) {
                CustomApplication.OperateOn = OperateOn.Paragraph;
            }
            else if (Selection.IsCaret()) {
                if (b.FindVisualAncestorOrSelf<TableCell>() != null) {
                    CustomApplication.OperateOn = OperateOn.TableCell;
                }
                else if (b.FindVisualAncestorOrSelf<ListItem>() != null) {
                    CustomApplication.OperateOn = OperateOn.ListItem;
                }
                else {
                    CustomApplication.OperateOn = OperateOn.Paragraph;
                }
            }
            else if (Selection.IsSingleBlockNonEmptySelection()) {
                CustomApplication.OperateOn = OperateOn.Text;
            }
                // otherwise operateOn means nothing -> not an element, not text because it's empty
            else {
                // For any other selection, a table or list mode is kept only while the primary
                // block still lies inside an element of that kind; otherwise the mode falls back
                // to Text. For example, TableRow mode with the block outside any TableRow becomes
                // Text. Other modes stay unchanged.
                switch (CustomApplication.OperateOn) {
                    case OperateOn.Table:
                        if (b == null || b.FindVisualAncestorOrSelf<Table>() == null)
                            CustomApplication.OperateOn = OperateOn.Text;
                        break;
                    case OperateOn.TableRowGroup:
                        if (b == null || b.FindVisualAncestorOrSelf<TableRowGroup>() == null)
                            CustomApplication.OperateOn = OperateOn.Text;
                        break;
                    case OperateOn.TableRow:
                        if (b == null || b.FindVisualAncestorOrSelf<TableRow>() == null)
                            CustomApplication.OperateOn = OperateOn.Text;
                        break;
                    case OperateOn.TableCell:
                    case OperateOn.TableColumn:
                        if (b == null || b.FindVisualAncestorOrSelf<TableCell>() == null)
                            CustomApplication.OperateOn = OperateOn.Text;
                        break;
                    case OperateOn.List:
                        if (b == null || b.FindVisualAncestorOrSelf<List>() == null)
                            CustomApplication.OperateOn = OperateOn.Text;
                        break;
                    case OperateOn.ListItem:
                        if (b == null || b.FindVisualAncestorOrSelf<ListItem>() == null)
                            CustomApplication.OperateOn = OperateOn.Text;
                        break;
                }
            }
        }


        /// <summary>
        /// Skips all work during a nested text change. The base handler runs before the guard is
        /// taken, so listeners are raised once per outer change.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e) {
            if (WithinTextChanged.IsLocked)
                return;
            base.OnTextChanged(e);
            try {
                WithinTextChanged++;

                SetCustomProperties(true);
            }
            finally {
                WithinTextChanged--;
            }
        }

        public void SetCustomProperties(bool set) {
        }


        /// <summary>
        /// With Ctrl held, Z and Y skip the built-in handler. The key event is not marked handled,
        /// so the undo and redo keys stay with the application's commands.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            if (e.Key == Key.Z || e.Key == Key.Y) {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.RightCtrl)) {
                    // bubble undo/redo keys
                    return;
                }
            }

            base.OnKeyDown(e);
        }

        #endregion

        #region Update UI and Perform Commands
        /// <summary>
        /// This box answers commands itself rather than delegating to a child.
        /// </summary>
        public virtual object GetFirstResponder() {
            return this;
        }

        /// <summary>
        /// Picks the handler from the runtime type of cc.Command and returns its result. Every
        /// handler returns true once it recognises the command, both in the update pass and when
        /// executing, and a command that matches no branch returns false.
        /// </summary>
        public virtual bool OnCommand(CommandContext cc) {
            // Undo and redo go to the command's system handling only when EnableSystemUndoHandling
            // is set. Otherwise this branch ends and the method returns false.
            if (cc.Command is EditUndoCommand || cc.Command is EditRedoCommand) {
                if (EnableSystemUndoHandling) {
                    return cc.Command.OnHandleSystemCommand(cc, this);
                }
            }
            else if (cc.Command is EditCopyCommand || cc.Command is EditCutCommand || cc.Command is EditPasteCommand) {
                // Copy, cut and paste are always passed to the command's own system handling, with
                // this box as the target.
                return cc.Command.OnHandleSystemCommand(cc, this);
            }

            else if (cc.Command is TextCorrectSpellingErrorCommand) {
                return OnTextCorrectSpellingErrorCommand(cc);
            }
            else if (cc.Command is TextIgnoreSpellingErrorCommand) {
                return OnTextIgnoreSpellingErrorCommand(cc);
            }

            else if (cc.Command is FormatListToggleBulletsCommand) {
                return OnFormatListToggleBulletsCommand(cc);
            }
            else if (cc.Command is FormatListToggleNumberingCommand) {
                return OnFormatListToggleNumberingCommand(cc);
            }
            else if (cc.Command is TableInsertColumnToTheRightCommand) {
                return OnTableInsertColumnToTheRightCommand(cc);
            }
            else if (cc.Command is TableInsertColumnToTheLeftCommand) {
                return OnTableInsertColumnToTheLeftCommand(cc);
            }
            else if (cc.Command is TableCellsMergeCommand) {
                return OnTableCellsMergeCommand(cc);
            }
            else if (cc.Command is TableCellsUnmergeCommand) {
                return OnTableCellsUnmergeCommand(cc);
            }
            else if (cc.Command is TableApplyPatternCommand) {
                return OnTableApplyPatternCommand(cc);
            }
            else if (cc.Command is TableEditPropertiesCommand) {
                return OnTableEditPropertiesCommand(cc);
            }
            else if (cc.Command is TableDeleteCommand) {
                return OnTableDeleteCommand(cc);
            }
            else if (cc.Command is TableInsertCommand) {
                return OnTableInsertCommand(cc);
            }
            else if (cc.Command is TableInsertRowBelowCommand) {
                return OnTableInsertRowBelowCommand(cc);
            }
            else if (cc.Command is TableInsertRowAboveCommand) {
                return OnTableInsertRowAboveCommand(cc);
            }
            else if (cc.Command is TableDeleteColumnsCommand) {
                return OnTableDeleteColumnsCommand(cc);
            }
            else if (cc.Command is TableDeleteRowsCommand) {
                return OnTableDeleteRowsCommand(cc);
            }
            else if (cc.Command is HyperlinkRemoveCommand) {
                return OnHyperlinkRemoveCommand(cc);
            }
            else if (cc.Command is HyperlinkInsertCommand) {
                return OnHyperlinkInsertCommand(cc);
            }

            else if (cc.Command is ImageInsertCommand) {
                return OnImageInsertCommand(cc);
            }

            else if (cc.Command is ControlInsertCommand) {
                return OnControlInsertCommand(cc);
            }
            else if (cc.Command is ControlInsertMatrixCommand) {
                return OnControlInsertMatrixCommand(cc);
            }
            else if (cc.Command is ControlInsertRadioButtonsCommand) {
                return OnControlInsertRadioButtonsCommand(cc);
            }
            else if (cc.Command is ControlToggleListComboBoxCommand) {
                return OnControlToggleListComboBoxCommand(cc);
            }

            else if (cc.Command is EditClearAllCommand) {
                return OnEditClearAllCommand(cc);
            }
            else if (cc.Command is EditSelectAllCommand) {
                return OnEditSelectAllCommand(cc);
            }
            else if (cc.Command is EditFindLoadSelectionCommand) {
                return OnEditFindLoadSelectionCommand(cc);
            }
            else if (cc.Command is EditFindNextCommand) {
                return OnEditFindNextCommand(cc);
            }
            else if (cc.Command is FormatToggleSubscriptCommand) {
                return OnFormatToggleSubscriptCommand(cc);
            }
            else if (cc.Command is FormatToggleSuperscriptCommand) {
                return OnFormatToggleSuperscriptCommand(cc);
            }

            else if (cc.Command is FormatToggleBoldCommand) {
                return OnFormatToggleBoldCommand(cc);
            }
            else if (cc.Command is FormatToggleItalicCommand) {
                return OnFormatToggleItalicCommand(cc);
            }
            else if (cc.Command is FormatToggleUnderlineCommand) {
                return OnFormatToggleUnderlineCommand(cc);
            }

            else if (cc.Command is FormatTextAlignLeftCommand) {
                return OnFormatTextAlignLeftCommand(cc);
            }
            else if (cc.Command is FormatTextAlignJustifyCommand) {
                return OnFormatTextAlignJustifyCommand(cc);
            }
            else if (cc.Command is FormatTextAlignRightCommand) {
                return OnFormatTextAlignRightCommand(cc);
            }
            else if (cc.Command is FormatTextAlignCenterCommand) {
                return OnFormatTextAlignCenterCommand(cc);
            }

            else if (cc.Command is FormatClearCommand) {
                return OnFormatClearCommand(cc);
            }
            else if (cc.Command is SpellingToggleEnabledCommand) {
                return OnSpellingToggleEnabledCommand(cc);
            }
            else if (cc.Command is MetaInsertIndexKeywordCommand) {
                return OnMetaInsertIndexKeywordCommand(cc);
            }
            return false;
        }
        /// <summary>
        /// Enabled only when editable and the selection start lies in a paragraph. When executed,
        /// it asks for an image path and inserts the image at the selection start. A false dialog
        /// result marks the command aborted.
        /// </summary>
        protected bool OnImageInsertCommand(CommandContext cc) {
            Paragraph p = Selection.Start.Paragraph;
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && p != null;
                return true;
            }
            GenericDialog<InsertImageDialogPage> dlg = new GenericDialog<InsertImageDialogPage>();
            bool? result = dlg.Run(this);
            if (result.IsFalse()) {
                cc.IsAborted = true;
                return true;
            }
            IUrl imagePath = dlg.Page.Content._mPath.GetControlUrl();
            CreateImageContainer(imagePath, Selection.Start);

            return true;
        }

        /// <summary>
        /// Loads the bitmap from the URL and wraps it in an InlineUIContainer inserted at `where`.
        /// The container is returned so callers can continue after its ElementEnd.
        /// </summary>
        protected InlineUIContainer CreateImageContainer(IUrl url, TextPointer where) {

            // UriSource must be set between BeginInit and EndInit for BitmapImage to take it as
            // its source.
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = url.ToSystemUri();
            bitmap.EndInit();

            // Stretch.None shows the image at its natural size instead of scaling it to the
            // layout.
            InlineUIContainer container = new InlineUIContainer(new Image() { Stretch = Stretch.None, Source = bitmap }, where);
            return container;
        }

        /// <summary>
        /// Replaces the whole document with an empty FlowDocument inside a change block; the
        /// command is always enabled.
        /// </summary>
        protected bool OnEditClearAllCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = true;
                return true;
            }
            BeginChange();
            Document = new FlowDocument();
            EndChange();
            return true;
        }



        /// <summary>
        /// Opens the find pane and fills it with the selected text. With an empty selection, the
        /// word at the caret is used. FindTextPane.Current is read after the pane-open command has
        /// run.
        /// </summary>
        protected bool OnEditFindLoadSelectionCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = true;
                return true;
            }

            PaneOpenFindPaneCommand cmd1 = new PaneOpenFindPaneCommand();
            cmd1.ExecuteOn(this);

            string loadText = Selection.Text;
            if (loadText == "")
                loadText = Selection.GetCurrentWord();

            FindTextPane.Current.FindText = loadText;
            return true;
        }

        /// <summary>
        /// Passes the command on to the active find pane, and is enabled only while such a pane
        /// exists.
        /// </summary>
        protected bool OnEditFindNextCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = FindTextPane.Current != null;
                return true;
            }

            cc.Command.ExecuteOn(FindTextPane.Current);
            return true;
        }
        /// <summary>
        /// Enabled only while a find pane exists. When executed, the command goes on to that pane.
        /// </summary>
        protected bool OnEditFindReplaceAllCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = FindTextPane.Current != null;
                return true;
            }

            cc.Command.ExecuteOn(FindTextPane.Current);
            return true;
        }

        /// <summary>
        /// Works the same as the replace-all handler above: enabled only with a find pane, and the
        /// command is passed to that pane.
        /// </summary>
        protected bool OnEditFindReplaceNextCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = FindTextPane.Current != null;
                return true;
            }

            cc.Command.ExecuteOn(FindTextPane.Current);
            return true;
        }


        /// <summary>
        /// Selects the whole document; always enabled.
        /// </summary>
        protected bool OnEditSelectAllCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = true;
                return true;
            }
            SelectAll();
            return true;
        }


        /// <summary>
        /// Walks the document one context position at a time. A position is yielded when the symbol
        /// just behind it is an element start and its parent is a Run, which is the first content
        /// position of each Run, in document order.
        /// </summary>
        public IEnumerable<TextPointer> GetAllRunPointers() {
            TextPointer position = this.Document.ContentStart;
            while (position != null) {
                if (position.GetPointerContext(LogicalDirection.Backward) == TextPointerContext.ElementStart && position.Parent is Run) {
                    yield return position;
                }
                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }

            yield break;
        }

        /// <summary>
        /// Yields Run start positions the same way as GetAllRunPointers, but skips every Run before
        /// the one holding the selection start. From that Run on, all later Runs are yielded.
        /// </summary>
        public IEnumerable<TextPointer> GetAllRunPointersFromSelectionForward() {
            TextPointer position = this.Document.ContentStart;

            bool seenStart = false;
            while (position != null) {
                if (position.GetPointerContext(LogicalDirection.Backward) == TextPointerContext.ElementStart && position.Parent is Run) {
                    // Runs are matched against the selection start by their parent element. When
                    // the selection start's parent is not a Run, no Run matches and nothing is
                    // yielded.
                    bool isStart = position.Parent.Equals(Selection.Start.Parent);
                    if (!seenStart && !isStart) {
                        position = position.GetNextContextPosition(LogicalDirection.Forward);
                        continue;
                    }

                    if (isStart)
                        seenStart = true;

                    yield return position;
                }
                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }

            yield break;
        }

        #region IFindTextTarget Members
        bool IFindTextTarget.IsReadOnly {
            get { return this.IsReadOnly; }
        }

        /// <summary>
        /// Searches Run by Run from the selection forward and selects the first match. When nothing
        /// is found before the end, the selection moves to the document start and the search runs
        /// once more. A search that already started at the document start, or has wrapped once,
        /// returns false.
        /// </summary>
        public bool FindText(IFindTextSource options) {
            bool wrapped = false;

            while (true) {
                foreach (TextPointer pointer in GetAllRunPointersFromSelectionForward()) {
                    Run run = pointer.Parent as Run;
                    // Searching normally starts at offset 0 of each Run. In the Run that holds the
                    // selection end, it starts at that end, so a repeated search moves past the
                    // current match; with end at offset 5 of "hello hello", the search begins at
                    // offset 5.
                    int lastInRun = 0;
                    if (run == Selection.End.Parent) {
                        lastInRun = pointer.GetOffsetToPosition(Selection.End);
                    }
                    int matchLength;
                    // The source returns the match index within the Run text, or -1, and reports
                    // the match length. Index 6 with length 5 selects offsets 6 to 11 from the
                    // Run's first content position.
                    int index = options.Find(run.Text, lastInRun, out matchLength);
                    if (index != -1) {
                        // Select the match
                        TextPointer start = pointer.GetPositionAtOffset(index);
                        TextPointer end = pointer.GetPositionAtOffset(index + matchLength);
                        Selection.Select(start, end);
                        Focus();
                        return true;
                    }

                }
                // Not found. If the search started at the document start, stop here
                if (Selection.Start.CompareTo(Document.ContentStart) == 0)
                    return false;

                // Stops after one wrap so a document without a match cannot loop forever.
                if (wrapped)
                    return false;

                // Select the content start so it will be the start.
                wrapped = true;
                // Collapses the selection to the document start, which the next pass of
                // GetAllRunPointersFromSelectionForward uses as its starting point.
                Selection.Select(Document.ContentStart, Document.ContentStart);
            }
        }

        public int ReplaceAllText(IFindTextSource options) {
            BeginChange();
            EndChange();
            Focus();
            return 0;

        }

        /// <summary>
        /// Replaces the selection only when it matches the search. In both cases the next match is
        /// then found, so the call advances through the document. Returns whether a replacement was
        /// made.
        /// </summary>
        public bool ReplaceText(IFindTextSource options) {

            if (!options.Matches(Selection.Text)) {
                FindText(options);
                return false;
            }

            BeginChange();
            Selection.Text = options.FindReplaceText;
            EndChange();

            FindText(options);

            Focus();
            return true;
        }
        #endregion


        /// <summary>
        /// Removes the table that holds the selection from its parent block collection.
        /// </summary>
        protected bool OnTableDeleteCommand(CommandContext cc) {
            Table t = Selection.GetPrimaryBlock<Table>();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && t != null;
                return true;
            }
            t.SiblingBlocks.Remove(t);
            return true;
        }


        /// <summary>
        /// Enabled only when the table has a table pattern, which is then applied to the table
        /// inside one change block.
        /// </summary>
        protected bool OnTableApplyPatternCommand(CommandContext cc) {
            Table t = Selection.GetPrimaryBlock<Table>();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && t != null && t.GetTablePattern() != null;
                return true;
            }

            BeginChange();
            t.GetTablePattern().ApplyPattern(t);
            EndChange();

            return true;
        }


        /// <summary>
        /// Marks the table as the operated element in Table mode, then opens the properties pane,
        /// which reads that shared state.
        /// </summary>
        protected bool OnTableEditPropertiesCommand(CommandContext cc) {
            Table t = Selection.GetPrimaryBlock<Table>();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && t != null && t != null;
                return true;
            }

            CustomApplication.OperateOnElement = t;
            CustomApplication.OperateOn = OperateOn.Table;
            new PaneOpenPropertiesPaneCommand().ExecuteOn(this);
            return true;
        }

        /// <summary>
        /// Asks for a table's size, spacing, header, footer, pattern and style, builds it with
        /// TextTableFactory, inserts it after the current block, and selects the whole new table.
        /// </summary>
        protected bool OnTableInsertCommand(CommandContext cc) {
            Block b = Selection.GetPrimaryBlock();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && b != null;
                return true;
            }

            GenericDialog<InsertTableDialogPage> dlg = new GenericDialog<InsertTableDialogPage>();
            dlg.InitializeComponent();
            // The pattern list is filled from the patterns defined for this document, and the
            // style list from the styles defined for Table.
            dlg.Page.Table.LoadDefined(Document);
            dlg.Page.StyleTable.LoadDefined(typeof(Table));

            bool? result = dlg.Run(this);
            if (result.IsFalse()) {
                cc.IsAborted = true;
                return true;
            }
            else {
                int rowCount = dlg.Page.Content.registry_all_RowCount.GetControlInt(1);
                int columnCount = dlg.Page.Content.registry_all_ColumnCount.GetControlInt(1);
                double cellSpacing = dlg.Page.Content.registry_all_CellSpacing.GetControlInt(0);
                bool hasHeader = dlg.Page.Content.registry_false_HeaderRow.GetControlBool(false);
                bool hasFooter = dlg.Page.Content.registry_false_FooterRow.GetControlBool(false);

                TextTableFactory ttf = new TextTableFactory();
                ttf.RowCount = rowCount;
                ttf.ColumnCount = columnCount;
                ttf.EnableFooter = hasFooter;
                ttf.EnableHeader = hasHeader;
                ttf.CellSpacing = cellSpacing;
                ttf.TablePattern = dlg.Page.Table.SelectedTablePattern;
                ttf.TableStyle = dlg.Page.StyleTable.SelectedStyle;

                Table t = ttf.Generate();
                // The new table becomes the next sibling of the block that holds the selection.
                b.SiblingBlocks.InsertAfter(b, t);

                Selection.Select(t.ElementStart, t.ElementEnd);
                Focus();

                return true;
            }
        }

        /// <summary>
        /// Merges the selected cells into the primary cell. Its spans are read before the covered
        /// cells are removed, then set on the surviving cell; a selection of 2 rows by 3 columns
        /// gives RowSpan 2 and ColumnSpan 3.
        /// </summary>
        protected bool OnTableCellsMergeCommand(CommandContext cc) {
            TableCell b = Selection.GetPrimaryTableCell();

            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && b != null && Selection.HasMergableTableSelection();
                return true;
            }

            // Enabled only when HasMergableTableSelection holds, so a selection is present when
            // the handler runs.
            TableSelection? covered = Selection.GetTableSelection();
            int oldRowSpan = covered.Value.RowSpan;
            int oldColumnSpan = covered.Value.ColumnSpan;

            BeginChange();

            b.GetRowGroup().RemoveMergedCells(covered.Value);
            b.RowSpan = oldRowSpan;
            b.ColumnSpan = oldColumnSpan;

            EndChange();

            return true;
        }

        /// <summary>
        /// Splits the merged cell under the selection. The covered range is first filled with
        /// separate cells, and then the primary cell is reset to a single row and column.
        /// </summary>
        protected bool OnTableCellsUnmergeCommand(CommandContext cc) {
            TableCell b = Selection.GetPrimaryTableCell();

            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && b != null && Selection.HasUnmergableTableSelection();
                return true;
            }

            TableSelection? covered = Selection.GetCoveredTableSelection();
            int oldRowSpan = covered.Value.RowSpan;
            int oldColumnSpan = covered.Value.ColumnSpan;

            BeginChange();

            b.GetRowGroup().AddUnmergedCells(covered.Value);
            b.RowSpan = 1;
            b.ColumnSpan = 1;

            EndChange();

            return true;
        }
        #endregion


        #region indexKeyword
        /// <summary>
        /// Instance wrapper over the attached IsSearchable property.
        /// </summary>
        public bool IsSearchable {
            get { return (bool)GetValue(IsSearchableProperty); }
            set { SetValue(IsSearchableProperty, value); }
        }

        private static object IsSearchableReadCallBack(DependencyObject d, object value) {
            return value;
        }

        /// <summary>
        /// Inserts an index keyword marker at the start of the current word. The marker is a
        /// UserControl styled "IndexKeyword" whose content is the word, or the selected text when
        /// the selection is not a caret. The marker is then selected and opened in the properties
        /// pane.
        /// </summary>
        protected bool OnMetaInsertIndexKeywordCommand(CommandContext cc) {
            Run b = Selection.Start.Parent as Run;

            if (cc.InUpdate) {
                cc.IsEnabled = !this.IsReadOnly && b != null;
                return true;
            }

            // The word range is computed before the selection is collapsed, because the collapse
            // below moves the selection to the word start.
            TextRange startTextRange = Selection.ToWordRange();

            string initialText = startTextRange.Text;
            if (!Selection.IsCaret())
                initialText = Selection.Text;
            Selection.Select(startTextRange.Start, startTextRange.Start);

            UserControl canvas = new UserControl();
            canvas.SetStyleReference("IndexKeyword");

            // Falls back to placeholder content when IsNull reports no text.
            if (initialText.IsNull())
                initialText = "My keyword";

            canvas.Content = initialText;
            // The container goes at the collapsed selection and is then selected whole, so the
            // properties pane edits the new marker.
            InlineUIContainer container = new InlineUIContainer(canvas, Selection.Start);
            Selection.Select(container.ElementStart, container.ElementEnd);

            CustomApplication.OperateOnElement = canvas;
            CustomApplication.OperateOn = OperateOn.Element;
            new PaneOpenPropertiesPaneCommand().ExecuteOn(this);

            return true;
        }
        #endregion

        #region Harvested from BELRIDOR.AppLibrary
        /// <summary>
        /// Enabling and executing both go to the command's system command. The check state is true
        /// when the enclosing list item inherits a numbered marker style.
        /// </summary>
        protected bool OnFormatListToggleNumberingCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !this.IsReadOnly && cc.Command.SystemCommand.CanExecute(null, this);

                // The marker style is read through the enclosing ListItem. Null or UnsetValue,
                // such as text outside a list or a mixed selection, leaves the button unchecked.
                object o = Selection.GetInheritedPropertyValue<ListItem>(List.MarkerStyleProperty);
                cc.IsChecked = o != null && o != DependencyProperty.UnsetValue && ((TextMarkerStyle) o).IsNumber();
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Same as numbering, but checked when the inherited marker style is a bullet style.
        /// </summary>
        protected bool OnFormatListToggleBulletsCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !this.IsReadOnly && cc.Command.SystemCommand.CanExecute(null, this);

                object o = Selection.GetInheritedPropertyValue<ListItem>(List.MarkerStyleProperty);
                cc.IsChecked = o != null && o != DependencyProperty.UnsetValue && (((TextMarkerStyle) o).IsBullet());
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Checked when the selection's text alignment is Left. TextRange.GetPropertyValue returns
        /// UnsetValue when the selection mixes alignments, and then nothing is checked.
        /// </summary>
        protected bool OnFormatTextAlignLeftCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && cc.Command.SystemCommand.CanExecute(null, this);
                object o = Selection.GetPropertyValue(TextBlock.TextAlignmentProperty);
                cc.IsChecked = o != DependencyProperty.UnsetValue && ((TextAlignment) o) == TextAlignment.Left;
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Right-alignment version of the handler above.
        /// </summary>
        protected bool OnFormatTextAlignRightCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && cc.Command.SystemCommand.CanExecute(null, this);
                object o = Selection.GetPropertyValue(TextBlock.TextAlignmentProperty);
                cc.IsChecked = o != DependencyProperty.UnsetValue && ((TextAlignment) o) == TextAlignment.Right;
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Center-alignment version of the alignment handler.
        /// </summary>
        protected bool OnFormatTextAlignCenterCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && cc.Command.SystemCommand.CanExecute(null, this);
                object o = Selection.GetPropertyValue(TextBlock.TextAlignmentProperty);
                cc.IsChecked = o != DependencyProperty.UnsetValue && ((TextAlignment) o) == TextAlignment.Center;
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Justify version of the alignment handler.
        /// </summary>
        protected bool OnFormatTextAlignJustifyCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && cc.Command.SystemCommand.CanExecute(null, this);
                object o = Selection.GetPropertyValue(TextBlock.TextAlignmentProperty);
                cc.IsChecked = o != DependencyProperty.UnsetValue && ((TextAlignment) o) == TextAlignment.Justify;
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Enabled in a paragraph with non-empty selected text. When executed, it wraps the
        /// selection in a new Hyperlink whose URI comes from the dialog's path field.
        /// </summary>
        protected bool OnHyperlinkInsertCommand(CommandContext cc) {
            Paragraph b = Selection.GetPrimaryBlock<Paragraph>();

            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && b != null && !Selection.Text.IsNull();
                return true;
            }

            GenericDialog<InsertHyperlinkDialogPage> dlg = new GenericDialog<InsertHyperlinkDialogPage>();
            bool? result = dlg.Run(this);
            if (result.IsFalse()) {
                cc.IsAborted = true;
                return true;
            }

            Hyperlink hyperlink = new Hyperlink(Selection.Start, Selection.End);
            IUrl path = dlg.Page.Content._mPath.GetControlUrl();
            hyperlink.NavigateUri = path.ToSystemUri();

            return true;
        }

        /// <summary>
        /// Unwraps the hyperlink under the selection: its inlines move out one by one right after
        /// it, and then the hyperlink itself is removed.
        /// </summary>
        protected bool OnHyperlinkRemoveCommand(CommandContext cc) {
            Hyperlink hyperlink = Selection.GetHyperlink();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && hyperlink != null;
                return true;
            }

            BeginChange();
            Inline hyperlinkRemoveCommandPosition = hyperlink;
            // A snapshot of the child inlines is taken because they are moved while iterating.
            // Each one goes after the previous one, which keeps order: link[A,B] becomes link, A,
            // B and then A, B.
            foreach (Inline inlines in hyperlink.Inlines.ToArray()) {
                inlines.SiblingInlines.Remove(inlines);
                hyperlink.SiblingInlines.InsertAfter(hyperlinkRemoveCommandPosition, inlines);
                hyperlinkRemoveCommandPosition = inlines;
            }
            hyperlink.SiblingInlines.Remove(hyperlink);

            EndChange();

            return true;
        }



        /// <summary>
        /// Flips the built-in spell checker on this box. The check state mirrors
        /// SpellCheck.IsEnabled.
        /// </summary>
        protected bool OnSpellingToggleEnabledCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly;
                cc.IsChecked = this.SpellCheck.IsEnabled;
                return true;
            }

            this.SpellCheck.IsEnabled = (!this.SpellCheck.IsEnabled);
            return true;
        }

        /// <summary>
        /// Enabled only when the command carries an argument, which is passed to the system command
        /// when it runs.
        /// </summary>
        protected bool OnTextCorrectSpellingErrorCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && (cc.Command.Argument != null);
                return true;
            }
            cc.Command.SystemCommand.Execute(cc.Command.Argument, this);
            return true;
        }

        /// <summary>
        /// Ignoring an error needs only an editable box; any argument is passed through to the
        /// system command unchanged.
        /// </summary>
        protected bool OnTextIgnoreSpellingErrorCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !this.IsReadOnly;
                return true;
            }

            cc.Command.SystemCommand.Execute(cc.Command.Argument, this);
            return true;
        }

        #endregion


        /// <summary>
        /// Inserts the control built by the dialog page at the selection start, inside its own
        /// InlineUIContainer.
        /// </summary>
        protected bool OnControlInsertCommand(CommandContext cc) {
            Paragraph p = Selection.Start.Paragraph;
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && p != null;
                return true;
            }

            GenericDialog<InsertControlDialogPage> dlg = new GenericDialog<InsertControlDialogPage>();
            bool? result = dlg.Run(this);
            if (result.IsFalse()) {
                cc.IsAborted = true;
                return true;
            }

            CreateControlContainer(dlg.Page.CreateControl(), Selection.Start);

            return true;
        }

        /// <summary>
        /// Inserts the blocks built by the dialog right after the paragraph that holds the
        /// selection start.
        /// </summary>
        protected bool OnControlInsertRadioButtonsCommand(CommandContext cc) {
            Block b = Selection.Start.Paragraph;
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && b != null;
                return true;
            }

            GenericDialog<InsertRadioButtonsDialogPage> dlg = new GenericDialog<InsertRadioButtonsDialogPage>();
            bool? result = dlg.Run(this);
            if (result.IsFalse()) {
                cc.IsAborted = true;
                return true;
            }

            InsertBlocks(b, dlg.Page.NewBlocks);

            return true;
        }

        /// <summary>
        /// Wraps a control in an InlineUIContainer at the given position and returns it.
        /// </summary>
        protected InlineUIContainer CreateControlContainer(Control ctrl, TextPointer where) {
            InlineUIContainer container = new InlineUIContainer(ctrl, where);
            return container;
        }

        /// <summary>
        /// Works like the radio-button insert: the dialog's new blocks go after the current
        /// paragraph.
        /// </summary>
        protected bool OnControlInsertMatrixCommand(CommandContext cc) {
            Block b = Selection.Start.Paragraph;
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && b != null;
                return true;
            }

            GenericDialog<InsertMatrixDialogPage> dlg = new GenericDialog<InsertMatrixDialogPage>();
            bool? result = dlg.Run(this);
            if (result.IsFalse()) {
                cc.IsAborted = true;
                return true;
            }

            InsertBlocks(b, dlg.Page.NewBlocks);

            return true;
        }

        /// <summary>
        /// Converts the selected embedded ListBox into a ComboBox or back. The check state is true
        /// when the current control is a ComboBox.
        /// </summary>
        protected bool OnControlToggleListComboBoxCommand(CommandContext cc) {
            UIElement embedded = Selection.GetPrimaryEmbedded();
            if (cc.InUpdate) {
                cc.IsEnabled = !this.IsReadOnly && (embedded as ListBox != null || embedded as ComboBox != null);
                cc.IsChecked = embedded as ComboBox != null;
                return true;
            }

            // Copies the name (only when it is not null), the tag and each ListBoxItem's name, tag
            // and content into new ComboBoxItems. Items of any other type are dropped, and the new
            // control takes the old one's place.
            if (embedded as ListBox != null) {
                var list = embedded as ListBox;
                var combo = new ComboBox();
                if (!list.Name.IsNull()) {
                    combo.Name = list.Name;
                }
                combo.Tag = list.Tag;
                foreach (var item in list.Items) {
                    var li = item as ListBoxItem;
                    if (li != null) {
                        var ci = new ComboBoxItem();
                        if (!li.Name.IsNull()) {
                            ci.Name = li.Name;
                        }
                        ci.Tag = li.Tag;
                        ci.Content = li.Content;
                        combo.Items.Add(ci);
                    }
                }
                // A combo box shows its selected item, so the first item is selected whenever
                // there is one.
                if (combo.Items.Count > 0)
                    combo.SelectedIndex = 0;
                list.ReplaceWith(combo);
                return true;
            }
            // The reverse conversion copies the same fields into ListBoxItems, with no selection
            // set.
            if (embedded as ComboBox != null) {
                var combo = embedded as ComboBox;
                var list = new ListBox();
                if (!combo.Name.IsNull()) {
                    list.Name = combo.Name;
                }
                list.Tag = combo.Tag;
                foreach (var item in combo.Items) {
                    var ci = item as ComboBoxItem;
                    if (ci != null) {
                        var li = new ListBoxItem();
                        if (!ci.Name.IsNull()) {
                            li.Name = ci.Name;
                        }
                        li.Tag = ci.Tag;
                        li.Content = ci.Content;
                        list.Items.Add(li);
                    }
                }
                combo.ReplaceWith(list);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Deletes the selected rows, removes row groups left with no cells, and removes the table
        /// when no cells remain. The table pattern is then reapplied, all inside one change block.
        /// </summary>
        protected bool OnTableDeleteRowsCommand(CommandContext cc) {
            TableRow t = Selection.GetPrimaryBlock<TableRow>();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && t != null;
                return true;
            }

            BeginChange();

            Table tbb = Selection.GetPrimaryBlock<Table>();
            // The rows are copied into a list first, because removing them changes the document
            // that the enumeration walks.
            List<TableRow> cellsToRemove = Selection.EnumerateBlocks<TableRow>().ToList();
            foreach (var cell in cellsToRemove) {
                var parent = (cell.Parent as TableRowGroup);
                int rowIndex = parent.Rows.IndexOf(cell);
                parent.Rows.Remove(cell);
                // The index is taken before removal, so the merged cells left in the group can
                // adjust to the row that was deleted at that index.
                foreach (TableCell merged in parent.EnumerateMergedCells()) {
                    merged.RowWasDeleted(rowIndex);
                }
            }

            // A snapshot lets empty groups be removed from RowGroups while looping.
            var tableCollection = tbb.RowGroups.ToArray();
            foreach (var cell in tableCollection) {
                if (cell.EnumerateCells().FirstOrDefault() == null)
                    tbb.RowGroups.Remove(cell);
            }

            if (tbb.EnumerateCells().FirstOrDefault() == null)
                tbb.SiblingBlocks.Remove(tbb);

            tbb.ReapplyTablePattern();

            EndChange();
            return true;
        }

        /// <summary>
        /// Inserts an empty row after the current row (offset 1).
        /// </summary>
        protected bool OnTableInsertRowBelowCommand(CommandContext cc) {
            TableRow t = Selection.GetPrimaryBlock<TableRow>();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && t != null;
                return true;
            }

            InsertRow(t, 1);
            return true;
        }

        /// <summary>
        /// Inserts an empty row before the current row (offset 0).
        /// </summary>
        protected bool OnTableInsertRowAboveCommand(CommandContext cc) {
            TableRow t = Selection.GetPrimaryBlock<TableRow>();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && t != null;
                return true;
            }

            InsertRow(t, 0);
            return true;
        }


        /// <summary>
        /// Adds an empty row next to `target`: dx 0 inserts above and dx 1 below, so with target at
        /// index 2 and dx 1 the new row lands at index 3. The new row is a clone of the target, so
        /// its cell formatting carries over.
        /// </summary>
        public void InsertRow(TableRow target, int dx) {
            var rowGroup = target.Parent as TableRowGroup;
            var table = rowGroup.Parent as Table;

            TableRow newRow = target.Clone<TableRow>();
            int rowIndex = rowGroup.Rows.IndexOf(target);
            int where = rowIndex + dx;
            // Every cloned cell is reset to span 1 and a single empty paragraph, so no content or
            // merge carries over.
            foreach (TableCell cell in newRow.Cells) {
                cell.ColumnSpan = 1;
                cell.RowSpan = 1;
                cell.Blocks.Clear();
                cell.Blocks.Add(new Paragraph(new Run("")));
            }

            // The row is padded with blank cells until it has as many cells as the table has
            // columns, since a row that held merged cells can have fewer cells.
            while (newRow.Cells.Count < table.Columns.Count) {
                TableCell cellToAdd = new TableCell();
                cellToAdd.Blocks.Add(new Paragraph(new Run("")));
                newRow.Cells.Add(cellToAdd);
            }

            BeginChange();
            // Merged cells in the group adjust to the new row before it is inserted, visited in
            // reverse order.
            foreach (TableCell cell in rowGroup.EnumerateMergedCells().Reverse()) {
                cell.PatchNewRow(newRow, where);
            }
            rowGroup.Rows.Insert(where, newRow);

            table.ReapplyTablePattern();

            EndChange();
        }

        /// <summary>
        /// Clears all formatting properties on the selection; only needs an editable box.
        /// </summary>
        protected bool OnFormatClearCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly;
                return true;
            }
            Selection.ClearAllProperties();
            return true;
        }

        /// <summary>
        /// Enabled when the system bold command can run. Checked when the selection's font weight
        /// has a value whose name is not "Normal".
        /// </summary>
        protected bool OnFormatToggleBoldCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && cc.Command.SystemCommand.CanExecute(null, this);

                object o = Selection.GetPropertyValue(TextElement.FontWeightProperty);
                // Any weight other than Normal (bold, semibold and so on) counts as checked, and a
                // mixed selection (UnsetValue) does not.
                cc.IsChecked = o != DependencyProperty.UnsetValue && o.ToString() != "Normal";
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Checked when the font style has a value whose name is not "Normal", so italic and
        /// oblique both count. Only editability gates enabling.
        /// </summary>
        protected bool OnFormatToggleItalicCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly;
                object o = Selection.GetPropertyValue(TextElement.FontStyleProperty);
                cc.IsChecked = o != DependencyProperty.UnsetValue && o.ToString() != "Normal";
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Only the first decoration in the collection is tested. When the property is missing or
        /// mixed, IsChecked is not set in this pass.
        /// </summary>
        protected bool OnFormatToggleUnderlineCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly;
                object o = Selection.GetPropertyValue(Inline.TextDecorationsProperty);
                TextDecorationCollection tdc = o as TextDecorationCollection;
                if (tdc != null) {
                    foreach (TextDecoration td in tdc) {
                        cc.IsChecked = tdc != null && td.Location == TextDecorationLocation.Underline;
                        break;
                    }
                }

                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Subscript and superscript go straight to their system commands for both enabling and
        /// executing.
        /// </summary>
        protected bool OnFormatToggleSubscriptCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && cc.Command.SystemCommand.CanExecute(null, this);
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        protected bool OnFormatToggleSuperscriptCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && cc.Command.SystemCommand.CanExecute(null, this);
                return true;
            }
            cc.Command.SystemCommand.Execute(null, this);
            return true;
        }

        /// <summary>
        /// Deletes every column covered by the table selection in one change block, removes the
        /// table when no cells remain, and reapplies its pattern.
        /// </summary>
        protected bool OnTableDeleteColumnsCommand(CommandContext cc) {
            TableCell c = Selection.GetPrimaryBlock<TableCell>();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && c != null;
                return true;
            }

            BeginChange();

            Table table = Selection.GetPrimaryBlock<Table>();
            TableSelection? covered = Selection.GetTableSelection();
            // Columns are removed from the highest index down, so removing one never shifts the
            // index of a column still to be processed.
            for (int column = covered.Value.EndColumn; column >= covered.Value.StartColumn; column--) {
                foreach (TableRowGroup rowGroup in table.RowGroups) {
                    foreach (TableRow row in rowGroup.Rows.Reverse()) {
                        int rowIndex = rowGroup.Rows.IndexOf(row);
                        // The cell at this column index is looked up, along with any merged cell
                        // that covers the position. When neither exists and the row has enough
                        // cells, the cell at that position in the list is used.
                        TableCell cell = row.FindCellAtColumn(column);
                        TableCell covering = rowGroup.FindCellCovering(rowIndex, column);
                        if (cell == null && covering == null && column < row.Cells.Count)
                            cell = row.Cells[column];

                        // Removes the cell that starts in this column. When none does, the merged
                        // cells in the row adjust to the deleted column instead.
                        if (cell != null) {
                            row.RemoveCell(cell);
                        }
                        else {
                            foreach (TableCell merged in row.EnumerateMergedCells()) {
                                merged.ColumnWasDeleted(column);
                            }
                        }
                    }
                }
                // The column definition is removed only after every row group has been processed.
                table.DeleteColumnAt(column);
            }

            if (table.EnumerateCells().FirstOrDefault() == null)
                table.SiblingBlocks.Remove(table);

            table.ReapplyTablePattern();

            EndChange();
            return true;
        }

        /// <summary>
        /// Inserts an empty column right of the current cell (offset 1).
        /// </summary>
        protected bool OnTableInsertColumnToTheRightCommand(CommandContext cc) {
            TableCell c = Selection.GetPrimaryTableCell();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && c != null;
                return true;
            }

            InsertColumn(c, 1);
            return true;
        }

        /// <summary>
        /// Inserts an empty column left of the current cell (offset 0).
        /// </summary>
        protected bool OnTableInsertColumnToTheLeftCommand(CommandContext cc) {
            TableCell c = Selection.GetPrimaryTableCell();
            if (cc.InUpdate) {
                cc.IsEnabled = !IsReadOnly && c != null;
                return true;
            }

            InsertColumn(c, 0);
            return true;
        }

        /// <summary>
        /// Adds an empty column at the current cell's index plus dx. Column definitions are padded
        /// so the insert index exists, then each row gets a blank cell there unless a merged cell
        /// spans that position, in which case that cell is widened instead.
        /// </summary>
        public void InsertColumn(TableCell target, int dx) {
            Table table = target.FindVisualAncestor<System.Windows.Documents.Table>();
            int columnIndex = target.GetColumnIndex();
            int where = columnIndex + dx;

            BeginChange();
            // Pads the column list until it has at least `where` entries, because Columns.Insert
            // needs `where` to be no greater than Count.
            while (where > table.Columns.Count) {
                table.Columns.Add(new System.Windows.Documents.TableColumn());
            }
            table.Columns.Insert(where, new System.Windows.Documents.TableColumn());

            TableColumn refColumn = table.Columns[columnIndex];
            // Each row group first builds one blank template cell per row, then inserts or widens
            // row by row, taking its template in the same order.
            foreach (TableRowGroup rowGroup in table.RowGroups) {
                int templateIndex = 0;
                List<TableCell> buildCells = new List<TableCell>();
                foreach (TableRow row in rowGroup.Rows) {
                    System.Windows.Documents.TableCell newCell;
                    // When the row has a cell at the insert index, a clone keeps its formatting
                    // with spans reset to 1; otherwise a plain new cell is used. Either way it
                    // holds only one empty paragraph.
                    if (where < row.Cells.Count) {
                        TableCell fromCell = row.Cells[where];
                        newCell = fromCell.Clone<TableCell>();
                        newCell.ColumnSpan = 1;
                        newCell.RowSpan = 1;
                    }
                    else {
                        newCell = new TableCell();
                    }
                    newCell.Blocks.Clear();
                    newCell.Blocks.Add(new Paragraph(new Run("")));

                    buildCells.Add(newCell);
                }
                foreach (TableRow row in rowGroup.Rows) {
                    var newCell = buildCells[templateIndex++];

                    TableCell mergedCell = null;
                    // A merged cell whose column range contains `where` grows by one column; a
                    // cell at columns 1 to 3 with where 2 becomes 4 columns wide.
                    foreach (TableCell cell in row.EnumerateMergedCells()) {
                        if (cell.GetColumnIndex() <= where && where <= cell.GetEndColumnIndex()) {
                            cell.ColumnSpan += 1;
                            mergedCell = cell;
                        }
                    }

                    // A new cell goes into the row only when no merged cell was widened there.
                    if (mergedCell == null) {
                        row.Cells.Insert(where, newCell);
                    }
                }
            }

            // The table pattern is applied again so the new column takes the table's formatting.
            table.ReapplyTablePattern();

            EndChange();
        }

        /// <summary>
        /// Inserts `blocks` after `target` as siblings inside one change block, keeping their
        /// order.
        /// </summary>
        public void InsertBlocks(Block target, List<Block> blocks) {
            BeginChange();
            BlockCollection siblings = target.SiblingBlocks;
            foreach (Block block in blocks) {
                // Each block becomes the next anchor, so blocks X, Y after P give P, X, Y rather
                // than P, Y, X.
                siblings.InsertAfter(target, block);
                target = block;
            }
            EndChange();
        }
    }
}
