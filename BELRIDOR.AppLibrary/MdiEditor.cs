/*
 * MdiEditor hosts a list of subeditors that it docks as document panes and routes commands to.
 * Opening a URL goes through OpenFile0, which reuses an editor already showing that URL, checks
 * whether another process holds the file, picks an editor through the CreateEditor chain, docks it
 * and loads the file, putting an exception viewer in its place if loading throws. ContainedEditors
 * is the shared state: AddEditor appends to it, PanelClosedHandler removes from it, and save-all,
 * the window menu, change detection and untitled naming all iterate it. OnCommand dispatches by
 * command type, and each handler answers the update pass (InUpdate) before it executes.
 */
namespace BELRIDOR.AppLibrary {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using BELRIDOR.FoundationLibrary;

	public class MdiEditor : Editor {
		/// <summary>
		/// The host allows new, open and save-all but disables saving or closing itself; those
		/// apply to subeditors.
		/// </summary>
		public MdiEditor() {
			ContainedEditors = new List<Editor>();
			EnableMenu = true;
			EnableToolBar = true;
			EnablePanes = true;
			EnablePaneOutput = true;
			EnablePaneErrors = true;
			EnableOperations = false;
			EnableReloadFile = false;
			EnableClose = false;
			EnableNewFile = true;
			EnableOpenFile = true;
			EnableSaveFile = false;
			EnableSaveAsFile = false;
			EnableSaveToFile = false;
			EnableSaveAll = true;
			EnableXamlEditing = true;
			HasDocumentProperties = false;

			// Making the host a focus scope keeps logical focus tracked inside it, separately from
			// other scopes.
			FocusManager.SetIsFocusScope(this, true);
			// Catches PanelClosedEvent from any descendant pane so closed subeditors leave
			// ContainedEditors.
			AddHandler(Pane.PanelClosedEvent, new RoutedEventHandler(PanelClosedHandler));
		}

		/// <summary>Gets the subeditors of this editor.</summary>
		public List<Editor> ContainedEditors { get; private set; }
		/// <summary>Gets the active subeditor of this editor.</summary>
		public Editor ActiveSubeditor {
			get {
				// The globally active editor counts only when this host owns it; otherwise there
				// is no active subeditor.
				if (Editor.ActiveEditor != null && Editor.ActiveEditor.OwnerEditor == this) {
					return Editor.ActiveEditor;
				}
				return null;
			}
		}
		/// <summary>Gets the active pane of this editor.</summary>
		public Pane ActivePane {
			get {
				// The last focused pane is returned only if it is a logical descendant of this
				// host and still loaded, so panes that were closed or belong elsewhere are
				// ignored.
				if (PaneDock.LastFocusedPane != null &&
					PaneDock.LastFocusedPane.HasLogicalParent(this) &&
					PaneDock.LastFocusedPane.IsLoaded) {
					return (Pane)PaneDock.LastFocusedPane;
				}
				return null;
			}
		}
		/// <summary>Gets the URL of the active subeditor or the editor itself.</summary>
		public override IUrl ActiveUrl {
			get {
				// Falls back to the host's own URL when no subeditor is active.
				if (ActiveSubeditor != null) return ActiveSubeditor.CurrentUrl;
				return CurrentUrl;
			}
		}

		#region .

		/// <summary>
		/// The host has no content control of its own; its visible content is the panes docked into
		/// PaneDock.
		/// </summary>
		protected override System.Windows.UIElement CreateContentControl() {
			return null;
		}
		protected override void InitializeComponent1() {
			base.InitializeComponent1();
			Title = GlobalVariables.ProgramTitle;
		}

		#endregion

		#region .

		protected override void RegisterGestures() {
			// The new-file gesture is registered before the base gestures, and only when new files
			// are enabled.
			if (EnableNewFile) new FileNewCommand().RegisterGesture(this);
			base.RegisterGestures();
		}

		#endregion

		#region OpenFile

		protected override Pane OpenFile0(IUrl url) {
			Editor editor = null;
			// Editor-tagged URLs, template URLs and empty URLs always get a fresh editor; any
			// other URL equal to an open subeditor's returns that editor instead of opening a
			// second copy.
			if (!(url.Tag is Editor) && !(url.Tag is NewFileTemplate) && !url.OpenAsTemplate && !IsTemplateFile(url) && !url.IsEmpty) {
				editor = FindContainedEditor(url);
				if (editor != null) return editor;
			}
			// If the file is locked, alert the user now (so as not to get a 
			// misleading error message when the editor opens it to examine it).
			if (url.IsLocalFile && url.DoesFileExist()) {
				try {
					// Opening read-write with FileShare.None fails while another process has the
					// file open; the stream exists only as a probe and is disposed at once.
					System.IO.Stream dummy = new System.IO.FileStream(url.ToFileSystemPath(), System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
					dummy.Dispose();
				}
				catch (UnauthorizedAccessException) {
					// Not writable for this user; the editor can still open it.
				}
				catch (Exception) {
					// Any failure other than lack of permission is treated as the file being in
					// use: the user is warned and null is returned before any editor is created.
					UM.Format("Cannot open {0} since it is used by another application".Fmt(url.ToFileSystemPath().Quote()));
					UM.ReportWarning();
					return null;
				}
			}
			// Create the editor
			editor = CreateEditor(url);
			// Null when BeforeCreateEditor vetoes or no factory produced an editor; nothing has
			// been docked yet.
			if (editor == null) return editor;
			// Paired with the PopStatus call just before the return.
			ExecContext.PushStatus("Loading {0}...".Fmt(url.ToUIString()));
			// The editor is docked before loading, so its pane already exists when OpenFile runs.
			PaneDock.DockPane(editor);
			ApplicationTracker.Default.TrackOpenFile(url);
			// Open the file
			try {
				editor.OpenFile(url, false);
			}
			catch (Exception ex) {
				// A failed load closes the half-opened editor and docks an ExceptionViewerEditor
				// instead; it is added with a null URL, so it gets no extension icon and no
				// StartupUrl.
				editor.Close();
				editor = new ExceptionViewerEditor(url, ex);
				AddEditor(null, editor);
				PaneDock.DockPane(editor);
			}
			// An editor that reports its open as canceled is closed, and null is returned.
			if (editor.OpenWasCanceled) {
				editor.Close();
				editor = null;
			}
			ExecContext.PopStatus();
			return editor;
		}
		public void OpenOrSendFile(IUrl url) {
			// Office and PDF files are handed to UM.TrySendFile rather than opened in a subeditor;
			// every other extension opens through OpenFile.
			if (url.HasExtensionIn(FileExtensions.MsOfficePowerPoint.Extensions)) {
				UM.TrySendFile(null, url);
				return;
			}
			if (url.HasExtensionIn(FileExtensions.MsOfficeWord.Extensions)) {
				UM.TrySendFile(null, url);
				return;
			}
			if (url.HasExtensionIn(FileExtensions.MsOfficeExcel.Extensions)) {
				UM.TrySendFile(null, url);
				return;
			}
			if (url.HasExtensionIn(FileExtensions.AdobePdf.Extensions)) {
				UM.TrySendFile(null, url);
				return;
			}
			OpenFile(url, true);
		}

		#endregion

		#region OnFileSaveAllCommand

		/// <summary>
		/// Update enables the command whenever any subeditor exists. Execute saves changed
		/// subeditors in list order and stops at the first SaveFile that returns false; the host's
		/// own document is not saved here.
		/// </summary>
		protected bool OnFileSaveAllCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = ContainedEditors.Count > 0;
				return true;
			}
			foreach (Editor editor in ContainedEditors) {
				if (editor.HasChangesToSave()) {
					if (!editor.SaveFile()) {
						break;
					}
				}
			}
			return true;
		}

		#endregion

		#region OnMenuWindowCommand

		protected bool OnMenuWindowCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				// The menu is rebuilt only while it is opening: the base window items, a
				// separator, one entry per subeditor sorted by SortCaption, a separator, then the
				// suffix items.
				if (cc.IsOpening && cc.Command.CustomMenuItem != null) {
					cc.Command.CustomMenuItem.Items.Clear();
					BuildWindowMenu(cc.Command.CustomMenuItem);
					Command.AddSeparator(cc.Command);
					// ToList copies, so sorting leaves ContainedEditors in its original order; the
					// cast works because the copy is a List.
					IEnumerable<Editor> list = ContainedEditors.ToList();
					((List<Editor>)list).Sort((a, b) => a.SortCaption.CompareTo(b.SortCaption));
					foreach (Editor editor in list) {
						// Entries show the URL, marked when modified, or else the title; editors
						// with neither get no entry but still count toward the separator below.
						if (editor.CurrentUrl != null && !editor.CurrentUrl.IsEmpty) {
							string name = editor.CurrentUrl.ToUIModifiedString(editor.HasChangesToSave());
							new WindowActiveThisPaneCommand(editor, name).AddTo(cc.Command);
						} else if (!editor.Title.IsNull()) {
							new WindowActiveThisPaneCommand(editor, editor.Title).AddTo(cc.Command);
						}
					}
					if (list.Count() > 0) Command.AddSeparator(cc.Command);
					BuildWindowMenuSuffix(cc.Command.CustomMenuItem);
				}
			}
			return true;
		}

		#endregion

		public bool OnProjectCloseCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = Editor.ActiveProjectEditor != null;
				return true;
			}
			// If the active project editor refuses to begin closing, the command is marked
			// aborted.
			if (!Editor.ActiveProjectEditor.BeginClose()) {
				cc.IsAborted = true;
				return true;
			}
			return true;
		}

		public override bool ConfirmCanClose() {
			return SaveBefore("exiting");
		}

		/// <summary>
		/// The host reports unsaved changes when it or any subeditor has them.
		/// </summary>
		protected override bool HasChangesToSave1() {
			if (base.HasChangesToSave1()) return true;
			foreach (Editor editor in ContainedEditors) {
				if (editor.HasChangesToSave()) return true;
			}
			return false;
		}

		#region Templates and Untitled Documents

		protected bool OnFileNewDefaultCommand(CommandContext cc) {
			// With new files disabled the command is reported unhandled, in both update and
			// execute.
			if (!EnableNewFile) return false;
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				return true;
			}
			// Skips the dialog and uses CreateDefaultFileTemplate, a plain text document by
			// default.
			NewFileTemplate template = CreateDefaultFileTemplate();
			IUrl url = GenerateNextUntitled(template);
			OpenFile(url, true);
			return true;
		}
		protected bool OnFileNewCommand(CommandContext cc) {
			if (!EnableNewFile) return false;
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				return true;
			}
			GenericDialog<NewFileDialogPage> dlg = new GenericDialog<NewFileDialogPage>();
			dlg.InitializeComponent();
			InitTemplateSelector(dlg.Page.TemplateSelector);
			dlg.Page.TemplateSelector.InitializeTemplates();
			bool? answer = dlg.Run(this);
			// A canceled dialog or a dialog closed with no template selected aborts the command
			// without opening anything.
			if (!answer.IsTrue() || dlg.Page.TemplateSelector.SelectedTemplate == null) {
				cc.IsAborted = true;
				return true;
			}
			NewFileTemplate template = dlg.Page.TemplateSelector.SelectedTemplate;
			IUrl url = GenerateNextUntitled(template);
			OpenFile(url, true);
			return true;
		}
		/// <summary>Returns a Url used for an Untitled document.</summary>
		public virtual IUrl GenerateNextUntitled(NewFileTemplate t) {
			// Names are tried in order "Untitled", "Untitled1", "Untitled2", and so on. With
			// Untitled.txt and Untitled1.txt open, the loop stops at Untitled2. Only the name
			// without extension is compared, so an open Untitled.rtf also blocks Untitled.txt.
			string name = "Untitled";
			Url url = new Url(name + "." + t.Extension);
			int i = 1;
			while (ContainedEditors.Where(p => p.CurrentUrl != null).FirstOrDefault(p => p.CurrentUrl.NameWithoutExtension == url.NameWithoutExtension) != null) {
				url = new Url(name + i.ToString() + "." + t.Extension);
				i++;
			}
			// Marking the URL as a template and tagging it with the template makes OpenFile0 skip
			// the reuse lookup, and lets CreateDefaultEditor recognise a new document.
			url.OpenAsTemplate = true;
			url.Tag = t;
			if (t.OpenAs != null) url.OpenAs = t.OpenAs;
			return url;
		}

		private void AddEditor(IUrl url, Editor e) {
			// Every property is set before InitializeComponent, which comes last; the icon is
			// looked up from the extension only when the editor has none and a URL is given.
			e.Owner = this;
			ContainedEditors.Add(e);
			if (e.ImageSource == null && url != null) {
				e.ImageSource = ImageLoader.Default.GetSmallImageSourceForExtension(url);
			}
			e.DesiredDock = PaneDockStyle.Document;
			e.StartupUrl = url;
			e.InitializeComponent();
		}

		/// <summary>
		/// Text open modes map to a TextEditor; the viewing mode makes it read-only. Any other mode
		/// returns null so the chain continues.
		/// </summary>
		protected virtual Editor CreateDefaultOpenAsEditor(IUrl url) {
			if (url.OpenAs == FileExtensions.Text.OpenForEdit) return new TextEditor();
			if (url.OpenAs == FileExtensions.Text.OpenForViewing) return new TextEditor() { IsReadOnly = true };
			return null;
		}
		protected virtual Editor CreateDefaultEditor(IUrl url) {
			// Rules are tried top to bottom and the first match wins. For example, an existing
			// .xaml file with no OpenAs and a FlowDocument root gets RichTextEditor when XAML
			// editing is on. If its root is some other tag, it falls through to the later XAML
			// rule, which gives the same editor or a DocumentViewerEditor.
			NewFileTemplate t = url.Tag as NewFileTemplate;
			if (url.OpenAs == null || url.OpenAs == "xamldoc") {
				if (url.HasExtensionIn(FileExtensions.Xaml.Extensions)) {
					if (url.Tag is NewFileTemplate) {
						if (EnableXamlEditing) {
							return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.RichTextEditor");
						} else {
							return null;
						}
					} else {
						// The root tag decides the editor; when it cannot be read (null) or is
						// unrecognised, the later rules apply.
						string xml = XmlFile.TryGetRootTag(url);
						if (xml != null) {
							if (xml == "FlowDocument") {
                                if (EnableXamlEditing) {
                                    return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.RichTextEditor");
                                } else {
                                    return new DocumentViewerEditor();
                                }
							} else if (xml == "ResourceDictionary") {
                                if (EnableXamlEditing) {
                                    return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.ResourceEditor");
                                } else {
                                    return new TextEditor();
                                }
							}
						}
					}
				}
			}
			if (url.OpenAs == FileExtensions.OpenForViewing) {
				if (url.HasExtensionIn(FileExtensions.Xaml.Extensions)) return new DocumentViewerEditor();
				if (url.HasExtensionIn(FileExtensions.Xps.Extensions)) return new DocumentViewerEditor();
				if (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps) return new DocumentViewerEditor();
			}
            if (url.OpenAs == FileExtensions.Html.OpenForViewing || url.HasExtensionIn(FileExtensions.Html.Extensions)) {
                return new DocumentViewerEditor();
            }
			// Any http or https URL not matched earlier is shown in the document viewer.
			if (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps) {
				return new DocumentViewerEditor();
			}
			if (url.HasExtensionIn(FileExtensions.RalrarexBugReport.Extensions)) {
				// Bug reports get their dedicated editor unless explicitly opened as "text".
				if (url.OpenAs != "text") return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.BugReportEditor");
				return new TextEditor();
			}
			if (url.HasExtensionIn(FileExtensions.RalrarexResource.Extensions)) {
				if (url.OpenAs == FileExtensions.Xaml.OpenForEdit) return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.ResourceEditor");
				if (url.OpenAs == null && EnableXamlEditing) return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.ResourceEditor");
                return new TextEditor();
			}
			if (url.HasExtensionIn(FileExtensions.Xaml.Extensions)) {
				if (url.OpenAs == FileExtensions.RalrarexResource.DefaultExtension && EnableEditing) { 
					return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.ResourceEditor");
				}
				if (url.OpenAs == FileExtensions.Xaml.OpenForEdit) return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.RichTextEditor");
				if (url.OpenAs == null && EnableXamlEditing) return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.RichTextEditor");
				return new DocumentViewerEditor();
			}
			if (url.HasExtensionIn(FileExtensions.RalrarexDistributionList.Extensions)) {
				return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.DocSetLibrary.DistributionListEditor");
			}
			if (url.OpenAs == FileExtensions.Xps.OpenForViewing || url.HasExtensionIn(FileExtensions.Xps.Extensions)) {
				return new DocumentViewerEditor();
			}
			if (url.OpenAs == null && url.HasExtensionIn(FileExtensions.Image.Extensions)) {
				// Images get an editing editor only when editing is enabled, otherwise the viewer.
				if (EnableEditing) {
					return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.ImageEditor");
				} else {
					return new DocumentViewerEditor();
				}
			}
			if (url.OpenAs == null && url.HasExtensionIn(FileExtensions.RalrarexDrawing.Extensions) && EnableEditing) {
				return AssemblyHelpers.CreateObject<Editor>("BELRIDOR.AppLibrary.ImageEditor");
			}
			if (url.OpenAs == null && url.HasExtensionIn(FileExtensions.Binary.Extensions)) {
				return new UnsupportedBinaryEditor(url);
			}
			// Both this branch and the final fallback produce a TextEditor, so unknown types open
			// as text.
			if (t != null && t.HasExtensionIn(FileExtensions.Text.Extensions)) {
				return new TextEditor();
			}
			return new TextEditor();
		}
		protected virtual bool BeforeCreateEditor(IUrl url) {
			return true;
		}
		public Editor CreateEditor(IUrl url) {
			// Order: the veto hook, then open-as defaults, then an Editor carried in the URL's
			// Tag, then each responder until one returns an editor, and finally the extension
			// rules. Whatever is produced is registered through AddEditor.
			if (!BeforeCreateEditor(url)) return null;
			Editor editor0 = CreateDefaultOpenAsEditor(url);
			if (editor0 == null) editor0 = CreateEditor1(url);
			if (editor0 == null) {
				foreach (ResponderController ctrl in Responders) {
					editor0 = ctrl.CreateEditor(url);
					if (editor0 != null) break;
				}
			}
			if (editor0 == null) editor0 = CreateDefaultEditor(url);
			if (editor0 != null) AddEditor(url, editor0);
			return editor0;
		}
		protected virtual Editor CreateEditor1(IUrl url) {
			if (url.Tag is Editor) return url.Tag as Editor;
			return null;
		}
		/// <summary>Creates a template selector.</summary>
		public virtual void InitTemplateSelector(TemplateSelector sel) {
			// Clears, then lets responders that provide templates and the subclass hook add
			// theirs; the core templates are added only when none were supplied.
			sel.Templates.Clear();
			foreach (IFileTemplateProvider ftp in Responders.OfType<IFileTemplateProvider>()) {
				ftp.InitTemplateSelector(sel);
			}
			InitTemplateSelector1(sel);
			if (sel.Templates.Count == 0) {
				InitCoreTemplateSelector(sel);
			}
		}
		/// <summary>Provides basic templates when nothing else is available.</summary>
		public virtual void InitCoreTemplateSelector(TemplateSelector sel) {
			// Three fallback templates: a rich-text topic, a XAML resource dictionary, and plain
			// text with no template content.
			NewFileTemplate t = new NewFileTemplate();
			t.TemplateName = "Rich-text Document";
			t.TemplateType = "Basic";
			t.Template = new XamlPageFile();
			t.Extension = FileExtensions.RalrarexTopic.DefaultExtension;
			t.OpenAs = FileExtensions.RalrarexTopic.DefaultExtension;
			sel.Templates.Add(t);
			t = new NewFileTemplate();
			t.TemplateName = "XAML Resource Document";
			t.TemplateType = "Basic";
			t.Template = Editor.GetDefaultResourceDictionary();
			t.Extension = FileExtensions.Xaml.DefaultExtension;
			t.OpenAs = FileExtensions.RalrarexResource.DefaultExtension;
			sel.Templates.Add(t);
			t = new NewFileTemplate();
			t.TemplateName = "Text Document";
			t.TemplateType = "Basic";
			t.Template = null;
			t.Extension = "txt";
			sel.Templates.Add(t);
		}
		protected virtual void InitTemplateSelector1(TemplateSelector sel) {
		}
		protected virtual NewFileTemplate CreateDefaultFileTemplate() {
			return new NewFileTemplate {
				TemplateName = "Text Document",
				TemplateType = "Basic",
				Template = null,  // Open as empty
				Extension = "txt"
			};
		}

		#endregion

		public T FindContainedEditor<T>() where T : Editor {
            foreach (Editor subeditor in ContainedEditors) {
				// Returns the first subeditor of type T in list order, or null.
				if (subeditor is T) return (T)(object)subeditor;
			}
			return null;
		}
		public Editor FindContainedEditor(IUrl url) {
            foreach (Editor subeditor in ContainedEditors) {
				// Returns the first subeditor whose URL equals the given one, or null.
				if (subeditor.CurrentUrl != null && subeditor.CurrentUrl.Equals(url)) return subeditor;
            }
			return null;
		}
		public int CloseContainedEditors(IUrl url) {
			int closeCount = 0;
			// Iterates a copy because closing may change ContainedEditors. Each match is marked
			// clean first, so it closes without a save prompt, and the number closed is returned.
			foreach (Editor subeditor in ContainedEditors.ToArray()) {
				if (subeditor.CurrentUrl != null && subeditor.CurrentUrl.Equals(url)) {
                    subeditor.ModifiedStatus = (int)EditorModifiedStatus.Clean; // So that it will not ask to save changes. We are deleting the file.
                    subeditor.Close();
					++closeCount;
				}
			}
			return closeCount;
		}
		private void PanelClosedHandler(object sender, RoutedEventArgs e) {
			FrameworkElement fe = e.OriginalSource as FrameworkElement;
			Editor editor = fe as Editor;
			// Only the editor itself as original source counts; closes of other panes leave the
			// list unchanged.
			if (editor != null && ContainedEditors.Contains(editor)) {
				ContainedEditors.Remove(editor);
			}
		}

		public virtual bool SaveContainedBefore(string reason) {
			// The prompt appears only when there are changes: Cancel returns false, No returns
			// true without saving, and Yes requires SaveAllChanged to succeed.
			if (!HasChangesToSave()) return true;
			UM.Format("Save changes to updated documents before {0}?", reason);
			MessageBoxResult answer = UM.ConfirmYesNoCancel();
			if (answer == MessageBoxResult.Cancel) return false;
			if (answer == MessageBoxResult.Yes) {
				if (!SaveAllChanged()) return false;
			}
			return true;
		}
		public virtual bool SaveAllChanged() {
			// Saves each changed subeditor that allows saving, stopping at the first failure, then
			// saves the host whenever its own saving is enabled.
			foreach (Editor subeditor in ContainedEditors.Where(p => p.HasChangesToSave() && p.EnableSaveFile)) {
				bool ok = subeditor.SaveFile();
				if (!ok) return false;
			}
			if (EnableSaveFile) {
				bool ok = SaveFile();
				if (!ok) return false;
			}
			return true;
		}
		public virtual bool SaveAllChanged<T>() {
			foreach (Editor subeditor in ContainedEditors.Where(p => p.HasChangesToSave() && p.EnableSaveFile)) {
				// Same as SaveAllChanged, but only subeditors of type T are saved; the host is
				// still saved when enabled.
				if (subeditor is T) {
					bool ok = subeditor.SaveFile();
					if (!ok) return false;
				}
			}
			if (EnableSaveFile) {
				bool ok = SaveFile();
				if (!ok) return false;
			}
			return true;
		}

		public override object GetFirstResponder() {
			// Commands go first to the active pane, then to the active subeditor, skipping the
			// host itself and unloaded ones, and otherwise to the base.
			if (ActivePane != null && ActivePane != this && ActivePane.IsLoaded) {
				return ActivePane.GetFirstResponder();
			}
			if (ActiveSubeditor != null && ActiveSubeditor != this && ActiveSubeditor.IsLoaded) {
				return ActiveSubeditor.GetFirstResponder();
			}
			return base.GetFirstResponder();
		}

		/// <summary>Used to determine command status or perform operations on commands.</summary>
		/// <param name="cc">The context of an executed or updating command.</param>
		/// <returns>True if command was handled, by executing or updating the command.</returns>
		public override bool OnCommand(CommandContext cc) {
			// Dispatch is by command type, first match wins; unmatched commands go to the base
			// editor.
			if (cc.Command is ProjectCloseCommand) return OnProjectCloseCommand(cc);
			if (cc.Command is FileNewCommand) return OnFileNewCommand(cc);
			if (cc.Command is FileNewDefaultCommand) return OnFileNewDefaultCommand(cc);
			if (cc.Command is FileSaveAllCommand) return OnFileSaveAllCommand(cc);
			if (cc.Command is MenuWindowCommand) return OnMenuWindowCommand(cc);

			if (cc.Command is DebugOpenBadUrlCommand) return OnDebugOpenBadUrlCommand(cc);
			if (cc.Command is DebugOpenUnsupportedUrlCommand) return OnDebugOpenUnsupportedUrlCommand(cc);
			if (cc.Command is DebugReportBugCommand) return OnDebugReportBugCommand(cc);
			return base.OnCommand(cc);
		}
		protected bool OnDebugOpenBadUrlCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				return true;
			}
			// Opens a fixed local path through the normal OpenFile route.
			OpenFile(new Url(@"C:\thisfolderismissing\andthsifiletoo\asas.txt"), true);
			return true;
		}
		protected bool OnDebugOpenUnsupportedUrlCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				return true;
			}
			OpenFile(new Url(@"C:\BELRIDOR\TestFiles\Files\Basic\UnsupportedType.prx"), true);
			return true;
		}
		protected bool OnDebugReportBugCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				return true;
			}
			// Builds a bug-report template from the FileExtensions definitions and opens it under
			// the next untitled name.
			NewFileTemplate template = new NewFileTemplate();
			template.Extension = FileExtensions.RalrarexBugReport.DefaultExtension;
			template.TemplateType = FileExtensions.RalrarexBugReport.Type;
			template.TemplateName = FileExtensions.RalrarexBugReport.Type;
			template.TargetFolder = FileExtensions.RalrarexBugReport.DefaultFolder;
			IUrl url = GenerateNextUntitled(template);
			OpenFile(url, true);
			return true;
		}
	}
}
