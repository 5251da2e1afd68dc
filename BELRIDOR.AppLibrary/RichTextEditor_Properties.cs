/*
 * Builds a WPF rich-text editor pane: one Grid holds a CustomRichTextBox for editing and a
 * FrameSimulator for previewing, and Reconfigure shows one or the other according to
 * CurrentViewMode. Opening a file loads a XamlPageFile into FlowDocument, attaches a resource
 * dictionary and applies "editing aid" styles that tint elements carrying conditions. Text-box
 * edits are recorded in the editor's OperationManager as undo/redo actions that replay the text
 * box's own stack, with WithinLoading keeping those replays from being recorded again. Saving and
 * previewing both work on a clone passed through PatchDocument, which strips the editing-aid
 * styles so the tints stay out of output. Toolbars, the context menu and property pages are
 * rebuilt from the view mode and the current selection.
 */
using BELRIDOR.FoundationLibrary;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace BELRIDOR.AppLibrary
{
    public partial class RichTextEditor : Editor
    {
        /// <summary>
        /// The mode drives which surface is visible and focused, which toolbar commands appear,
        /// what SelectedUrl and SelectionForProperties return, and which surface is rendered when
        /// saving to an image.
        /// </summary>
        public enum ViewMode
        {
            Edit,
            Preview
        }

        public CustomRichTextBox TextBox { get; private set; }
        public FrameSimulator PreviewFrame { get; private set; }
        public Grid Body { get; private set; }
        public SelectionLayer SelectionLayer { get; private set; }
        public string PageTitle { get; set; }
        /// <summary>
        /// Metadata element taken from the loaded page file; SaveDocument writes it back as the
        /// first child of the file root, ahead of the serialized document.
        /// </summary>
        public XElement MetaRoot { get; private set; }
        public ViewMode CurrentViewMode { get; private set; }
        public IUrl ResourceDictionarySource { get; private set; }
        public FlowDocument FlowDocument { get; private set; }
        /// <summary>
        /// Cached preview page. Null means the preview must be rebuilt: OnModified clears it
        /// through FlushPreview, and Reconfigure only calls Preview when it is null.
        /// </summary>
        public PageSimulator PreviewPage { get; private set; }
        /// <summary>
        /// When false, the brush factory is disabled, so SetEditingAidStyles restores each
        /// element's real style instead of tinting it.
        /// </summary>
        public bool ShowConditions { get; set; }

        public RichTextEditor()
        {
            HeaderTitle = "Rich-text Editor";

            EnableToolBar = true;
            EnableToolBarBottom = true;

            AutoRebuildContentMenu = true;

            // Starts true, so condition tints are visible as soon as a document opens.
            ShowConditions = true;
        }

        /// <summary>
        /// Children are added in order, frame, text box, then selection layer, so in the shared
        /// Grid cell the selection layer sits above the text box.
        /// </summary>
        protected override UIElement CreateContentControl()
        {
            Body = new Grid();

            PreviewFrame = new FrameSimulator();
            Body.Children.Add(PreviewFrame);

            TextBox = new CustomRichTextBox();
            TextBox.Background = Brushes.White;
            TextBox.BorderThickness = new Thickness(0);
            TextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            TextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            TextBox.AcceptsReturn = true;
            TextBox.AcceptsTab = true;
            TextBox.SpellCheck.IsEnabled = false;
            TextBox.TextChanged += TextBox_TextChanged;
            // Any caret or selection move bumps the counter, so the properties pane sees a new
            // selection.
            TextBox.SelectionChanged += delegate (object blah, RoutedEventArgs blah2) { SelectionForPropertiesChangeCount++; };
            // The last argument is false, so handlers that already marked the event handled do not
            // reach OnValueAppliedEvent.
            AddHandler(ValueAppliedEvent, new RoutedEventHandler(OnValueAppliedEvent), false);
            TextBox.SetOneWayFromSourceBinding(ContextMenuProperty, this, "ContextMenu");

            SelectionLayer = new SelectionLayer(TextBox);
            Body.Children.Add(SelectionLayer);

            return Body;
        }

        /// <summary>
        /// Bubbling routed event that carries the dependency property whose value was applied;
        /// OnValueAppliedEvent listens for it on this editor.
        /// </summary>
        public static readonly RoutedEvent ValueAppliedEvent = EventManager.RegisterRoutedEvent("ValueAppliedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RichTextEditor));

        public event RoutedEventHandler ValueApplied
        {
            add { AddHandler(ValueAppliedEvent, value); }
            remove { RemoveHandler(ValueAppliedEvent, value); }
        }

        /// <summary>
        /// The args are returned so the caller can inspect them after every handler has run.
        /// </summary>
        public ValueAppliedRoutedEventArgs RaiseValueAppliedEvent(DependencyProperty dp)
        {
            var args = new ValueAppliedRoutedEventArgs(ValueAppliedEvent, this, dp);
            RaiseEvent(args);
            return args;
        }

        /// <summary>
        /// Ignored while WithinLoading is raised, since SetEditingAids itself changes styles. Only
        /// a change to the conditions property re-tints, and then only the element that raised the
        /// event, taken from OriginalSource as a TextElement.
        /// </summary>
        private void OnValueAppliedEvent(Object sender, RoutedEventArgs args)
        {
            if (WithinLoading > 0)
                return;

            var applied = (ValueAppliedRoutedEventArgs)args;
            if (applied.Property == (DependencyProperty)ConditionProperties.ConditionsProperty)
                SetEditingAids((TextElement)args.OriginalSource);
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        protected override void InitializeToolBar(CustomToolBar menu)
        {
            // Cleared first so a mode switch replaces the buttons instead of appending a second
            // set.
            menu.Items.Clear();

            if (CurrentViewMode == ViewMode.Preview)
            {
                new ViewPreviewModeSinglePageCommand().AddTo(menu, this);
                new ViewPreviewModeTwoPageCommand().AddTo(menu, this);
                new ViewPreviewModeScrollPageCommand().AddTo(menu, this);

                Command.AddSeparator(menu);

                new ViewPageFirstCommand().AddTo(menu, this);
                new ViewPagePreviousCommand().AddTo(menu, this);
                new ViewPageCurrentCommand().AddTo(menu, this);
                new ViewPageNextCommand().AddTo(menu, this);
                new ViewPageLastCommand().AddTo(menu, this);
            }
            else
            {
                new EditPropertiesCommand().AddTo(menu, this);

                Command.AddSeparator(menu);

                new FormatToggleBoldCommand().AddTo(menu, this);
                new FormatToggleItalicCommand().AddTo(menu, this);
                new FormatToggleUnderlineCommand().AddTo(menu, this);

                Command.AddSeparator(menu);

                new FormatTextAlignLeftCommand().AddTo(menu, this);
                new FormatTextAlignCenterCommand().AddTo(menu, this);
                new FormatTextAlignRightCommand().AddTo(menu, this);
                new FormatTextAlignJustifyCommand().AddTo(menu, this);

                Command.AddSeparator(menu);

                new FormatListToggleBulletsCommand().AddTo(menu, this);
                new FormatListToggleNumberingCommand().AddTo(menu, this);
            }
        }

        protected override void InitializeToolBarBottom(CustomToolBar menu)
        {
            menu.Items.Clear();

            if (CurrentViewMode == ViewMode.Preview)
            {
                // The switch-view command appears in both modes, so the user can always return to
                // the other view.
                new TextToggleSwitchViewCommand().AddTo(menu, this);

                Command.AddSeparator(menu);

                new ViewZoomResetCommand().AddTo(menu, this);
                new ViewZoomDecreaseCommand().AddTo(menu, this);
                new ViewZoomIncreaseCommand().AddTo(menu, this);

                Command.AddSeparator(menu);

                new ViewReplayAnimationCommand().AddTo(menu, this);
            }
            else
            {
                new TextToggleSwitchViewCommand().AddTo(menu, this);

                Command.AddSeparator(menu);

                new EditPropertiesDocumentCommand().AddTo(menu, this);

                Command.AddSeparator(menu);

                new SpellingToggleEnabledCommand().AddTo(menu, this);

                new ViewToggleShowConditionsCommand().AddTo(menu, this);
            }
        }

        public override void BuildContextMenu(ContextMenu menu)
        {
            // Spelling suggestions are offered only when the selection is a bare caret sitting on
            // a misspelled word; each suggestion becomes its own correct command.
            if (TextBox.Selection.IsCaret())
            {
                var se = TextBox.GetSpellingError(TextBox.Selection.Start);
                if (se != null)
                {
                    foreach (string s in se.Suggestions)
                        new TextCorrectSpellingErrorCommand(s).AddTo(menu, this);

                    Command.AddSeparator(menu);

                    new TextIgnoreSpellingErrorCommand().AddTo(menu, this);

                    Command.AddSeparator(menu);
                }
            }

            var o = TextBox.Selection.GetPrimaryEmbedded();
            var h = TextBox.Selection.GetHyperlink();

            // At most one object-specific group is added. A hyperlink wins over an embedded
            // object, and list and combo boxes both get the same toggle command.
            if (h != null)
            {
                new HyperlinkRemoveCommand().AddTo(menu, this);

                new FileOpenSelectedCommand().AddTo(menu, this);

                Command.AddSeparator(menu);
            }
            else if (o != null && o is Image)
            {
                new FileOpenSelectedCommand().AddTo(menu, this);
                
                Command.AddSeparator(menu);
            }
            else if (o != null && o is ListBox)
            {
                new ControlToggleListComboBoxCommand().AddTo(menu, this);

                Command.AddSeparator(menu);
            }
            else if (o != null && o is ComboBox)
            {
                new ControlToggleListComboBoxCommand().AddTo(menu, this);

                Command.AddSeparator(menu);
            }

            // The clipboard, clear-format and properties items follow on every menu, whatever is
            // selected.
            new EditCutCommand().AddTo(menu, this);
            new EditCopyCommand().AddTo(menu, this);
            new EditPasteCommand().AddTo(menu, this);

            Command.AddSeparator(menu);

            new FormatClearCommand().AddTo(menu, this);

            Command.AddSeparator(menu);

            new EditPropertiesCommand().AddTo(menu, this);
            new EditPropertiesDocumentCommand().AddTo(menu, this);

            /// Debug

            if (GlobalVariables.IsInDebugMode)
            {
                Command.AddSeparator(menu);

                new DebugWalkVisualTreeCommand().AddTo(menu, this);

                // This walker is attached with the text box as its target rather than the editor.
                new DebugWalkVisualTreeRichTextCommand().AddTo(menu, TextBox);
            }
        }

        #region Utility Functions

        /// <summary>
        /// Visibility is set before the toolbars are rebuilt, since both toolbars read
        /// CurrentViewMode. Preview is built lazily, only when no cached page exists; returning to
        /// Edit reapplies the editing aids, so a change to ShowConditions shows at once.
        /// </summary>
        protected void Reconfigure()
        {
            if (CurrentViewMode == ViewMode.Edit)
            {
                TextBox.Visibility = Visibility.Visible;
                PreviewFrame.Visibility = Visibility.Collapsed;
            }
            else
            {
                TextBox.Visibility = Visibility.Collapsed;
                PreviewFrame.Visibility = Visibility.Visible;
            }
            UpdateToolbars();

            if (CurrentViewMode == ViewMode.Preview)
            {
                if (PreviewPage == null)
                    Preview();
            }
            else
                SetEditingAids();
        }

        /// <summary>
        /// Points the properties pane's primary dictionary and document at this editor's document
        /// before the base focus handling runs.
        /// </summary>
        protected override void OnPaneGotFocus()
        {
            PropertiesPane.PrimaryResourceDictionary = FlowDocument.Resources;
            PropertiesPane.PrimaryFlowDocument = FlowDocument;
            base.OnPaneGotFocus();
        }

        protected override void OnModified(object sender, EventArgs e)
        {
            base.OnModified(sender, e);
            // Every modification drops the cached preview, so the next switch to Preview rebuilds
            // it from the current document.
            FlushPreview();
        }

        /// <summary>
        /// Mirrors text-box edits into OperationManager. Changes made while WithinLoading is
        /// raised, including the replays below, return before anything is recorded. When the text
        /// box handles undo itself, nothing further is done here.
        /// </summary>
        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (WithinLoading > 0)
                return;

            SelectionForPropertiesChangeCount++;

            if (TextBox.EnableSystemUndoHandling)
                return;

            // Reads the text box's non-public pending undo action to learn what caused this
            // change.
            var pua = (UndoAction)TextBox.GetNonPublicProperty("PendingUndoAction");

            // An undo or redo started from the text box is passed on to OperationManager, so the
            // editor's stack stays in step, instead of being recorded as a new edit.
            if (pua == UndoAction.Undo)
            {
                if (OperationManager.CanUndo)
                    OperationManager.Undo(true);
                return;
            }

            if (pua == UndoAction.Redo)
            {
                if (OperationManager.CanRedo)
                    OperationManager.Redo(true);
                return;
            }

            // Clear, Merge and None add no entry; any other pending action falls through and is
            // recorded as a new change.
            if (pua == UndoAction.Clear)
                return;

            if (pua == UndoAction.Merge)
                return;

            if (pua == UndoAction.None)
                return;

            // Replays the text box's own redo with WithinLoading raised, so the TextChanged it
            // fires returns at the top instead of being recorded again; finally restores the
            // counter even if Redo throws.
            Action ra = delegate ()
            {
                try
                {
                    WithinLoading++;
                    TextBox.Redo();
                }
                finally
                {
                    WithinLoading--;
                }
            };

            Action ua = delegate ()
            {
                try
                {
                    WithinLoading++;
                    TextBox.Undo();
                }
                finally
                {
                    WithinLoading--;
                }
            };

            // The redo and undo closures are paired into one change, and each recorded change is
            // added under an operation named "Text Change".
            var ac = new ActionChange(ra, ua);
            Operation op = null;

            if (op == null)
            {
                op = new Operation(this, "Text Change");
                OperationManager.AddOperation(op);
            }
            op.AddChange(ac);
        }

        private void FlushPreview()
        {
            PreviewPage = null;
        }

        protected override void RefreshPane()
        {
            // Only a visible preview is regenerated; in Edit mode nothing is rebuilt here.
            if (CurrentViewMode == ViewMode.Preview)
                Preview();
        }

        protected override void SelectPrimary1()
        {
            if (CurrentViewMode == ViewMode.Edit)
                TextBox.Focus();
            else
                PreviewFrame.SelectPrimary();
        }

        protected override void OpenFile1(IUrl url)
        {
            try
            {
                // Held raised for the whole load and lowered in finally, even when opening throws.
                TextBox.WithinTextChanged++;

                // A new-file template is used only when its template is a XamlPageFile; any other
                // template leaves FlowDocument as it was before.
                if (url.Tag is NewFileTemplate)
                {
                    NewFileTemplate t = url.Tag as NewFileTemplate;
                    if (t.Template is XamlPageFile)
                    {
                        var pf = (XamlPageFile)t.Template.Clone();
                        pf.MakeAbsoluteLinks(url);
                        PageTitle = pf.Title;
                        MetaRoot = pf.AquireMetaRoot();
                        FlowDocument = pf.SaveToFlowDocument();
                    }
                }
                else
                {
                    // An existing file is read, its links are made absolute against its own url,
                    // and its internal state is refreshed before the title, metadata and document
                    // are taken from it.
                    using (System.IO.Stream s = FileSystem.Default.OpenFile(url))
                    {
                        var pf = new XamlPageFile();
                        pf.SourceUrl = url;
                        pf.Load(s);
                        pf.MakeAbsoluteLinks(url);
                        pf.SaveToInternal();
                        MetaRoot = pf.AquireMetaRoot();
                        PageTitle = pf.Title;
                        FlowDocument = pf.SaveToFlowDocument();
                    }
                }

                // Must follow the assignment of FlowDocument, because LoadResourceDictionary
                // merges the dictionary into FlowDocument.Resources.
                LoadResourceDictionary(url);

                FlowDocument.SerializeCustomProperties(SerializationLoop.Unserialize);
                TextBox.Document = FlowDocument;

                // Tints are applied after the document is in the text box, so conditioned elements
                // show highlighted straight away.
                SetEditingAids();
            }
            finally
            {
                TextBox.WithinTextChanged--;
            }

            TextBox.SetCustomProperties(true);
        }

        /// <summary>
        /// Any watch on the previous dictionary file is removed first. A watch is added only for a
        /// local file, and it reloads through CurrentUrl, so a change to the styles file on disk
        /// updates the open document.
        /// </summary>
        protected void LoadResourceDictionary(IUrl url)
        {
            if (ResourceDictionarySource != null)
            {
                RemoveFileWatch(ResourceDictionarySource);
                ResourceDictionarySource = null;
            }

            XamlResourceFile rf = ComputeResourceDictionary(url);
            if (rf != null)
            {
                ResourceDictionarySource = rf.SourceUrl;
                if (ResourceDictionarySource != null && ResourceDictionarySource.IsLocalFile)
                    AddFileWatch(ResourceDictionarySource, delegate { LoadResourceDictionary(CurrentUrl); });
            }

            try
            {
                TextBox.WithinTextChanged++;

                Custom.SetSourceDictionary(FlowDocument, rf);
                // The merged dictionaries are cleared before adding, so the document holds exactly
                // one merged dictionary, the one computed here.
                FlowDocument.Resources.MergedDictionaries.Clear();
                FlowDocument.Resources.MergedDictionaries.Add(rf.ResourceDictionary);
            }
            finally
            {
                TextBox.WithinTextChanged--;
            }

            // Bumped so the properties pane picks up style lists from the new dictionary.
            SelectionForPropertiesChangeCount++;
        }

        /// <summary>
        /// The first match wins: the project's shared dictionary; then a file beside the document
        /// with the same name and the resource extension; then DefaultStyles with that extension in
        /// the same folder; then ComputeSharedResourceDictionary. For a document named Intro in
        /// folder F, that is F/Intro, then F/DefaultStyles.
        /// </summary>
        protected XamlResourceFile ComputeResourceDictionary(IUrl url)
        {
            XamlResourceFile rf;

            if (ProjectEditor != null)
            {
                rf = ProjectEditor.ComputeSharedResourceDictionary();
                if (rf != null)
                    return rf;
            }

            var rUrl = url.ToExtension(FileExtensions.RalrarexResource.DefaultExtension);

            if (!rUrl.DoesFileExist())
                rUrl = url.ToFolder().AddFile("DefaultStyles", FileExtensions.RalrarexResource.DefaultExtension);
            if (rUrl.DoesFileExist())
            {
                rf = new XamlResourceFile();
                rf.Load(rUrl);
                rf.LoadInternal();
                return rf;
            }

            return ComputeSharedResourceDictionary();
        }

        /// <summary>
        /// Re-tints the whole document. WithinLoading is raised so the resulting style changes do
        /// not feed back through OnValueAppliedEvent or TextChanged. A fresh factory is made per
        /// call, set up by the overridable hook, and enabled according to ShowConditions.
        /// </summary>
        private void SetEditingAids()
        {
            try
            {
                WithinLoading++;

                var fac = new ConditionBrushFactory();
                InitializeConditionBrushFactory(fac);

                fac.IsEnabled = ShowConditions;

                SetEditingAidStyles(FlowDocument, ActionType.Set, fac);
            }
            finally
            {
                WithinLoading--;
            }
        }

        /// <summary>
        /// The same as the parameterless overload, but for a single element; used when that
        /// element's conditions change.
        /// </summary>
        private void SetEditingAids(TextElement el)
        {
            try
            {
                WithinLoading++;

                var fac = new ConditionBrushFactory();
                InitializeConditionBrushFactory(fac);

                fac.IsEnabled = ShowConditions;

                SetEditingAidStyles(el, ActionType.Set, fac);
            }
            finally
            {
                WithinLoading--;
            }
        }

        /// <summary>
        /// Empty by default; subclasses can configure the factory here before it is used.
        /// </summary>
        protected virtual void InitializeConditionBrushFactory(ConditionBrushFactory fac)
        {

        }

        public void SetEditingAidStyles(FlowDocument self, ActionType what, ConditionBrushFactory fac)
        {
            // Visits each text element of the document.
            foreach (var el in self.EnumerateTextElements<TextElement>())
                SetEditingAidStyles(el, what, fac);
        }

        /// <summary>
        /// An editing aid is a style marked IsEditingAid whose BasedOn is the element's real style.
        /// For example, a paragraph using style "Note" that carries conditions gets a new aid style
        /// based on Note, with BasedOnName "Note" and a tinted background; a reset later calls
        /// SetStyleReference("Note").
        /// </summary>
        public void SetEditingAidStyles(TextElement p, ActionType what, ConditionBrushFactory fac)
        {
            ConditionList conditions = ConditionProperties.GetConditions(p);
            bool isAid = false;
            string basedOnName = null;

            if (p.Style != null)
            {
                isAid = p.Style.GetExtendedPropertyBool("IsEditingAid");
                if (isAid)
                    basedOnName = p.Style.GetExtendedProperty("BasedOnName");
            }

            // Elements with no conditions and no aid style are left untouched.
            if ((conditions == null || conditions.Count == 0) && !isAid)
                return;

            Style baseStyle = p.Style;
            // The aid is built on the real style, not on an existing aid, so reapplying replaces
            // the tint instead of nesting aids.
            if (isAid)
                baseStyle = p.Style.BasedOn;

            object resourceName = p.LookupResourceName(baseStyle);

            // Reset is tested first, so PatchDocument can pass a null factory without
            // fac.IsEnabled being read.
            if (what == ActionType.Reset || !fac.IsEnabled || conditions == null || conditions.Count == 0)
            {
                if (!isAid)
                    return;

                // The restore order is: clear the local style when there was none; else refer to
                // the remembered name; else refer to the resource name found for the base style;
                // else assign the base style object itself.
                if (baseStyle == null)
                    p.SetValue(FrameworkContentElement.StyleProperty, DependencyProperty.UnsetValue);
                else if (basedOnName != null)
                    p.SetStyleReference(basedOnName);
                else if (resourceName != null)
                    p.SetStyleReference(resourceName);
                else
                    p.SetValue(FrameworkContentElement.StyleProperty, baseStyle);
                return;
            }

            var style = new Style(p.GetType(), baseStyle);
            style.SetExtendedProperty("IsEditingAid", true);
            // The name is kept only when it is a string, so a later restore can point back to the
            // named resource.
            if (resourceName is string)
                style.SetExtendedProperty("BasedOnName", resourceName);

            // The brush is chosen from the element's conditions and set only as the background.
            Brush brush = fac.GetBrush(conditions);
            var setter = style.AcquireSetter(TextElement.BackgroundProperty);
            setter.Value = brush;
            p.Style = style;
        }

        private void ReloadResourceDictionary()
        {
            LoadResourceDictionary(CurrentUrl);
        }

        public override object GetFirstResponder()
        {
            // In Preview, the frame decides which element responds first; in Edit, it is the text
            // box.
            if (CurrentViewMode == ViewMode.Preview)
                return PreviewFrame.GetFirstResponder();
            else
                return TextBox;
        }

        #endregion

        #region Command Handling

        public override bool OnCommand(CommandContext cc)
        {
            // Only these two commands are handled here; every other command goes to the base
            // editor.
            if (cc.Command is TextToggleSwitchViewCommand)
                return OnTextToggleSwitchViewCommand(cc);
            if (cc.Command is ViewToggleShowConditionsCommand)
                return OnViewToggleShowConditionsCommand(cc);

            return base.OnCommand(cc);
        }

        #endregion

        #region Settings

        protected override void LoadSettings1()
        {
            base.LoadSettings1();
            // Spell checking stays off when no setting has been stored.
            TextBox.SpellCheck.IsEnabled = Settings.GetBool("SpellCheck", false);
        }

        protected override void SaveSettings1()
        {
            base.SaveSettings1();
            Settings.Set("SpellCheck", TextBox.SpellCheck.IsEnabled);
        }

        #endregion

        #region File Handling

        protected override void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method)
        {
            // The type lists are ordered so that the document's current kind comes first, followed
            // by the other two page formats.
            if (HasExtensionIn(FileExtensions.RalrarexTopic.Extensions))
            {
                dlg.AddExtensionList(FileExtensions.RalrarexTopic.Type, FileExtensions.RalrarexTopic.DefaultExtension);
                dlg.AddExtensionList(FileExtensions.RalrarexSnippet.Type, FileExtensions.RalrarexSnippet.DefaultExtension);
                dlg.AddExtensionList(FileExtensions.Xaml.Type, FileExtensions.Xaml.DefaultExtension);
            }
            else if (HasExtensionIn(FileExtensions.RalrarexSnippet.Extensions))
            {
                dlg.AddExtensionList(FileExtensions.RalrarexSnippet.Type, FileExtensions.RalrarexSnippet.DefaultExtension);
                dlg.AddExtensionList(FileExtensions.RalrarexTopic.Type, FileExtensions.RalrarexTopic.DefaultExtension);
                dlg.AddExtensionList(FileExtensions.Xaml.Type, FileExtensions.Xaml.DefaultExtension);
            }
            else
            {
                dlg.AddExtensionList(FileExtensions.Xaml.Type, FileExtensions.Xaml.DefaultExtension);
                dlg.AddExtensionList(FileExtensions.RalrarexTopic.Type, FileExtensions.RalrarexTopic.DefaultExtension);
                dlg.AddExtensionList(FileExtensions.RalrarexSnippet.Type, FileExtensions.RalrarexSnippet.DefaultExtension);
            }

            // Export-only formats are offered only for SaveTo. The zip entry is tagged
            // "xamldoczip", which SaveToFile matches on url.OpenAs.
            if (method == SaveMethod.SaveTo)
            {
                dlg.AddExtensionList(FileExtensions.MsOfficeWord.Type, FileExtensions.MsOfficeWord.DefaultExtension);
                dlg.AddExtensionList(FileExtensions.Png.Type, FileExtensions.Png.DefaultExtension);
                dlg.AddExtensionList("Zip with document and screenshot", FileExtensions.Zip.DefaultExtension, "xamldoczip");
            }

            dlg.AddAll();
        }

        protected override void SaveToFile(IUrl url, SaveMethod method)
        {
            // Image targets render whichever surface is visible at the moment, not the saved
            // document.
            if (url.HasExtensionIn(FileExtensions.Image.Extensions))
            {
                BitmapSource bs = null;
                if (CurrentViewMode == ViewMode.Edit)
                    bs = TextBox.RenderToBitmap();
                else
                    bs = PreviewFrame.RenderToBitmap();

                bs.Save(url);
                return;
            }

            if (url.HasExtensionIn(FileExtensions.MsOfficeWord.Extensions))
            {
                // The Word writer is created at runtime by type name through IXamlConverter, and
                // it is given the live FlowDocument.
                var wd = AssemblyHelpers.CreateObject<IXamlConverter>("BELRIDOR.OpenOfficeLibrary.WordWriter");
                wd.Save(FlowDocument, url);
                return;
            }

            if (url.OpenAs == "xamldoczip")
            {
                // Switches to Edit first, because the screenshot below is taken from the text box.
                if (CurrentViewMode != ViewMode.Edit)
                {
                    CurrentViewMode = ViewMode.Edit;
                    Reconfigure();
                }

                var name = "Untitled";
                if (CurrentUrl != null)
                    name = CurrentUrl.NameWithoutExtension;

                // The page and its screenshot go to temporary files named after the current file
                // (or "Untitled"), are zipped into the target url, and are then deleted.
                var temp1 = FileSystem.Default.GenerateTemporary(name, "xaml");
                SaveDocument(temp1, SaveMethod.SaveTo);
                var temp2 = FileSystem.Default.GenerateTemporary(name, "png");
                var bs = TextBox.RenderToBitmap();
                bs.Save(temp2);
                var list = new IUrl[] { temp1, temp2 };

                FileSystem.Default.WriteZip(url, list);

                FileSystem.Default.DeleteFile(temp1);
                FileSystem.Default.DeleteFile(temp2);
                return;
            }

            SaveDocument(url, method);
        }

        /// <summary>
        /// Works on a clone so stripping editing aids and serializing custom properties leave the
        /// live document unchanged.
        /// </summary>
        protected void SaveDocument(IUrl url, SaveMethod method)
        {
            FlowDocument doc = FlowDocument.Clone<FlowDocument>();

            PatchDocument(doc);

            doc.SerializeCustomProperties(SerializationLoop.Serialize);

            using (System.IO.Stream mem = new System.IO.MemoryStream())
            {
                var xs = new XmlWriterSettings();
                xs.Encoding = System.Text.Encoding.UTF8;
                xs.NewLineOnAttributes = true;
                xs.Indent = true;

                using (XmlWriter xw = XmlWriter.Create(mem, xs))
                {
                    XamlWriter.Save(doc, xw);
                    xw.Flush();
                    mem.Flush();
                    mem.Position = 0;

                    using (System.IO.StreamReader rdr = new System.IO.StreamReader(mem))
                    {
                        var val = rdr.ReadToEnd();
                        // Every "{}{}" sequence is removed from the serialized XAML text before it
                        // is parsed.
                        val = val.Replace("{}{}", "");

                        XDocument xdoc;
                        using (System.IO.StringReader xrdr = new System.IO.StringReader(val))
                        {
                            xdoc = XDocument.Load(xrdr);
                        }

                        XElement root = xdoc.Root;
                        // The root is detached from its XDocument because LINQ to XML copies an
                        // element that still has a parent when it is added elsewhere.
                        root.Remove();

                        var file = new XamlPageFile();
                        file.Title = PageTitle;
                        file.SourceUrl = url;

                        // The new file's root is emptied and then filled with the metadata
                        // followed by the document, and links are made relative to the target url
                        // before saving.
                        file.Document.Root.RemoveNodes();
                        file.Document.Root.Add(MetaRoot);
                        file.Document.Root.Add(root);

                        file.MakeRelativeLinks(url);
                        file.PreserveTabs();

                        file.Save(url);
                    }
                }
            }
        }

        #endregion

        #region Preview

        /// <summary>
        /// Builds the preview from a patched and compiled clone, so the live document keeps its
        /// tints. Setting PreviewPage marks the preview as current until FlushPreview clears it.
        /// </summary>
        protected void Preview()
        {
            var doc = FlowDocument.Clone<FlowDocument>();

            PatchDocument(doc);

            doc = CompileDocumentCore(doc);

            var el = GeneratePageChrome(doc);

            // The document's merged dictionaries are copied onto the chrome element so that styles
            // resolve inside the generated page.
            if (el is FrameworkElement)
                foreach (var rd in doc.Resources.MergedDictionaries)
                    ((FrameworkElement)el).Resources.MergedDictionaries.Add(rd);

            PreviewPage = new PageSimulator(el);

            PreviewPage.CopyPropertyGroupFrom(typeof(TransitionProperties), doc);

            PreviewFrame.Navigate(PreviewPage);
        }

        protected void PatchDocument(FlowDocument doc)
        {
            SetEditingAidStyles(doc, ActionType.Reset, null);

            // Only a padding of exactly (5,0,5,0) is cleared back to unset; any other padding is
            // kept.
            if (doc.PagePadding == new Thickness(5, 0, 5, 0))
                doc.SetValue(FlowDocument.PagePaddingProperty, DependencyProperty.UnsetValue);
        }

        protected object GeneratePageChrome(FlowDocument doc)
        {
            var cf = new ChromeFactory(doc);
            return cf.Generate();
        }

        protected FlowDocument CompileDocumentCore(FlowDocument doc)
        {
            // The overridable compile step runs before custom properties are serialized, the same
            // step SaveDocument applies after patching.
            doc = CompileDocument(doc);
            doc.SerializeCustomProperties(SerializationLoop.Serialize);
            return doc;
        }

        protected virtual FlowDocument CompileDocument(FlowDocument doc)
        {
            doc.CompileDocument();
            return doc;
        }



        #endregion

        public override void OnAfterDoOperation(Operation op)
        {
            base.OnAfterDoOperation(op);
        }

        public override void OnAfterUndoOperation(Operation op)
        {
            base.OnAfterDoOperation(op);
        }

        public override IUrl SelectedUrl
        {
            get
            {
                // Preview exposes no selection. A hyperlink wins over an image, and either uri is
                // resolved against BaseFileUrl.
                if (CurrentViewMode == ViewMode.Preview)
                    return null;

                var h = TextBox.Selection.GetHyperlink();
                if (h != null)
                    return new Url(BaseFileUrl, new Url(h.NavigateUri));

                var o = TextBox.Selection.GetPrimaryEmbedded() as Image;
                if (o != null && o.GetSourceUri() != null)
                    return new Url(BaseFileUrl, new Url(o.GetSourceUri()));

                return null;
            }
        }

        public override bool HasProperties
        {
            get { return true; }
        }

        public override Object SelectionForProperties
        {
            get
            {
                if (CurrentViewMode == ViewMode.Preview)
                    return null;

                return TextBox.Selection;
            }
        }

        public override void LoadDocumentPropertyPages(PropertiesPane pane)
        {
            InitialLoadDocumentPropertyPages(pane);

            // Document pages are shown only in Edit mode. Each page is enabled and given a
            // property bag over a RichTextEditorPropertyHolder for this editor.
            if (CurrentViewMode == ViewMode.Edit)
            {
                var rteph = new RichTextEditorPropertyHolder(this);

                pane.AddPage<PageBasicDialogPage>().IsEnabled = true;
                pane.AddPage<PageBasicDialogPage>().PropertiesPanePropertyBag = new FoundationLibrary.PropertyBag(rteph);
                pane.AddPage<StyleSelectorDialogPage>().IsEnabled = true;
                pane.AddPage<StyleSelectorDialogPage>().PropertiesPanePropertyBag = new FoundationLibrary.PropertyBag(rteph);
                pane.AddPage<StyleSelectorDialogPage>().StyleTable.PrimaryElement = TextBox.Document;
                pane.AddPage<TransitionBasicDialogPage>().IsEnabled = true;
                pane.AddPage<TransitionBasicDialogPage>().PropertiesPanePropertyBag = new FoundationLibrary.PropertyBag(rteph);
                pane.AddPage<ChromeBorderStyleSelectorDialogPage>().IsEnabled = true;
                pane.AddPage<ChromeBorderStyleSelectorDialogPage>().PropertiesPanePropertyBag = new FoundationLibrary.PropertyBag(rteph);

                // The operate-on menu is added only when the operate-on target or the pane's last
                // source differs from before.
                if (CustomApplication.OperateOn != pane.CurrentOperateOn || pane.LastSource != this)
                    new MenuOperateOnCommand().AddTo(pane.ToolBar, this);
            }
        }

        public override void LoadSelectionPropertyPages(PropertiesPane pane)
        {
            // The pane edits the selection through a CustomRichTextSelection wrapper; the header
            // is reset and set again by the switch below.
            pane.PropertyBag = new FoundationLibrary.PropertyBag(new CustomRichTextSelection(TextBox.Selection));
            pane.SelectionHeader = null;

            PropertiesPane.PrimaryResourceDictionary = TextBox.Document.Resources;
            PropertiesPane.PrimaryFlowDocument = TextBox.Document;

            // Toolbar items, the operation manager and the owner are rebound only when the
            // operate-on target or the source has changed.
            if (CustomApplication.OperateOn != pane.CurrentOperateOn || pane.LastSource != this)
            {
                new MenuOperateOnCommand().AddTo(pane.ToolBar, this);

                if (CustomApplication.OperateOn != OperateOn.Document)
                    new EditPropertiesDocumentCommand().AddTo(pane.ToolBar, this);

                pane.OperationManager = OperationManager;
                pane.Owner = this;
            }

            var oo = CustomApplication.OperateOn;
            var ele = CustomApplication.OperateOnElement;
            UIType uit = UIType.Standard;
            Boolean cust = false;

            if (ele != null)
            {
                uit = ele.GetUIType();
                var type = ele.GetType();

                // cust is true only when an operate-on element exists and the user is operating on
                // the element itself.
                cust = (oo == OperateOn.Element);
            }

            ListItem li = TextBox.Selection.GetPrimaryBlock<ListItem>();
            Table tab = TextBox.Selection.GetPrimaryBlock<Table>();
            TableCell tc = TextBox.Selection.GetPrimaryBlock<TableCell>();
            // tab1 is true for any table-level target except a column; hv1 is true only for
            // paragraphs and adds the output page in the general case.
            bool tab1 = oo == OperateOn.TableCell || oo == OperateOn.Table || oo == OperateOn.TableRow || oo == OperateOn.TableRowGroup;
            bool hv1 = oo == OperateOn.Paragraph;

            switch (oo)
            {
                case OperateOn.Element:
                    if (ele != null)
                        pane.SelectionHeader = ele.GetUITypeName();
                    break;
                case OperateOn.List:
                    pane.SelectionHeader = "List";
                    break;
                case OperateOn.ListItem:
                    pane.SelectionHeader = "List Item";
                    break;
                case OperateOn.Paragraph:
                    pane.SelectionHeader = "Paragraph";
                    break;
                case OperateOn.Table:
                    pane.SelectionHeader = "Table";
                    break;
                case OperateOn.TableColumn:
                    pane.SelectionHeader = "Table Column";
                    break;
                case OperateOn.TableRow:
                    pane.SelectionHeader = "Table Row";
                    break;
                case OperateOn.TableCell:
                    pane.SelectionHeader = "Table Cell";
                    break;
                case OperateOn.TableRowGroup:
                    pane.SelectionHeader = "Table Row Group";
                    break;
                case OperateOn.Text:
                    pane.SelectionHeader = "Text";
                    break;
            }

            // Spans take the general path below. Other custom elements get their own pages and
            // return early, with index keywords handled separately.
            if (cust && !(ele is Span))
            {
                switch (uit)
                {
                    
                    case UIType.IndexKeyword:
                        pane.AddPage<IndexKeywordBasicDialogPage>().IsEnabled = true;
                        return;
                    default:
                        LoadPropertyPagesForElement(pane, ele);
                        return;
                }
            }

            if (oo == OperateOn.TableColumn)
            {
                pane.AddPage<TableColumnBasicDialogPage>().IsEnabled = (tc != null);
                pane.AddPage<StyleSelectorDialogPage>().StyleTable.PrimaryElement = null;
                pane.AddPage<TextColorDialogPage>().IsEnabled = true;
            }
            else if (oo == OperateOn.Table)
            {
                // In table mode the pages are added without setting IsEnabled.
                pane.AddPage<TableBasicDialogPage>();
                pane.AddPage<TablePatternSelectorDialogPage>();
                pane.AddPage<StyleSelectorDialogPage>();
                pane.AddPage<TextFontBasicDialogPage>();
                pane.AddPage<TextColorDialogPage>();
                pane.AddPage<TextBlockBorderDialogPage>();
            }
            else
            {
                // For example, a caret in a table cell with OperateOn.Paragraph gives tab
                // non-null, tab1 false and cust false: text-block, cell and table pages are
                // enabled, the border page is disabled, and hv1 adds the output page.
                pane.AddPage<TableColumnBasicDialogPage>().IsEnabled = (tc != null && oo == OperateOn.TableColumn);
                pane.AddPage<HyperlinkBasicDialogPage>().IsEnabled = (ele is Hyperlink && oo == OperateOn.Element);
                pane.AddPage<ImageBasicDialogPage>().IsEnabled = (cust && (ele is Image));
                pane.AddPage<ListBasicDialogPage>().IsEnabled = (li != null && !cust);
                pane.AddPage<TextBlockBasicDialogPage>().IsEnabled = (!tab1 && !cust);
                pane.AddPage<TableCellBasicDialogPage>().IsEnabled = (tab1 || tab != null) && !cust;
                pane.AddPage<TableBasicDialogPage>().IsEnabled = (tab1 || tab != null) && !cust;
                pane.AddPage<StyleSelectorDialogPage>().StyleTable.PrimaryElement = ele;
                pane.AddPage<TextFontBasicDialogPage>().IsEnabled = !cust;
                pane.AddPage<TextColorDialogPage>().IsEnabled = true;
                pane.AddPage<TextBlockBorderDialogPage>().IsEnabled = ((oo == OperateOn.Table || oo == OperateOn.TableCell) && !cust);
                
                if (hv1)
                {
                    AddPropertyPagesForOutput(pane);
                }
            }
        }

        #region Utility Functions for Property Pages

        protected virtual void AddPropertyPagesForOutput(PropertiesPane pane)
        {
            pane.AddPage<ParagraphOutputDialogPage>().IsEnabled = true;
        }

        /// <summary>
        /// Matrix elements get their own pages. Other elements are matched by exact type, so a
        /// subclass of Button or Image gets no page here.
        /// </summary>
        protected virtual void LoadPropertyPagesForElement(PropertiesPane pane, DependencyObject el)
        {
            var type = el.GetType();
            var uit = el.GetUIType();

            switch (uit)
            {
                case UIType.Matrix:
                    pane.AddPage<MatrixBasicDialogPage>().IsEnabled = true;
                    pane.AddPage<MatrixQuestionsDialogPage>().IsEnabled = true;
                    pane.AddPage<StyleSelectorDialogPage>().IsEnabled = true;
                    break;
                default:
                    if (type == typeof(Image))
                        pane.AddPage<ImageBasicDialogPage>().IsEnabled = true;
                    else if (type == typeof(Button))
                        pane.AddPage<ButtonBasicDialogPage>().IsEnabled = true;
                    else if (type == typeof(TextBox))
                        pane.AddPage<TextBoxBasicDialogPage>().IsEnabled = true;
                    else if (type == typeof(CheckBox))
                        pane.AddPage<CheckBoxBasicDialogPage>().IsEnabled = true;
                    else if (type == typeof(RadioButton))
                        pane.AddPage<RadioButtonBasicDialogPage>().IsEnabled = true;
                    else if (type == typeof(ListBox))
                        pane.AddPage<ListBoxBasicDialogPage>().IsEnabled = true;
                    else if (type == typeof(ComboBox))
                        pane.AddPage<ComboBoxBasicDialogPage>().IsEnabled = true;
                    break;
            }
        }
        #endregion
    }
}
