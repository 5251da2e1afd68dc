/*
 * Provides the base document editor pane. It tracks unsaved changes, sends file, project,
 * recent-file, undo/redo, test and debug commands to their handlers, and builds the menus and
 * toolbar. A save starts in a command handler and runs through SaveFile, SaveFileAs or SaveFileTo.
 * These pick a target URL, possibly from the save dialog, and write it through SaveToFile into the
 * XmlFile backend. SaveFile and SaveFileAs then mark the editor clean and, if the URL changed,
 * call UpdateCurrentUrl to move the watcher and recent-file entries. Opening runs through
 * OpenFile, OpenFile1 and OnOpenedCore, which reset the modified state and undo history and start
 * a FileSystemWatcher. Outside changes to the file then lead to an auto-reload on the dispatcher
 * thread. The static ActiveEditor and ActiveProjectEditor are shared by all editors, and a project
 * editor saves and closes the editors it owns together with itself.
 */
namespace BELRIDOR.AppLibrary
{
    

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BELRIDOR.FoundationLibrary;
    using System.IO;
    

    /// <summary>
    /// ModifiedStatus stores these values as a plain int, so any value other than Clean (0) counts
    /// as unsaved.
    /// </summary>
    public enum EditorModifiedStatus
    {
        Clean=0, Dirty=1
    };
    
    /// <summary>
    /// Acts as an IOperationOriginator, so operations begun through it carry it as Originator. Acts
    /// as an IPropertyHolder, so a PropertyBag can be pushed into it through ReadBag and
    /// SetProperty.
    /// </summary>
    public class Editor : Pane, IOperationOriginator, IPropertyHolder
    {
        /// <summary>
        /// Returns true when the pane may close. A project editor uses the project-wide check
        /// unless WithinSilentClose is locked; in that case it falls through to the single-document
        /// check. An editor with nothing to save, or with saving disabled, closes without a prompt.
        /// </summary>
        public override bool ConfirmCanClose()
        {
            if(this.IsProjectEditor && !WithinSilentClose.IsLocked)
            {
            	return ConfirmCanCloseProject();
            }
            
            if(!this.HasChangesToSave()) return true;
            if(!EnableSaveFile) return true;
            string title = this.Title;
            // The URL's UI string is preferred for the prompt; if it is null, the pane Title is
            // used.
            if(CurrentUrl != null) title = CurrentUrl.ToUIString();
            
            if(title.IsNull())
            {
            	title = this.Title;
            }
            
            UM.Format("Save changes made to \"{0}\" before closing?", title);
            // Yes closes only if the save succeeds, so cancelling the Save As dialog inside
            // SaveFile keeps the pane open. No discards the changes and Cancel keeps the pane
            // open.
            MessageBoxResult res = UM.ConfirmYesNoCancel();
            if(res == MessageBoxResult.Yes)
            {
                return SaveFile();
            }
            else if(res == MessageBoxResult.No)
            {
                return true;
            }
            else
            {
                // cancel
                return false;
            }
        }
		

        /// <summary>
        /// When saving is enabled, some documents always count as unsaved, even with ModifiedStatus
        /// Clean. These are a document with no URL, one opened from a template, and, for URL-backed
        /// editors, one whose file no longer exists. Example: a new untitled document with status 0
        /// returns true. Otherwise any nonzero ModifiedStatus means changes.
        /// </summary>
        protected override bool HasChangesToSave1()
        {
            if(EnableSaveFile)
            {
                if(CurrentUrl == null) return true;
                if(IsTemplateFile(CurrentUrl)) return true;
                if(!CurrentUrl.DoesFileExist() && HasUrlBackend) return true;
            }
            return (ModifiedStatus != (int)EditorModifiedStatus.Clean);
        }

        protected override void OnPaneClosed()
        {
            // The static references are cleared so they never keep pointing at a closed pane. The
            // watcher is stopped so no file events arrive after closing.
            if(this == ActiveEditor) ActiveEditor = null;
            if(this == ActiveProjectEditor) ActiveProjectEditor = null;
            StopWatching();
            base.OnPaneClosed();
        }

        /// <summary>
        /// If the editor sits in a modal window that ended with DialogResult true,
        /// ValidateInputCore alone decides and the user sees no prompt. Otherwise the user is asked
        /// about saving when the project or any owned editor has changes, or asked to confirm the
        /// close when nothing has changed. CurrentUrl must be non-null here, because its name
        /// appears in both prompts.
        /// </summary>
        protected bool ConfirmCanCloseProject()
        {
            if(this.CustomWindow != null && this.CustomWindow.IsModal)
            {
                bool? dialogResult = this.CustomWindow.DialogResult;
                if(dialogResult.HasValue && this.CustomWindow.DialogResult.Value)
                {
                    return ValidateInputCore();
                }
            }

            IUrl url = CurrentUrl;
            if(HasProjectChangesToSave())
            {
                UM.Format("Save changes to modified project files before closing the project {0} ?".Fmt(url.NameWithoutExtension.Quote()));
                MessageBoxResult res = UM.ConfirmYesNoCancel();
                if(res == MessageBoxResult.Cancel)
                {
                    return false;
                }
                if(res == MessageBoxResult.Yes)
                {
                    // The project's own file is saved first, then each owned editor in turn. The
                    // first failed or cancelled save returns false, which leaves the remaining
                    // editors unsaved and the project open.
                    if(HasChangesToSave())
                    {
                        if(!SaveFile()) return false;
                    }
                    foreach(Editor editor in EnumrateOwnedEditors())
                    {
                        if(editor.HasChangesToSave())
                        {
                            if(!editor.SaveFile()) return false;
                        }
                    }
                }
            }
            else
            {
                UM.Format("Close project {0} and all open project files?".Fmt(url.NameWithoutExtension.Quote()));
                if(!UM.ConfirmYesNo()) return false;
            }

            // ToArray takes a snapshot so the Close calls cannot change the sequence being
            // enumerated. Each editor is marked clean before Close because the user has already
            // chosen to save or discard above.
            foreach(Editor editor in EnumrateOwnedEditors().ToArray())
            {
                editor.ModifiedStatus = (int)EditorModifiedStatus.Clean;
                editor.Close();
            }
            return true;
        }

        /// <summary>
        /// True if this editor or any editor it owns reports changes. The first hit ends the scan.
        /// </summary>
        protected bool HasProjectChangesToSave()
        {
            if(HasChangesToSave()) return true;
            foreach(Editor editor in EnumrateOwnedEditors())
            {
                if(editor.HasChangesToSave()) return true;
            }
            return false;
        }

        /// <summary>
        /// Command handlers share one contract. Returning false means the command is not handled
        /// here. During the update pass (InUpdate) a handler only sets IsEnabled. On execute,
        /// IsAborted is set when the save failed or was cancelled.
        /// </summary>
        protected bool OnFileSaveAsCommand(CommandContext cc)
        {
            if(!EnableSaveAsFile) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = EnableSaveAsFile;
                return true;
            }

            cc.IsAborted = !SaveFileAs();
            return true;
        }

        protected bool OnFileSaveCommand(CommandContext cc)
        {
            if(!EnableSaveFile) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = EnableSaveFile;
                return true;
            }

            // SaveFile can pick a new name through the dialog when the document has no writable
            // local URL.
            cc.IsAborted = !SaveFile();
            return true;
        }

        protected bool OnFileSaveToCommand(CommandContext cc)
        {
            if(!EnableSaveAsFile) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = EnableSaveToFile;
                return true;
            }

            // SaveFileTo writes a copy elsewhere; CurrentUrl and ModifiedStatus stay as they were
            // unless the user picks the current URL.
            cc.IsAborted = !SaveFileTo();
            return true;
        }

        /// <summary>
        /// The recent-file and recent-project lists are restored from Settings after the base early
        /// settings have loaded.
        /// </summary>
        protected override void LoadEarlySettings()
        {
            base.LoadEarlySettings();
            RecentProjects.Load(Settings);
            RecentFiles.Load(Settings);
        }

        /// <summary>
        /// The toolbar groups are start page; open, save, save-all and send-to; clipboard; and
        /// undo, redo and change history. Separators go between the groups.
        /// </summary>
        protected override void InitializeToolBar(CustomToolBar item)
        {
            new PaneOpenStartPagePaneCommand().AddTo(item, this);
            item.AddSeparator();
            new FileOpenCommand().AddTo(item, this);
            new FileSaveCommand().AddTo(item, this);
            new FileSaveAllCommand().AddTo(item, this);
            new MenuSendToCommand().AddTo(item, this);
            item.AddSeparator();
            new EditCutCommand().AddTo(item, this);
            new EditCopyCommand().AddTo(item, this);
            new EditPasteCommand().AddTo(item, this);
            item.AddSeparator();
            new EditUndoCommand().AddTo(item, this);
            new EditRedoCommand().AddTo(item, this);
            new PaneOpenChangeHistoryPaneCommand().AddTo(item, this);
        }

        /// <summary>
        /// Finds the editor that owns this one by asking every editor in the owning MdiEditor
        /// whether OwnsEditor(this) holds, and returns the first match. The result is null when
        /// this editor is not hosted in an MdiEditor or when no editor claims it.
        /// </summary>
        public Editor ProjectEditor
        {
            get
            {
                MdiEditor mdi = Owner as MdiEditor;
                if(mdi != null)
                {
                    foreach(Editor editor in mdi.ContainedEditors)
                    {
                        if(editor.OwnsEditor(this)) return editor;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The base editor owns nothing, so unless a subclass overrides this, EnumrateOwnedEditors
        /// yields nothing and ProjectEditor finds no owner.
        /// </summary>
        public virtual bool OwnsEditor(Editor editor)
        {
            return false;
        }

        /// <summary>
        /// Hook for owning editors; the base does nothing.
        /// </summary>
        public virtual void OwnedEditorGotFocus(Editor editor)
        {
        }

        public virtual XamlResourceFile ComputeSharedResourceDictionary()
        {
            return GetDefaultResourceDictionary();
        }

        /// <summary>
        /// Builds a new XamlResourceFile from the embedded default styles on every call; nothing is
        /// cached. Source is set to the same URL as a system Uri after loading.
        /// </summary>
        public static XamlResourceFile GetDefaultResourceDictionary()
        {
            Url url = new Url("embedded:BELRIDOR.AppLibrary/Themes/DefaultStyles.xaml");
            XamlResourceFile file = new XamlResourceFile();
            ((BaseFile)file).Load(url);
            file.LoadInternal();
            file.ResourceDictionary.Source = url.ToSystemUri();
            return file;
        }

        /// <summary>
        /// Defers to the owning project editor when there is one; otherwise the list comes back
        /// unchanged. Each ProjectEditor access repeats the owner search.
        /// </summary>
        public virtual IUrlList RunImportFilesUI(UIElement element, IUrlList list)
        {
            if(ProjectEditor != null)
            {
                return ProjectEditor.RunImportFilesUI(element, list);
            }
            return list;
        }

        /// <summary>
        /// Lazily yields the editors in the same MdiEditor that this editor owns, skipping itself.
        /// MdiEditor must be non-null. The sequence is read while it is iterated, so callers that
        /// close editors should take a snapshot first, as ConfirmCanCloseProject does.
        /// </summary>
        public IEnumerable<Editor> EnumrateOwnedEditors()
        {
            foreach(Editor editor in this.MdiEditor.ContainedEditors)
            {
                if(editor != this && OwnsEditor(editor))
                {
                    yield return editor;
                }
            }
        }

        /// <summary>
        /// Tests run in order and the first match returns its handler's result, even false. In that
        /// case base.OnCommand is never reached for that command. Only commands matching none of
        /// the tests go to the base pane.
        /// </summary>
        public override bool OnCommand(CommandContext cc)
        {
            if(cc.IsSystemCommand(ApplicationCommands.Undo)) return OnEditUndoCommand(cc);
            if(cc.IsSystemCommand(ApplicationCommands.Redo)) return OnEditRedoCommand(cc);
            if(cc.Command is EditPropertiesDocumentCommand) return OnEditPropertiesDocumentCommand(cc);
            if(cc.Command is ProjectOpenCommand) return OnProjectOpenCommand(cc);
            if(cc.Command is ProjectCreateCommand) return OnProjectCreateCommand(cc);
            if(cc.Command is FileSetStartupCommand) return OnFileSetStartupCommand(cc);
            if(cc.Command is FileOpenCommand) return OnFileOpenCommand(cc);
            if(cc.Command is FileReloadCommand) return OnFileReloadCommand(cc);
            if(cc.Command is FileSaveCommand) return OnFileSaveCommand(cc);
            if(cc.Command is FileSaveAsCommand) return OnFileSaveAsCommand(cc);
            if(cc.Command is FileSaveToCommand) return OnFileSaveToCommand(cc);
            if(cc.Command is MenuRecentFilesCommand) return OnMenuRecentFilesCommand(cc);
            if(cc.Command is MenuRecentProjectsCommand) return OnMenuRecentProjectsCommand(cc);
            if(cc.Command is FileOpenThisCommand) return OnFileOpenThisCommand(cc);
            if(cc.Command is FileOpenSelectedCommand) return OnFileOpenSelectedCommand(cc);
            if(cc.Command is FileManageRecentCommand) return OnFileManageRecentCommand(cc);
            if(cc.Command is FileManageRecentProjectsCommand) return OnFileManageRecentProjectsCommand(cc);
            if(cc.Command is ToolsClearAllSettingsCommand) return OnToolsClearAllSettingsCommand(cc);
            if(cc.Command is MiscReferFriendCommand) return OnMiscReferFriendCommand(cc);
            if(cc.Command is MenuTestFoldersCommand) return OnMenuTestFoldersCommand(cc);
            if(cc.Command is MenuTestFolderCommand) return OnMenuTestFolderCommand(cc);
            if(cc.Command is FileOpenTestFileCommand) return OnFileOpenTestFileCommand(cc);
            if(cc.IsDebugCommand("test-dialog")) return OnDebugTestDialogCommand(cc);
            if(cc.IsDebugCommand("test-output")) return OnDebugTestOutputCommand(cc);
            return base.OnCommand(cc);
        }

		/// <summary>
		/// Raised through OnModified each time ModifiedStatus actually changes value.
		/// </summary>
		public event EventHandler EditorModified;







		/// <summary>
		/// Setting the current value again is ignored, so listeners see only real transitions.
		/// Example: setting Clean on a clean editor raises nothing, while Clean to Dirty raises
		/// once.
		/// </summary>
		public int ModifiedStatus
		{
			get { return _mModifiedStatus; }
            set
            {
            	if(value == _mModifiedStatus) return;
                _mModifiedStatus = value;
                OnModified(this, new EventArgs());
            }
		}







		/// <summary>
		/// UpdateUI runs before the event is raised, so listeners see a refreshed UI. The event
		/// keeps the original sender.
		/// </summary>
		protected virtual void OnModified(object sender, EventArgs e)
		{
			UpdateUI();
			if(this.EditorModified != null) this.EditorModified(sender, e);
            
		}
		
		//The ActiveEditor may be a child of the current Editor
		//This makes necessary for the child editor to know
		//when it is focused and active. This property is to help them to know that.
		public static readonly DependencyProperty IsActiveEditorProperty =
														DependencyProperty.Register("IsActiveEditor", typeof(bool), typeof(Editor),
														new FrameworkPropertyMetadata(false,
                                                        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,null,new CoerceValueCallback(IsActiveEditorReadCallBack)));

		
		/// <summary>
		/// Set only by the static ActiveEditor setter. Its metadata flags (AffectsMeasure,
		/// AffectsRender) mean each change invalidates layout and rendering.
		/// </summary>
		public bool IsActiveEditor
		{
			get { return (bool)GetValue(IsActiveEditorProperty); }
            set { SetValue(IsActiveEditorProperty, value); }
		}
		
		private static void IsActiveEditorChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
		{
		}
		
        /// <summary>
        /// Coercion callback registered for IsActiveEditor; it returns every value unchanged.
        /// </summary>
        private static object IsActiveEditorReadCallBack(DependencyObject d, object value)
        {
            return value;
        }




        /// <summary>
        /// Both conditions are needed because InitialLoadDocumentPropertyPages builds its property
        /// bag from CurrentUrl.
        /// </summary>
        public override bool HasProperties
        {
            get
            {
                return HasDocumentProperties && (CurrentUrl != null);
            }
        }

        /// <summary>
        /// The editor itself is the object the properties pane inspects.
        /// </summary>
        public override object SelectionForProperties
        {
            get
            {
                return this;
            }
        }

        public override void LoadDocumentPropertyPages(PropertiesPane pane)
        {
            InitialLoadDocumentPropertyPages(pane);
        }
        
        /// <summary>
        /// The pane shares this editor's OperationManager, so edits made in it enter this editor's
        /// undo history. The basic file page is added first. Then every responder of the root
        /// editor that implements IDocumentPropertyPageProvider appends its own pages. CurrentUrl
        /// must be non-null.
        /// </summary>
        protected void InitialLoadDocumentPropertyPages(PropertiesPane pane)
        {
            pane.PropertyBag = new PropertyBag(new UIUrl(CurrentUrl));
            pane.SelectionHeader = CurrentUrl.Name;
            pane.OperationManager = OperationManager;
            pane.Owner = this;
            pane.AddPage<FilePropertyBasicDialogPage>().IsEnabled = true;
            foreach (var res in RootEditor.Responders.OfType<IDocumentPropertyPageProvider>())
            {
                res.LoadDocumentPropertyPagesFor(this, pane);
            }
        }

        /// <summary>
        /// Handled only when document properties are enabled.
        /// </summary>
        protected bool OnEditPropertiesDocumentCommand(CommandContext cc)
        {
            if(!HasDocumentProperties) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = HasDocumentProperties;
                return true;
            }

            // The source pane and OperateOn.Document are set before the properties pane opens, so
            // both are in place when it runs.
            PaneDock.LastPropertiesSourcePane = this;
            CustomApplication.OperateOn = OperateOn.Document;
 			new PaneOpenPropertiesPaneCommand().ExecuteOn(this);
            return true;            
        }








        /// <summary>
        /// EditorSavedAs fires after the URL changes through UpdateCurrentUrl. EditorSaved fires
        /// after an in-place save to the same URL object.
        /// </summary>
        public event EventHandler EditorSavedAs;
        public event EventHandler EditorSaved;

        /// <summary>
        /// Preferred starting folder for the save dialog. SelectSaveFile tries to create it when it
        /// does not exist, and uses it only if it then exists.
        /// </summary>
        public IUrl InitialSaveToFolder {get;set;}

        /// <summary>
        /// Suppressed while WithinClosing is positive, so saves made during closing neither refresh
        /// the UI nor notify listeners.
        /// </summary>
        protected virtual void OnEditorSaved(object sender, EventArgs e)
        {
        	if(WithinClosing > 0) return;
        	UpdateUI();
            if(this.EditorSaved != null) this.EditorSaved(sender, e);
        }

        protected virtual void OnEditorSavedAs(object sender, EventArgs e)
        {
        	if(WithinClosing > 0) return;
        	UpdateUI();
            if(this.EditorSavedAs != null) this.EditorSavedAs(sender, e);
        }



        /// <summary>
        /// Returns true with no prompt when there is no URL, the file does not exist yet, or the
        /// file is not read-only. For a read-only file the user must agree, and the result then
        /// depends on whether the file could be made writable.
        /// </summary>
        public virtual bool CheckOutForWriting(IUrl url)
        {
            if(url == null) return true;
            if(!url.DoesFileExist()) return true;
            if(!FileSystem.Default.IsReadOnly(url)) return true;
            UM.Format(@"""{0}"" is marked read-only.
Do you want to make it writable and overwrite it?", url.ToUIString());
            bool res = UM.ConfirmYesNo();
            if(!res) return false;
            return UM.TryMakeWritable(url);
    	}
    	
    	/// <summary>
    	/// Hook called just before the save dialog runs, after the default folder and name are set,
    	/// so overrides can replace them.
    	/// </summary>
    	protected virtual void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method)
    	{
    	}
    	
    	/// <summary>
    	/// The reason text completes the prompt sentence. For example, "printing" asks whether to
    	/// save before printing. An MdiEditor asks about all unsaved documents and saves them with
    	/// SaveAllChanged. Returns false only on Cancel or a failed save.
    	/// </summary>
    	public virtual bool SaveBefore(string reason)
        {
            if(!HasChangesToSave()) return true;
            
            
            if(this is MdiEditor)
            {
            	UM.Format(@"Save changes to unsaved documents before {0}?", reason);
            }
            else
            {
	            UM.Format(@"Save changes to {0} before {1}?", this.Title.Quote(), reason);
	                
            }
            MessageBoxResult mr = UM.ConfirmYesNoCancel();

            if(mr == MessageBoxResult.Cancel)
            {
            	return false;
            }
            else if(mr == MessageBoxResult.Yes)
            {
            	if(this is MdiEditor)
            	{
            		return ((MdiEditor)this).SaveAllChanged();
            	}
            	return SaveFile();
            }
            else /* No */
            {
            	return true;
            }
        }


        /// <summary>
        /// Saves in place, or through the Save dialog when no writable name exists.
        /// </summary>
        public bool SaveFile()
        {
            return SaveFile(null);
        }

        /// <summary>
        /// Saves the contents of the current editor to disk. If this is
        /// a new editor that has never been saved, or a read-only file
        /// is shown on screen, then the Save-As dialog box may be
        /// brought up so the user can specify/change the name. If the file is saved, returns
        /// true. Returns false if the save was aborted (for example because the user selected
        /// cancel in the Save As dialog box.
        /// </summary>
        public bool SaveFile(IUrl defUrl)
        {
            // First see if the file is actually writable ...
            if(!CheckOutForWriting(CurrentUrl)) return false;
            
            // For URL-backed editors, a missing, non-local or template URL cannot be written in
            // place. The target then comes from defUrl, or from the Save dialog when defUrl is
            // null. A cancelled dialog returns false before anything is written.
            IUrl url = CurrentUrl;
            if(HasUrlBackend)
            {
	            if(url == null || !url.IsLocalFile || url.OpenAsTemplate)
	            {
	                // no valid name to save to, we must use SaveAs
	                if(defUrl != null)
	                {
	                	url = defUrl;
	                }
	                else
	                {
		                url = SelectSaveFile(SaveMethod.Save);
	                }
	                if(url == null) return false;
	            }
            }
            // The editor is marked clean only after SaveToFile returns, so a write that throws
            // leaves the modified state as it was.
            SaveToFile(url, SaveMethod.Save);
            ModifiedStatus = (int) EditorModifiedStatus.Clean;

            // IUrl is an interface, so this is a reference comparison. Any different URL object,
            // even one naming the same path, goes through UpdateCurrentUrl.
            if(url != CurrentUrl)
            {
                UpdateCurrentUrl(url);
            }
            else
            {
	            // The new write time is recorded so the watcher's Changed event for this save does
	            // not count as an outside change. OnFileSystemChanged1 reloads only when the disk
	            // time is later than this value.
	            if(HasUrlBackend)
	            {
		            CurrentUrlWriteTimeOnOpened = url.GetLastWriteTime();
	            }
	            OnEditorSaved(this, new EventArgs());
            }
            ApplicationTracker.Default.TrackSaveFile(url, SaveMethod.Save);
            return true;
        }
        
		/// <summary>
		/// The steps run in a fixed order: stop watching the old path, remember it in PreviousUrl,
		/// adopt the new URL, resync XmlFile, notify, watch the new path and raise EditorSavedAs.
		/// The URL is added to the recent lists only when the path really differs, and to the owner
		/// editor's lists if there is one. StartWatching reads CurrentUrl, so url must be non-null.
		/// </summary>
		protected virtual void UpdateCurrentUrl(IUrl url)
		{
			StopWatching();
			PreviousUrl = CurrentUrl;
			SetCurrentUrl(url);
			if(XmlFile != null)
			{
				XmlFile.SourceUrl = url;
			}
			OnCurrentUrlChanged();
            StartWatching();
            OnEditorSavedAs(this, new EventArgs());
            if(CurrentUrl != null && !CurrentUrl.EqualsPath(PreviousUrl))
            {
	            if(OwnerEditor != null)
	            {
	            	OwnerEditor.AddRecentFile(CurrentUrl);
	            }
	            else
	            {
		            AddRecentFile(CurrentUrl);
	            }
			}
			if(CurrentUrl != null)
            {
            	OnCurrentUrlAvailable();
            }
		}
		
		/// <summary>
		/// Hook run whenever a non-null CurrentUrl becomes available after opening or a URL change.
		/// </summary>
		protected virtual void OnCurrentUrlAvailable()
		{
		}
		
		/// <summary>
		/// Keeps XmlFile.SourceUrl in step with CurrentUrl; overrides should call the base to keep
		/// this.
		/// </summary>
		protected virtual void OnCurrentUrlChanged()
		{
			if(XmlFile != null)
			{
				XmlFile.SourceUrl = CurrentUrl;
			}
		}

        /// <summary>
        /// Always asks for a name, then lets BeforeSaveToFile veto the save. Returns false on
        /// cancel or veto, with nothing written.
        /// </summary>
        public bool SaveFileAs()
        {
            IUrl url = SelectSaveFile(SaveMethod.SaveAs);
            if(url == null) return false;
            if(!BeforeSaveToFile(url, SaveMethod.SaveAs)) return false;
            SaveToFile(url, SaveMethod.SaveAs);
            ModifiedStatus = (int) EditorModifiedStatus.Clean;

            if(url != CurrentUrl)
            {
                UpdateCurrentUrl(url);
            }
            else
            {
	            OnEditorSaved(this, new EventArgs());
            }
            ApplicationTracker.Default.TrackSaveFile(url, SaveMethod.SaveAs);
            return true;
        }
        
        /// <summary>
        /// Picking the current URL object turns this into a normal SaveFile. Otherwise a copy is
        /// written, and CurrentUrl, ModifiedStatus and the saved events are left alone.
        /// </summary>
        public bool SaveFileTo()
        {
            IUrl url = SelectSaveFile(SaveMethod.SaveTo);
            if(url == null) return false;
            if(url == CurrentUrl)
            {
            	return SaveFile();
            }
            if(!BeforeSaveToFile(url, SaveMethod.SaveTo)) return false;
            SaveToFile(url, SaveMethod.SaveTo);
            ApplicationTracker.Default.TrackSaveFile(url, SaveMethod.SaveTo);
            return true;
        }
        
        /// <summary>
        /// Veto hook for Save As and Save To; returning false aborts before any write.
        /// </summary>
        protected virtual bool BeforeSaveToFile(IUrl url, SaveMethod method)
        {
        	return true;
        }
		
		/// <summary>
		/// Without an XmlFile this throws NotSupportedException, so editors that keep their content
		/// elsewhere must override it. For SaveTo the XmlFile's SourceUrl keeps pointing at the
		/// current document rather than the copy.
		/// </summary>
		protected virtual void SaveToFile(IUrl url, SaveMethod method)
		{
			if(XmlFile != null)
	        {
	            XmlFile.Save(url);
	            if(method != SaveMethod.SaveTo)
		        {
		        	XmlFile.SourceUrl = url;
		        }
	        }
	        else
	        {
	        	throw new NotSupportedException();
	        }
		}
		
        
        
        /// <summary>
        /// The dialog starts in the current document's folder with its name minus the extension.
        /// InitialSaveToFolder overrides that folder once it exists, and InitSaveDialog runs last.
        /// A null or false dialog result becomes null, which callers treat as cancel.
        /// </summary>
        protected IUrl SelectSaveFile(SaveMethod method)
        {
            using(CustomSaveFileDialog dlg = new CustomSaveFileDialog("SaveFile"))
            {
                if(CurrentUrl != null)
                {
                    dlg.InitialFolder = CurrentUrl.ToFolder();
                    dlg.SelectedFile = new Url(CurrentUrl.NameWithoutExtension);
                }
                if(InitialSaveToFolder != null)
                {
                	if(!InitialSaveToFolder.DoesFolderExist())
                	{
                		FileSystem.Default.TryCreateFolder(InitialSaveToFolder);
                	}
                	
                	if(InitialSaveToFolder.DoesFolderExist())
                	{
	                	dlg.InitialFolder = InitialSaveToFolder;
                	}
                }
                InitSaveDialog(dlg, method);
                bool? ret = dlg.Run(this.CustomWindow);
                if(ret == null) return null; // somehow failed due to our checking exist property false
                if(ret == false) return null; // user canceled
                
                return dlg.SelectedFile;
            }
        }


		/// <summary>
		/// Extension filters applied in AddRecentFile. A non-empty allowed list acts as a
		/// whitelist; a non-empty disallowed list acts as a blacklist.
		/// </summary>
		ExtensionList _mRecentFileDisallowedExtensions = new ExtensionList();
		ExtensionList _mRecentFileAllowedExtensions = new ExtensionList();
		/// <summary>
		/// Each collection carries a name, and the manage and reset handlers keep that name when
		/// they replace the collection.
		/// </summary>
		RecentFilesCollection _mRecentFiles = new RecentFilesCollection("RecentFiles");
		RecentFilesCollection _mRecentProjects = new RecentFilesCollection("RecentProjects");

		public ExtensionList RecentFileDisallowedExtensions
		{
			get { return _mRecentFileDisallowedExtensions; }
			set { _mRecentFileDisallowedExtensions = value; }
		}

		public ExtensionList RecentFileAllowedExtensions
		{
			get { return _mRecentFileAllowedExtensions; }
			set { _mRecentFileAllowedExtensions = value; }
		}
		
		public RecentFilesCollection RecentFiles
		{
		    get { return _mRecentFiles; }
		    set { _mRecentFiles = value; }
		}

		public RecentFilesCollection RecentProjects
		{
		    get { return _mRecentProjects; }
		    set { _mRecentProjects = value; }
		}
		
		/// <summary>
		/// Only a null dialog result aborts. Any other result replaces RecentFiles with the URLs in
		/// the dialog's table, under the same name, and saves them to Settings at once.
		/// </summary>
		protected bool OnFileManageRecentCommand(CommandContext cc)
		{
		    if(!EnableOpenFile) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = EnableOpenFile;
                return true;
            }

            ManageRecentFilesDialogPage page = new ManageRecentFilesDialogPage();
            page.Title = cc.Command.DialogTitle;
            Dialog dlg = new Dialog(page);
            dlg.InitializeComponent();
            page.LoadFiles(RecentFiles);
            bool? ret = dlg.Run(this.CustomWindow);
            if(ret == null) {cc.IsAborted = true; return true;}
            RecentFiles = new RecentFilesCollection(RecentFiles.Name, page.Content.Table.GetUrlList());
            RecentFiles.Save(Settings);
            
            return true;
		}

		/// <summary>
		/// Same flow as the recent-files manager, but for RecentProjects and gated by
		/// EnableProjects.
		/// </summary>
		protected bool OnFileManageRecentProjectsCommand(CommandContext cc)
		{
            if(!EnableProjects) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = EnableProjects;
                return true;
            }

            ManageRecentFilesDialogPage page = new ManageRecentFilesDialogPage();
            page.Title = cc.Command.DialogTitle;
            Dialog dlg = new Dialog(page);
            dlg.InitializeComponent();
            page.LoadFiles(RecentProjects);
            bool? ret = dlg.Run(this.CustomWindow);
            if(ret == null) {cc.IsAborted = true; return true;}
            RecentProjects = new RecentFilesCollection(RecentProjects.Name, page.Content.Table.GetUrlList());
            RecentProjects.Save(Settings);
            
            return true;
		}
		
        /// <summary>
        /// Only local files are checked for existence; other URLs go straight to OpenFile.
        /// </summary>
        protected bool OnFileOpenThisCommand(CommandContext cc)
        {
            if(!EnableOpenFile) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = EnableOpenFile;
                return true;
            }

            if(cc.Command.UrlArgument.IsLocalFile && !cc.Command.UrlArgument.DoesFileExist())
            {
                UM.Format(@"{0} does not exist".Fmt(cc.Command.UrlArgument.ToUIString().Quote()));
                UM.ConfirmOK();
                cc.IsAborted = true;
                return true;
            }

			OpenFile(cc.Command.UrlArgument, true);
            return true;
        }

        /// <summary>
        /// Handled only when the command came from inside the last focused leaf pane, so a
        /// selection in another pane never opens anything. It is enabled only when that pane has a
        /// selected URL.
        /// </summary>
        protected bool OnFileOpenSelectedCommand(CommandContext cc)
        {
            if(!EnableOpenFile) return false;

            if(PaneDock.LastFocusedLeafPane == null) return false;

            if(cc.OriginalDependencyObject == null) return false;
            if(!PaneDock.LastFocusedLeafPane.IsAncestorOf(cc.OriginalDependencyObject)) return false;

            IUrl url = PaneDock.LastFocusedLeafPane.SelectedUrl;
            if(cc.InUpdate)
            {
                cc.IsEnabled = url != null;
                return true;
            }
            if(url.IsLocalFile && !url.DoesFileExist())
            {
                UM.Format(@"{0} does not exist".Fmt(url.ToUIString().Quote()));
                UM.ConfirmOK();
                cc.IsAborted = true;
                return true;
            }
			OpenFile(url, true);
            return true;
        }

        /// <summary>
        /// The submenu is rebuilt during the update pass only when Command.Argument does not hold
        /// the current RecentFiles object. Replacing the collection therefore triggers one rebuild,
        /// and later updates reuse the items. A separator is added only when at least one recent
        /// entry exists. Executing the menu item itself does nothing but reports handled.
        /// </summary>
        protected bool OnMenuRecentFilesCommand(CommandContext cc)
        {
            if(!EnableOpenFile) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                
                if(cc.Command != null && cc.Command.Argument != RecentFiles)
                {
                    cc.Command.Argument = RecentFiles;

                    cc.ItemsControl.Items.Clear();

                    foreach(IUrl url in RecentFiles)
                    {
                        new FileOpenRecentCommand(url).AddTo(cc.ItemsControl, this);
                    }
                    if(cc.ItemsControl.Items.Count > 0)
                    {
	                    cc.ItemsControl.AddSeparator(); // separator
                    }
                    
                    new FileManageRecentCommand().AddTo(cc.ItemsControl, this);
                }
                return true;
            }
            return true;
        }

		/// <summary>
		/// Same lazy rebuild as the recent-files menu, keyed on the RecentProjects object.
		/// </summary>
		protected bool OnMenuRecentProjectsCommand(CommandContext cc)
		{
            if(!EnableProjects) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                
                if(cc.Command != null && cc.Command.Argument != RecentProjects)
                {
                    cc.Command.Argument = RecentProjects;

                    cc.ItemsControl.Items.Clear();

                    foreach(IUrl url in RecentProjects)
                    {
                        new FileOpenRecentCommand(url).AddTo(cc.ItemsControl, this);
                    }
                    if(cc.ItemsControl.Items.Count > 0)
                    {
	                    cc.ItemsControl.AddSeparator(); // separator
                    }
                    
                    new FileManageRecentProjectsCommand().AddTo(cc.ItemsControl, this);
                }
                return true;
            }
            return true;
		}

	    /// <summary>
	    /// Reads and overwrites a test key in the shared persistent settings, then shows the
	    /// startup-file dialog page as a debug check.
	    /// </summary>
	    protected bool OnDebugTestDialogCommand(CommandContext cc)
        {
            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            
            
            string s1 = PersistentSettings.Shared.GetString("test/test2", "12");
            PersistentSettings.Shared.Set("test/test2", "14");
            Dialog dlg = new Dialog(new SetStartupFileDialogPage());
            dlg.Run(this.CustomWindow);
            return true;
        }

        protected bool OnDebugTestOutputCommand(CommandContext cc)
        {
            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            
            // Debug check that writes a line to standard output through ExecContext.
            ExecContext.LogStandard("Hello world\n");

            return true;
        }

        /// <summary>
        /// Only the editor that created the test-file command handles it, so commands added by
        /// other editors pass through.
        /// </summary>
        protected bool OnFileOpenTestFileCommand(CommandContext cc)
        {
            if(cc.Command.Owner != this) return false;
            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
			OpenFile((IUrl)cc.Command.Argument, true);
            return true;
        }

        /// <summary>
        /// ChangeCount works as a "populated" flag. The first update pass adds one item for each
        /// file in the folder matching TestFilePattern, searched shallowly, and later passes leave
        /// the items alone.
        /// </summary>
        protected bool OnMenuTestFolderCommand(CommandContext cc)
        {
            if(cc.Command.Owner != this) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                
                if(cc.Command != null && cc.Command.ChangeCount == 0)
                {
                    cc.Command.ChangeCount += 1;
					IUrl folder = cc.Command.Argument as IUrl;

					IEnumerable<IUrl> files = FileSystem.Default.EnumerateFiles(folder, TestFilePattern, FileTreeOperation.Shallow);
                    
                    foreach(IUrl f in files)
                    {
                        new FileOpenTestFileCommand(f).AddTo(cc.ItemsControl, this);
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Offered only by a top-level editor (no Owner) that has TestFolders. On the first update
        /// pass it adds one submenu for each subfolder matching TestFolderPattern, searched one
        /// level deep in every test folder.
        /// </summary>
        protected bool OnMenuTestFoldersCommand(CommandContext cc)
        {
            if(Owner != null) return false;
            if(TestFolders == null) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                
                if(cc.Command != null && cc.Command.ChangeCount == 0)
                {
                    cc.Command.ChangeCount += 1;
                    foreach(IUrl folderUrl in TestFolders)
                    {
		                IEnumerable<IUrl> folders = FileSystem.Default.EnumerateFolders(folderUrl, TestFolderPattern, FileTreeOperation.Shallow);
                    
                        foreach(IUrl f in folders)
                        {
                            new MenuTestFolderCommand(f).AddTo(cc.ItemsControl, this);
                        }
                    }
                }
                return true;
            }
            return true;
        }

		/// <summary>
		/// Not handled without an OperationManager; when one exists, the command is enabled only
		/// while there is something to redo.
		/// </summary>
		protected bool OnEditRedoCommand(CommandContext cc)
        {
            if(OperationManager == null) return false;
            
            if(cc.InUpdate)
            {
                cc.IsEnabled = OperationManager.CanRedo;
                return true;
            }

            OperationManager.Redo();
            return true;
        }

        /// <summary>
        /// Mirrors redo: enabled by CanUndo and reverts the latest operation.
        /// </summary>
        protected bool OnEditUndoCommand(CommandContext cc)
        {
            if(OperationManager == null) return false;
            
            if(cc.InUpdate)
            {
                cc.IsEnabled = OperationManager.CanUndo;
                return true;
            }

            OperationManager.Undo();
            return true;
        }


        /// <summary>
        /// Watches the current document only; StartWatching and StopWatching replace and dispose
        /// it.
        /// </summary>
        protected System.IO.FileSystemWatcher Watcher;
        /// <summary>
        /// Last disk write time seen by OnFileSystemChanged, used to drop repeated events for the
        /// same write.
        /// </summary>
        protected DateTime LastCheckDiskTime;
        /// <summary>
        /// Extra watchers keyed by URL, with their callbacks and last content hashes. The three
        /// dictionaries are created together in AddFileWatch.
        /// </summary>
        protected Dictionary<IUrl, FileSystemWatcher> OtherWatchers;
        protected Dictionary<IUrl, Action> OtherWatcherActions;
        protected Dictionary<IUrl, string> OtherWatcherChecksums;

        /// <summary>
        /// Always stops the previous watcher first, so at most one main watcher exists. CurrentUrl
        /// must be non-null. Nothing is watched for non-local URLs, when auto-reload is off, or
        /// when the folder is missing. The watcher covers the folder filtered to the file name, so
        /// creates, deletes and renames of that name are reported too.
        /// </summary>
        public void StartWatching()
        {
            StopWatching();
            
            if(!CurrentUrl.IsLocalFile) return; // we can't watch sole and embedded
            
            if(!EnableAutoReloadFile) return;

            IUrl folder = CurrentUrl.ToFolder();
            if(!folder.DoesFolderExist()) return;
            
            Watcher = new  System.IO.FileSystemWatcher();
            Watcher.Path = folder.ToFileSystemPath();
            Watcher.Filter = CurrentUrl.Name;
            Watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
            Watcher.IncludeSubdirectories = false;
            Watcher.Changed += new FileSystemEventHandler(OnFileSystemChanged);
            Watcher.Created += new FileSystemEventHandler(OnFileSystemChanged);
            Watcher.Deleted += new FileSystemEventHandler(OnFileSystemChanged);
            Watcher.Renamed += new RenamedEventHandler(OnFileSystemChanged);
            Watcher.EnableRaisingEvents = true;
        }

        public void StopWatching()
        {
            if(Watcher == null) return;
            
            Watcher.EnableRaisingEvents = false;
            
            Watcher.Dispose();
            Watcher = null;
        }
		
		/// <summary>
		/// FileSystemWatcher raises this on a background thread. Events that arrive while any modal
		/// message is open are dropped, not queued. Only events whose full path equals CurrentUrl
		/// go on.
		/// </summary>
		protected void OnFileSystemChanged(object source,  System.IO.FileSystemEventArgs e)
        {
        	if(UserMessenger.CurrentModalOpenCount > 0) return;
            
            Url url = new Url(e.FullPath);

            if(!url.Equals(CurrentUrl)) return;
            
            // A single write can raise several Changed events with the same timestamp. Once a
            // timestamp has been handled, the later events for it stop here. Example: two events
            // at 10:00:05 lead to one reload check.
            if(url.TryGetLastWriteTime() == LastCheckDiskTime)
            {
                // If timestamps are same, no need to revert. It may be due to our own
                // save op that has set the same timestamps.
                return;
            }
            
            LastCheckDiskTime = url.TryGetLastWriteTime();

            // The rest of the work is posted to the UI dispatcher, because reloading and prompting
            // must run on the UI thread.
            Dispatcher.BeginInvoke(
            		(Action)(() => OnFileSystemChanged1(source, e))
            		);
        }
        
        
        /// <summary>
        /// Runs on the UI thread. A Changed event reloads only if the disk time is later than the
        /// time recorded at open or save, so the editor's own saves are ignored. A Renamed event
        /// moves the editor to the new path. Created and Deleted events do nothing here.
        /// </summary>
        protected void OnFileSystemChanged1(object source, FileSystemEventArgs e)
        {
            Url url = new Url(e.FullPath);
            
            if(e.ChangeType == WatcherChangeTypes.Changed)
            {
                if(CurrentUrl.GetLastWriteTime() > CurrentUrlWriteTimeOnOpened)
                {
                    AutoReloadFile();
                }
            }
            else if(e.ChangeType == WatcherChangeTypes.Renamed)
            {
                UpdateCurrentUrl(url);
            }
        }

		
		/// <summary>
		/// Does nothing when no extra watchers exist or the URL was never added. Otherwise it stops
		/// and disposes the watcher and forgets its callback.
		/// </summary>
		protected void RemoveFileWatch(IUrl url)
        {
            if(OtherWatchers == null) return;
            System.IO.FileSystemWatcher watcher = null;
            if (OtherWatchers.TryGetValue(url, out watcher))
            {
                watcher.EnableRaisingEvents = false;

                watcher.Dispose();
                OtherWatchers.Remove(url);
                OtherWatcherActions.Remove(url);
            }
		}

		/// <summary>
		/// The three dictionaries are created together on first use. The current content hash is
		/// recorded so that later events with unchanged content are ignored. Adding a URL again
		/// replaces its callback and watcher entries. The watcher is also placed in
		/// ThingsToDispose.
		/// </summary>
		protected void AddFileWatch(IUrl url, Action action)
        {
            if(OtherWatchers == null)
            {
                OtherWatcherActions = new Dictionary<IUrl, Action>();
                OtherWatchers = new Dictionary<IUrl, FileSystemWatcher>();
                OtherWatcherChecksums = new Dictionary<IUrl, string>();
            }
            OtherWatcherChecksums[url] = url.ComputeHashString();

            
            System.IO.FileSystemWatcher watcher = new  System.IO.FileSystemWatcher();
            ThingsToDispose.Add(watcher);
            watcher.Path = url.ToFolder().ToFileSystemPath();
            watcher.Filter = url.Name;
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            watcher.IncludeSubdirectories = false;
            watcher.EnableRaisingEvents = true;
            watcher.Changed += new FileSystemEventHandler(OnOtherFileSystemChanged);
            watcher.Created += new FileSystemEventHandler(OnOtherFileSystemChanged);
            watcher.Deleted += new FileSystemEventHandler(OnOtherFileSystemChanged);
            watcher.Renamed += new RenamedEventHandler(OnOtherFileSystemChanged);
            
            OtherWatcherActions[url] = action;
            OtherWatchers[url] = watcher;

		}
		
		/// <summary>
		/// Runs on the watcher's thread. For a tracked URL, an unchanged hash stops here. A missing
		/// file stores null, so a recreated file always counts as changed. The callback is posted
		/// to the dispatcher. Example: a save that rewrites identical bytes gives the same hash and
		/// is ignored.
		/// </summary>
		protected void OnOtherFileSystemChanged(object source,  System.IO.FileSystemEventArgs e)
        {
        	Url url = new Url(e.FullPath);
        	
        	string oldHash = null;
        	
        	if(OtherWatcherChecksums.TryGetValue(url, out oldHash))
        	{
		        if(url.DoesFileExist())
		        {
		        	string newHash = url.ComputeHashString();
		        	if(oldHash == newHash) return;
		        	OtherWatcherChecksums[url] = newHash;
		        }
		        else
		        {
		        	OtherWatcherChecksums[url] = null;
		        }
			}
            
            Action action = null;
			if(OtherWatcherActions.TryGetValue(url, out action))
			{
				Dispatcher.BeginInvoke(action);
			}
		}
        
        /// <summary>
        /// Offered only by a top-level editor. After confirmation it resets the shared persistent
        /// settings and replaces both recent lists in memory with empty ones that keep their names.
        /// </summary>
        protected bool OnToolsClearAllSettingsCommand(CommandContext cc)
        {
        	if(Owner != null) return false;
        	
            if(cc.InUpdate)
            {
            	cc.IsEnabled = true;
                return true;
            }
            UM.Format("Do you really want to reset all settings?");
            if(UM.ConfirmYesNo())
            {
            	PersistentSettings.Shared.Reset();
            	RecentFiles = new RecentFilesCollection(RecentFiles.Name);
            	RecentProjects = new RecentFilesCollection(RecentProjects.Name);
            }
            
            return true;
        }

        /// <summary>
        /// Offered only by a top-level editor. The message is prefilled from the program title,
        /// company and web site in GlobalVariables. InitializeReferFriendDialog can then adjust the
        /// page before it runs over the application's main window.
        /// </summary>
        protected bool OnMiscReferFriendCommand(CommandContext cc)
        {
        	if(Owner != null) return false;
        	
            if(cc.InUpdate)
            {
            	cc.IsEnabled = true;
                return true;
            }
            
			GenericDialog<ReferFriendDialogPage> dlg = new GenericDialog<ReferFriendDialogPage>(InitMode.InitializeComponent);
			dlg.Page.Content._mMessage.Text = @"Hi!
I really like this {0} program by {1}.
You should check it out:
{2}".Fmt(
	GlobalVariables.ProgramShortTitle,
	GlobalVariables.Company,
	GlobalVariables.CompanyWebSite
);

			InitializeReferFriendDialog(dlg.Page);
			dlg.Run(Application.Current.MainWindow);
			
			
			
            
            return true;
        }


		
		/// <summary>
		/// Hook to customise the refer-a-friend page before it is shown; the base does nothing.
		/// </summary>
		protected virtual void InitializeReferFriendDialog(ReferFriendDialogPage page)
		{
		}
		
        /// <summary>
        /// Both a null and a false dialog result count as cancel; only a confirmed selection is
        /// opened, with select set.
        /// </summary>
        protected bool OnFileOpenCommand(CommandContext cc)
        {
            if(!EnableOpenFile) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = EnableOpenFile;
                return true;
            }
            
            using (CustomOpenFileDialog dlg = new CustomOpenFileDialog("OpenFile"))
            {
		        InitOpenDialog(dlg);
	            bool? ret = dlg.Run(this.CustomWindow);
	            if(ret == null || ret == false)
	            {
	                cc.IsAborted = true;
	                return true;
	            }
	            OpenFile(dlg.SelectedFile, true);
		    }
            return true;
        }

        /// <summary>
        /// Needs a current URL. The prompt warns about losing changes only when the editor is
        /// dirty. On OK the current URL is reopened through OpenFile.
        /// </summary>
        protected bool OnFileReloadCommand(CommandContext cc)
        {
            if(!EnableReloadFile) return false;

            if(CurrentUrl == null) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = EnableReloadFile;
                return true;
            }
            
            
            if(ModifiedStatus == (int)EditorModifiedStatus.Clean)
            {
            	UM.Format(@"Do you want to reload {0}?", CurrentUrl.Name.Quote());
            }
            else
            {
            	UM.Format(@"{0} has unsaved changes.

Do you want to reload {0} and loose all changes?", CurrentUrl.Name.Quote());
            }
			
			bool recon = UM.ConfirmOKCancel();
            if(recon == false)
            {
                cc.IsAborted = true;
                return true;
            }
			OpenFile(CurrentUrl, true);
            return true;
        }
		
		/// <summary>
		/// The URL commands act on; subclasses may return something other than the document's own
		/// URL.
		/// </summary>
		public virtual IUrl ActiveUrl
		{
			get
			{
				return CurrentUrl;
			}
		}

    

		/// <summary>
		/// Proposed in the set-startup dialog; by default the same as ActiveUrl.
		/// </summary>
		public virtual IUrl StartupCandidateUrl
		{
			get
			{
				return ActiveUrl;
			}
		}
		
        public bool IsMdiChild
        {
        	get { return Owner is MdiEditor; }
        }
        
        /// <summary>
        /// An explicit base title wins. Otherwise the current URL's name is used unless it is a
        /// template, then the startup URL's name under the same rule, then a fixed fallback.
        /// Example: CurrentUrl "report.xaml" with TitleHideExtension gives "report".
        /// </summary>
        public override string Title
        {
            get
            {
            	if(base.Title != null) return base.Title;
            	
            	if(CurrentUrl != null && !IsTemplateFile(CurrentUrl))
            	{
	            	if(TitleHideExtension)
	            	{
	            		return CurrentUrl.NameWithoutExtension;
	            	}
                	return CurrentUrl.Name;
            	}
            	
            	if(StartupUrl != null && !IsTemplateFile(StartupUrl))
            	{
	            	if(TitleHideExtension)
	            	{
	            		return StartupUrl.NameWithoutExtension;
	            	}
                	return StartupUrl.Name;
            	}
            	
            	return "Untilted";
            }
            
        }

		/// <summary>
		/// Shared by every editor instance in the process.
		/// </summary>
		static Editor _smActiveEditor;
		static Editor _smActiveProjectEditor;

        /// <summary>
        /// The getter drops an editor whose Parent is null, so a detached pane is never returned.
        /// The setter clears the flag on the old editor, sets the new one and flags it. A project
        /// editor also becomes ActiveProjectEditor. Setting the same editor again clears the flag
        /// and then sets it back.
        /// </summary>
        public static Editor ActiveEditor
        {
            get
            {
            	if(_smActiveEditor != null && _smActiveEditor.Parent == null)
            	{
            		_smActiveEditor = null;
            	}
                return _smActiveEditor;
            }
            set
            {
            	if(_smActiveEditor != null)
            	{
            		_smActiveEditor.IsActiveEditor = false;
            	}
            	
                _smActiveEditor = value;
                
                if(value != null && value.IsProjectEditor)
                {
                	ActiveProjectEditor = value;
                }
                
                if(_smActiveEditor != null)
                {
                	_smActiveEditor.IsActiveEditor = true;
                }
            }
        }
        
        /// <summary>
        /// Uses the same stale-parent check as ActiveEditor; the setter changes no IsActiveEditor
        /// flags.
        /// </summary>
        public static Editor ActiveProjectEditor
        {
            get
            {
            	if(_smActiveProjectEditor != null && _smActiveProjectEditor.Parent == null)
            	{
            		_smActiveProjectEditor = null;
            	}
                return _smActiveProjectEditor;
            }
            set
            {
                _smActiveProjectEditor = value;
            }
        }
        
        /// <summary>
        /// Feature switches read by the command handlers and menu builders. The constructor turns
        /// most of them on. EnableOpenProject, EnableProjects, EnableNewFile, EnableSaveAll and
        /// IsProjectEditor stay false unless set.
        /// </summary>
        public bool EnableOpenProject {get;set;}
        public bool EnableProjects {get;set;}
        public bool EnableReloadFile {get;set;}
        public bool EnableAutoReloadFile {get;set;}
        public bool EnableNewFile {get;set;}
        public bool EnableOpenFile {get;set;}
        public bool EnableSaveFile {get;set;}
        public bool EnableSaveAsFile {get;set;}
        public bool EnableSaveToFile {get;set;}
        public bool EnableSaveAll {get;set;}
        public bool EnableEmailFile {get;set;}
        public bool EnableAutoOpenStartPage {get;set;}
        public bool EnableXamlEditing{get;set;}
        public bool EnableEditing{get;set;}
        public bool EnableRecentFiles {get;set;}
        public string DefaultExtension {get;set;}
        public bool IsProjectEditor {get; set;}
        /// <summary>
        /// When true, SaveFile needs a writable local URL, and a file missing from disk counts as
        /// unsaved.
        /// </summary>
        public bool HasUrlBackend {get;set;}

        /// <summary>
        /// Each top-level menu appears only when its flag is set. Format, Insert, Project and
        /// Target are off by default.
        /// </summary>
        public bool EnableMenuFile {get;set;}
        public bool EnableMenuEdit {get;set;}
        public bool EnableMenuFormat {get;set;}
        public bool EnableMenuInsert {get;set;}
        public bool EnableMenuView {get;set;}
        public bool EnableMenuProject {get;set;}
        public bool EnableMenuTarget {get;set;}
        public bool EnableMenuTools {get;set;}
        public bool EnableMenuWindow {get;set;}
        public bool EnableMenuHelp {get;set;}
        public bool EnableMenuDebug {get;set;}
        
		/// <summary>
		/// Sources for the test-folder menus. TestFilePattern and TestFolderPattern filter the
		/// shallow searches.
		/// </summary>
		public IUrlList TestFolders {get;set;}
		public string TestFilePattern {get;set;}
		public string TestFolderPattern {get;set;}
		
        /// <summary>
        /// Used for the title when there is no CurrentUrl, and opened on first activation when
        /// nothing else is configured.
        /// </summary>
        public IUrl StartupUrl {get;set;}
        public IUrl PreviousUrl {get;set;}
        /// <summary>
        /// Backing value for ModifiedStatus; holds an EditorModifiedStatus as an int.
        /// </summary>
        private int _mModifiedStatus;
        
        
        /// <summary>
        /// The OperationManager is created here, so the undo, redo and operation helpers always
        /// have one unless a subclass clears it. PropertyBag wraps the editor itself.
        /// </summary>
        public Editor()
        {
            this.EnableHeader = true;
            this.EnableOpenFile = false;
            this.EnableReloadFile = true;
            this.EnableAutoReloadFile = true;
            this.EnableSaveFile = true;
            this.EnableSaveAsFile = true;
            this.EnableSaveToFile = true;
            this.EnableEmailFile = true;
            this.EnableClose = true;
            this.EnableAutoOpenStartPage = true;
            this.EnableXamlEditing = false;
            this.EnableEditing = true;
            this.EnableRecentFiles = true;
            
            this.HasDocumentProperties = true;
            
            this.HasUrlBackend = true;
            this.EnableOperations = true;

			this.EnableMenuFile = true;
			this.EnableMenuEdit = true;
			this.EnableMenuView = true;
			this.EnableMenuTools = true;
			this.EnableMenuWindow = true;
			this.EnableMenuHelp = true;
			this.EnableMenuDebug = true;
            DefaultExtension = "txt";
            HeaderTitle = "Editor";

            this.OperationManager = new OperationManager(this);
            PropertyBag = new PropertyBag(this);
        }
        
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}


		/// <summary>
		/// The ids "test-dialog" and "test-output" must match the IsDebugCommand tests in
		/// OnCommand, or these items would have no handler here.
		/// </summary>
		protected virtual void BuildDebugMenu(CustomMenuItem item)
        {
            new DebugCommand("test-dialog", "Test Dialog").AddTo(item, this);
            new DebugCommand("test-output", "Test Output").AddTo(item, this);
            item.AddSeparator();
            new DebugToggleUpdatesServerCommand().AddTo(item, this);
            new DebugResetLicenseCommand().AddTo(item, this);
            new DebugLaunchDebuggerCommand().AddTo(item, this);
            new DebugToggleAllowDeveloperUiCommand().AddTo(item, this);
            item.AddSeparator();
            new DebugThrowCommandExceptionCommand().AddTo(item, this);
            new DebugThrowExceptionCommand().AddTo(item, this);
            new DebugOpenBadUrlCommand().AddTo(item, this);
            new DebugOpenUnsupportedUrlCommand().AddTo(item, this);
            item.AddSeparator();
            new DebugSlowDownThreadsCommand().AddTo(item, this);
			item.AddSeparator();
            new DebugWalkResourcesCommand().AddTo(item, this);
            new DebugWalkPaneTreeCommand().AddTo(item, this);
            item.AddSeparator();
            new ImageCapturePaneCommand().AddTo(item, this);
            new ImageCaptureWindowCommand().AddTo(item, this);
        }

		/// <summary>
		/// Cut, copy, paste, delete, select-all and find always appear. Undo, redo, rename and
		/// properties appear only when EnableEditing is set.
		/// </summary>
		protected virtual void BuildEditMenu(CustomMenuItem item)
        {
            if(EnableEditing)
            {
                new EditUndoCommand().AddTo(item, this);
                new EditRedoCommand().AddTo(item, this);
                item.AddSeparator();
            }
            
                new EditCutCommand().AddTo(item, this);
                new EditCopyCommand().AddTo(item, this);
                new EditPasteCommand().AddTo(item, this);

            item.AddSeparator();
            new EditDeleteCommand().AddTo(item, this);
            if(EnableEditing)
            {
                item.AddSeparator();
                new EditRenameCommand().AddTo(item, this);
                new EditPropertiesCommand().AddTo(item, this);
            }

            item.AddSeparator();
            new EditSelectAllCommand().AddTo(item, this);
        
            item.AddSeparator();
            new MenuEditFindCommand().AddTo(item, this);
        }
        
        /// <summary>
        /// Project commands come first when projects are enabled. Modal editors leave out new,
        /// open, startup, reload, the save group, send-to and exit. The test-folder submenu appears
        /// only in non-final releases, and Exit is left out inside an Office add-in.
        /// </summary>
        protected virtual void BuildFileMenu(CustomMenuItem item)
        {
            if(EnableProjects)
            {
                new ProjectCreateCommand().AddTo(item, this);
                new ProjectOpenCommand().AddTo(item, this);
                new ProjectCloseCommand().AddTo(item, this);
                item.AddSeparator();
            }
        
        	if(!IsModal)
        	{
            	
                BuildFileMenuNewPart(item);
	            new FileOpenCommand().AddTo(item, this);

	            item.AddSeparator();
	            new FileSetStartupCommand().AddTo(item, this);
	            item.AddSeparator();
	            new FileReloadCommand().AddTo(item, this);

                BuildFileMenuSaveAsPart(item);
	            item.AddSeparator();
	            new MenuSendToCommand().AddTo(item, this);
			}
			
			if(EnableEditing)
			{
				new EditPropertiesDocumentCommand().AddTo(item, this);
			}
			
            item.AddSeparator();
            new FileCloseCommand().AddTo(item, this);
        	
            item.AddSeparator();
            new FilePrintCommand().AddTo(item, this);
        	
        	item.AddSeparator();
            if(GlobalVariables.ReleaseStatus != ReleaseStatus.Final)
            {
            	new MenuTestFoldersCommand().AddTo(item, this);
            	item.AddSeparator();
           }

            if(EnableRecentFiles)
            {
            	new MenuRecentFilesCommand().AddTo(item, this);
            }
            if(EnableProjects)
            {
            	new MenuRecentProjectsCommand().AddTo(item, this);
            }
            
            BuildFileMenuSuffix(item);

            if(!IsModal && GlobalVariables.ApplicationType != ApplicationType.OfficeAddIn)
            {
	            item.AddSeparator();
	            new ApplicationExitCommand().AddTo(item, this);
	    	}
        }
        
        /// <summary>
        /// New appears only when EnableNewFile is set.
        /// </summary>
        protected virtual void BuildFileMenuNewPart(CustomMenuItem item)
        {
            if(EnableNewFile)
            {
                new FileNewCommand().AddTo(item, this);
            }
        }
        
		/// <summary>
		/// Overridable so subclasses can change the save group; it starts with its own separator.
		/// </summary>
		protected virtual void BuildFileMenuSaveAsPart(CustomMenuItem item)
		{
            item.AddSeparator();
            new FileSaveCommand().AddTo(item, this);
            new FileSaveAsCommand().AddTo(item, this);
            new FileSaveToCommand().AddTo(item, this);
            new FileSaveAllCommand().AddTo(item, this);
		}

		
        /// <summary>
        /// Hook for extra items near the end of the File menu, before Exit.
        /// </summary>
        protected virtual void BuildFileMenuSuffix(CustomMenuItem item)
        {
        }
        

        protected virtual void BuildInsertMenu(CustomMenuItem item)
        {
		}

        protected virtual void BuildFormatMenu(CustomMenuItem item)
        {
		}

        protected virtual void BuildHelpMenu(CustomMenuItem item)
        {
        	new HelpPaneOpenTocPaneCommand().AddTo(item, this);
        	new HelpPaneOpenBrowseSequencePaneCommand().AddTo(item, this);
            item.AddSeparator();
        	new HelpPaneOpenIndexPaneCommand().AddTo(item, this);
        	new HelpPaneOpenIndexResultsPaneCommand().AddTo(item, this);
            item.AddSeparator();
        	new HelpPaneOpenSearchPaneCommand().AddTo(item, this);
            item.AddSeparator();
        	new HelpPaneOpenGlossaryPaneCommand().AddTo(item, this);
        	new HelpPaneOpenFavoritesPaneCommand().AddTo(item, this);
        	new HelpPaneOpenTopicPaneCommand().AddTo(item, this);
            item.AddSeparator();
        	new HelpPaneOpenContextHelpPaneCommand().AddTo(item, this);
            item.AddSeparator();
            new HelpAddToFavoriteTopicsCommand().AddTo(item, this);
            new HelpToggleAutoSyncTocCommand().AddTo(item, this);
            item.AddSeparator();
            new HelpToggleToolTipsCommand().AddTo(item, this);
            item.AddSeparator();
            new PaneOpenAboutPaneCommand().AddTo(item, this);
           
        }
        /// <summary>
        /// The update-check items need a product code. The tracking toggle appears only when the
        /// tracker has an id.
        /// </summary>
        protected virtual void BuildToolsMenu(CustomMenuItem item)
        {
        	new ApplicationLicenseCommand().AddTo(item, this);
        	if(CustomApplication.CheckForUpdatesProductCode != null)
        	{
        		new ApplicationCheckForUpdatesCommand().AddTo(item, this);
        		new ApplicationCheckForPrivateUpdatesCommand().AddTo(item, this);
        	}
        	item.AddSeparator();
            new DebugReportBugCommand().AddTo(item, this);
            if(ApplicationTracker.Default.GoogleId != null)
            {
            	item.AddSeparator();
	            new ApplicationToggleTrackingCommand().AddTo(item, this);
            }
            new MenuMiscAdvancedCommand().AddTo(item, this);
            item.AddSeparator();
            new MiscReferFriendCommand().AddTo(item, this);
            item.AddSeparator();
            new ToolsClearAllSettingsCommand().AddTo(item, this);
        }
        
        /// <summary>
        /// The properties and change-history panes need EnableEditing; the output and error panes
        /// have their own flags.
        /// </summary>
        protected virtual void BuildViewMenu(CustomMenuItem item)
        {
            new PaneOpenStartPagePaneCommand().AddTo(item, this);
            item.AddSeparator();
            new ViewRefreshCommand().AddTo(item, this);
            
            item.AddSeparator();
            if(EnableEditing)
            {
                new PaneOpenPropertiesPaneCommand().AddTo(item, this);
                new PaneOpenChangeHistoryPaneCommand().AddTo(item, this);
            }
            if(EnablePaneOutput)
            {
                new PaneOpenOutputPaneCommand().AddTo(item, this);
            }
            if(EnablePaneErrors)
            {
                new PaneOpenErrorListPaneCommand().AddTo(item, this);
                item.AddSeparator();
            }
            new WindowToggleStatusBarCommand().AddTo(item, this);
        }

        protected virtual void BuildProjectMenu(CustomMenuItem item)
        {
            new ProjectCloseCommand().AddTo(item, this);
        }

        protected virtual void BuildTargetMenu(CustomMenuItem item)
        {
        }

        protected virtual void BuildWindowMenu(CustomMenuItem item)
        {
            new PaneLayoutSaveCommand().AddTo(item, this);
            new PaneLayoutReloadCommand().AddTo(item, this);
            new PaneLayoutResetCommand().AddTo(item, this);
        }
        
        protected virtual void BuildWindowMenuSuffix(CustomMenuItem item)
        {
            new WindowCloseAllCommand().AddTo(item, this);
            new WindowManageWindowsCommand().AddTo(item, this);
        }
        
        /// <summary>
        /// Top-level menus are added in a fixed order, each gated by its flag. The matching virtual
        /// Build method fills each one, so subclasses change contents by overriding those methods.
        /// </summary>
        protected override void InitializeMenu(CustomMenu menu)
        {
        	if(EnableMenuFile) 
        	{
        		CustomMenuItem item = new MenuFileCommand().AddTo(menu, this);
        		BuildFileMenu(item);
        	}
        	if(EnableMenuEdit)
        	{
        		CustomMenuItem item = new MenuEditCommand().AddTo(menu, this);
        		BuildEditMenu(item);
        	}
        	if(EnableMenuFormat)
        	{
        		CustomMenuItem item = new MenuFormatCommand().AddTo(menu, this);
        		BuildFormatMenu(item);
        	}
        	if(EnableMenuInsert)
        	{
        		CustomMenuItem item = new MenuInsertCommand().AddTo(menu, this);
        		BuildInsertMenu(item);
        	}
        	if(EnableMenuView)
        	{
        		CustomMenuItem item = new MenuViewCommand().AddTo(menu, this);
        		BuildViewMenu(item);
        	}
        	if(EnableMenuProject)
        	{
        		CustomMenuItem item = new MenuProjectCommand().AddTo(menu, this);
        		BuildProjectMenu(item);
        	}
        	if(EnableMenuTarget)
        	{
        		CustomMenuItem item = new MenuTargetCommand().AddTo(menu, this);
        		BuildTargetMenu(item);
        	}
        	if(EnableMenuTools)
        	{
        		CustomMenuItem item = new MenuToolsCommand().AddTo(menu, this);
        		BuildToolsMenu(item);
        	}
        	if(EnableMenuWindow)
        	{
        		CustomMenuItem item = new MenuWindowCommand().AddTo(menu, this);
        		BuildWindowMenu(item);
        	}
        	if(EnableMenuHelp)
        	{
				CustomMenuItem item = new MenuHelpCommand().AddTo(menu, this);
        		BuildHelpMenu(item);
        	}
        	if(EnableMenuDebug)
        	{
				CustomMenuItem item = new MenuDebugCommand().AddTo(menu, this);
        		BuildDebugMenu(item);
        	}
        }
        
        /// <summary>
        /// Offered only by a top-level editor. The dialog shows the stored "StartupFile" path and
        /// proposes StartupCandidateUrl. A null result aborts; any other result stores the selected
        /// path, which OnWindowFirstTimeActivated reads on the next launch.
        /// </summary>
        protected bool OnFileSetStartupCommand(CommandContext cc)
        {
        	if(Owner != null) return false;
        	
            if(cc.InUpdate)
            {
            	cc.IsEnabled = true;
                return true;
            }
            
            SetStartupFileDialogPage dp = new SetStartupFileDialogPage();
			Dialog dlg = new Dialog(dp);
			dlg.InitializeComponent();
			dp.Content.CurrentFile = Settings.GetString("StartupFile", "");
			if(StartupCandidateUrl != null)
			{
				dp.Content.SelectedFile = StartupCandidateUrl.ToFileSystemPath();
			}
			bool? ret = dlg.Run(this.CustomWindow);
			if(ret == null)
			{
				cc.IsAborted = true;
				return true;
			}
            Settings.Set("StartupFile", dp.Content.SelectedFile);
            
            return true;
        }
        
        
        protected virtual void InitOpenProjectDialog(CustomOpenFileDialog dlg)
        {
        }
        
        
        /// <summary>
        /// The chosen project goes through OpenFile, which offers to close a different active
        /// project first.
        /// </summary>
        protected bool OnProjectOpenCommand(CommandContext cc)
        {
            if(!EnableProjects) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            
            using(CustomOpenFileDialog dlg = new CustomOpenFileDialog("OpenProject"))
            {
		        InitOpenProjectDialog(dlg);
	            bool? ret = dlg.Run(this.CustomWindow);
	            if(ret == null || ret == false)
	            {
	                cc.IsAborted = true;
	                return true;
	            }
	            OpenFile(dlg.SelectedFile, true);
		    }
            return true;
        }
        
        /// <summary>
        /// A null URL from the wizard means the user cancelled.
        /// </summary>
        protected bool OnProjectCreateCommand(CommandContext cc)
        {
            if(!EnableProjects) return false;

            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            
            IUrl url = RunCreateProjectWizard();
            if(url == null)
            {
                cc.IsAborted = true;
                return true;
            }
            
	        OpenFile(url, true);
            return true;
        }
        
        /// <summary>
        /// The base throws NotSupportedException, so an editor that enables projects must override
        /// it before the create command runs.
        /// </summary>
        protected virtual IUrl RunCreateProjectWizard()
        {
            throw new NotSupportedException();
        }

		/// <summary>
		/// Backend document used by SaveToFile and OpenFile1; XmlDocument and XmlRoot return null
		/// while it is unset.
		/// </summary>
		public XmlFile XmlFile {get;set;}
		
        public XmlFile XmlBackend
        {
        	get { return XmlFile; }
        }
        
        public System.Xml.Linq.XDocument XmlDocument
        {
        	get
        	{ 
        	    if(XmlFile == null) return null;
        		return XmlFile.Document;
        	}
        }
        
        public System.Xml.Linq.XElement XmlRoot
        {
        	get
        	{
        	    if(XmlFile == null) return null;
        		return XmlFile.Root;
        	}
        }

        
		/// <summary>
		/// The operation is named after the command context and tagged with this editor as
		/// Originator.
		/// </summary>
		public Operation BeginOperation(CommandContext cc)
		{
		    return BeginOperation(cc.OperationName);
		}

		public virtual Operation BeginOperation(string name)
		{
			Operation op = OperationManager.BeginOperation(name);
			op.Originator = this;
			return op;
		}

        /// <summary>
        /// Runs a single do/undo pair as one named operation straight away.
        /// </summary>
        public virtual void RunOperation(string name, Action doAction, Action undoAction)
        {
            var op = OperationManager.BeginOperation(name);
            op.Originator = this;
            op.AddChange(doAction, undoAction);
            op.Run();
        }

        public virtual void OnAfterDoOperation(Operation op)
        {
        }

        /// <summary>
        /// Increments SelectionForPropertiesChangeCount after each redo (and undo, below), marking
        /// the properties selection as changed.
        /// </summary>
        public virtual void OnAfterRedoOperation(Operation op)
        {
        	this.SelectionForPropertiesChangeCount += 1;
        }

        public virtual void OnAfterUndoOperation(Operation op)
        {
        	this.SelectionForPropertiesChangeCount += 1;
  		}

        public virtual void OnBeforeDoOperation(Operation op)
        {
        }

        public virtual void OnBeforeRedoOperation(Operation op)
        {
        }

        public virtual void OnBeforeUndoOperation(Operation op)
        {
        }

        /// <summary>
        /// Nesting counters for bag loads and sets. Begin and End calls must balance, and an End
        /// that drops below zero throws. Only the outermost End fires the hook. Example: BeginSet,
        /// BeginSet, EndSet (count 1, no hook), EndSet (count 0, OnBagWasSet).
        /// </summary>
        public int InSet {get; private set;}
        public int InLoad {get; private set;}
        public void BeginLoad()
        {
            InLoad += 1;
        }
        
        public void BeginSet()
        {
            InSet += 1;
        }
        
        public void EndLoad()
        {
            InLoad -= 1;
            if (InLoad < 0) throw new Exception();
            if (InLoad == 0)
            {
                OnBagWasLoaded();
            }
        }

        public void EndSet()
        {
            InSet -= 1;
            if (InSet < 0) throw new Exception();
            if (InSet == 0)
            {
                OnBagWasSet();
            }
        }

        /// <summary>
        /// The base holder has no defaults and no stored properties, so lookups return null. A
        /// default is returned only when useDefault is true.
        /// </summary>
        public virtual object GetDefault(SyncPath path)
        {
            return null;
        }

        public virtual object LookupProperty(SyncPath path, bool useDefault)
        {
            if (useDefault)
            {
                return GetDefault(path);
            }
            return null;
        }

		protected virtual void OnBagWasLoaded()
		{
		}
		
		protected virtual void OnBagWasSet()
		{
		}

     
		/// <summary>
		/// All assignments run inside one Begin/EndSet pair, so OnBagWasSet fires once after every
		/// path is applied. The results of SetProperty are ignored.
		/// </summary>
		public void ReadBag(PropertyBag bag)
		{
		    BeginSet();
			foreach(SyncPath p in bag.Paths)
			{
				SetProperty(p, bag[p]);
			}
			EndSet();
		}

        /// <summary>
        /// The base accepts no properties and reports false for every path.
        /// </summary>
        public virtual bool SetProperty(SyncPath path, object value)
        {
            return false;
        }

        /// <summary>
        /// Templates, relative URLs and files under the temp path are never recorded. Project files
        /// go to RecentProjects without any extension filtering. Other files must pass the allowed
        /// and disallowed extension lists. Each change is saved to Settings right away.
        /// </summary>
        public virtual void AddRecentFile(IUrl url)
        {
            if(IsTemplateFile(url)) return;
            if(url.IsRelative) return;
            if(Url.TempPath.IsPrefixOf(url)) return;
            if(IsProjectFile(url))
            {
		        RecentProjects = RecentProjects.Push(url);
		        RecentProjects.Save(Settings);
		        return;
		    }

            if(RecentFileAllowedExtensions.Count() > 0 && !RecentFileAllowedExtensions.Contains(url.Extension)) return;
            if(RecentFileDisallowedExtensions.Count() > 0 && RecentFileDisallowedExtensions.Contains(url.Extension)) return;
            
            RecentFiles = RecentFiles.Push(url);
            RecentFiles.Save(Settings);
        }

        /// <summary>
        /// Default backend used by OpenFile1 when no template supplies one.
        /// </summary>
        protected virtual XmlFile CreateXmlFile(IUrl url)
        {
            return new XmlFile();
        }

        
        
        protected virtual void InitOpenDialog(CustomOpenFileDialog dlg)
        {
        }

        /// <summary>
        /// True when the URL's extension belongs to any of the six project extension lists.
        /// </summary>
        public virtual bool IsProjectFile(IUrl url)
        {
			return
			    url.HasExtensionIn(FileExtensions.RalrarexBrandedProject.Extensions)
			    || url.HasExtensionIn(FileExtensions.RalrarexSurveyProject.Extensions)
			    || url.HasExtensionIn(FileExtensions.RalrarexQuizProject.Extensions)
			    || url.HasExtensionIn(FileExtensions.RalrarexBallotProject.Extensions)
			    || url.HasExtensionIn(FileExtensions.RalrarexXamlHelpProject.Extensions)
			    || url.HasExtensionIn(FileExtensions.RalrarexTwisterProject.Extensions)
			    ;
		}

		
        /// <summary>
        /// A URL counts as a template when it is marked OpenAsTemplate, carries a NewFileTemplate
        /// tag, or has one of the template extensions checked in IsTemplateFile1, such as "xamlt".
        /// </summary>
        public bool IsTemplateFile(IUrl url)
        {
            if(url.OpenAsTemplate) return true;
            if(url.Tag is NewFileTemplate) return true;
            return IsTemplateFile1(url);
        }
        
        protected virtual bool IsTemplateFile1(IUrl url)
        {
            if(url.OpenAsTemplate) return true;
            if(url.Tag is NewFileTemplate) return true;
            return url.HasExtensionIn("txtt;xamlt;xamlrest;xamldoct;xmlt;htmlt;bsstoct");
        }

        /// <summary>
        /// Marking clean and resetting the undo history come first, so the load itself is neither
        /// dirty nor undoable. The recent-file entry and watcher are set up before
        /// base.OnOpenedCore, and OnCurrentUrlAvailable runs after it.
        /// </summary>
        protected override void OnOpenedCore()
        {
            ModifiedStatus = (int) EditorModifiedStatus.Clean;
			OperationManager.Reset();
            if(IsProjectEditor)
            {
            	ActiveProjectEditor = this;
            }
            if(CurrentUrl != null)
            {
				if(OwnerEditor != null)
		        {
					OwnerEditor.AddRecentFile(CurrentUrl);
		        }
		        else
		        {
		           AddRecentFile(CurrentUrl);
			    }
			    StartWatching();
			}
        	base.OnOpenedCore();
            if(CurrentUrl != null)
            {
            	OnCurrentUrlAvailable();
            }
        }



        /// <summary>
        /// An XmlFile already set is reused, so a reload loads into the same object. A new-file
        /// template's file is cloned; otherwise CreateXmlFile supplies one. A disposable backend is
        /// added to ThingsToDispose. Content is read from disk only when url is absolute and names
        /// the same path as CurrentUrl, so templates and new documents start from their initial
        /// content.
        /// </summary>
        protected override void OpenFile1(IUrl url)
        {
            if(url.Tag is NewFileTemplate)
            {
                NewFileTemplate templ = url.Tag as NewFileTemplate;
                if(templ.Template != null)
                {
                    XmlFile = (XmlFile) templ.Template.Clone();
                }
            }
        
            if(XmlFile == null)
            {
                XmlFile = CreateXmlFile(url);
            }
            
            if(XmlFile is IDisposable)
            {
                ThingsToDispose.Add((IDisposable)XmlFile);
            }
            
            if(!url.IsRelative && CurrentUrl.EqualsPath(url))
            {
				XmlFile.Load(url);
			}
        }

        /// <summary>
        /// A clean editor reloads without a prompt. For a dirty one, Cancel sets the open time to
        /// now so this outside change is not offered again, while any later write with a newer
        /// timestamp still triggers a check. OK reloads and marks the editor clean.
        /// </summary>
        protected virtual void AutoReloadFile()
        {
            if(ModifiedStatus == (int)EditorModifiedStatus.Clean)
            {
            	ReloadFile();
            	return;
            }
            UM.Format(@"{0} has unsaved changes and was changed outside {1}.

Do you want to reload {0} and loose all changes?", CurrentUrl.Name.Quote(), GlobalVariables.ProgramShortTitle.Quote());
			
			bool recon = UM.ConfirmOKCancel();
            if(recon == false)
            {
            	CurrentUrlWriteTimeOnOpened = DateTime.Now;
                return;
            }
			ReloadFile();
			ModifiedStatus = (int) EditorModifiedStatus.Clean;
        }
        
        /// <summary>
        /// Lays out panes and opens the start page, then picks the file to open in this order. A
        /// modal editor opens only its StartupUrl. Otherwise the application's startup URL is used,
        /// then the stored "StartupFile" setting, then StartupUrl. Example: an empty setting gives
        /// an empty Url, so StartupUrl is used.
        /// </summary>
        public override void OnWindowFirstTimeActivated(EventArgs e)
        {
        	InitializePaneLayout();
        	
        	if(EnableAutoOpenStartPage)
        	{
 				new PaneOpenStartPagePaneCommand().ExecuteOn(this);
        	}
        	
        	ExecContext.PushStatus("Loading tooltips...");
        	ToolTipManager.Default.LoadSources();
        	ExecContext.PopStatus();
        	
        	if(IsModal)
        	{
	            if(StartupUrl != null)
	            {
					OpenFile(StartupUrl, true);
	            }
	            return;
	        }
	        
	        if(CustomApplication.Current != null && CustomApplication.Current.StartupUrl != null)
	        {
				OpenFile(CustomApplication.Current.StartupUrl, true);
	            return;
	        }
            string irlPath = Settings.GetString("StartupFile", "");
            IUrl url = new Url(irlPath);
            if(url.IsEmpty) url = StartupUrl;
            if(url != null && !url.IsEmpty)
            {
				OpenFile(url, true);
			}
		}

        /// <summary>
        /// The user is asked when a project file without an explicit OpenAs is opened while a
        /// different project is active. Cancel opens nothing, Yes first closes the active project
        /// silently (and stops if that fails), and No opens the new project next to it.
        /// </summary>
        public override void OpenFile(IUrl url, bool select)
        {
            if(url != null && IsProjectFile(url) && url.OpenAs.IsNull() && ActiveProjectEditor != null && !ActiveProjectEditor.CurrentUrl.EqualsPath(url))
            {
            	UM.Format("Would you like to close the current project {0} before opening {1}?", ActiveProjectEditor.CurrentUrl.Name.Quote(), url.Name.Quote());
            	
            	MessageBoxResult mr = UM.ConfirmYesNoCancel();

            	if(mr == MessageBoxResult.Cancel)
            	{
            		return;
            	}
            	if(mr == MessageBoxResult.Yes)
            	{
		            if(!ActiveProjectEditor.BeginSilentClose()) return;
		        }
		        // 'No' results in running in concurrently
            }
        	base.OpenFile(url, select);
        }

        /// <summary>
        /// Example: a modified "notes.txt" gives "notes.txt *".
        /// </summary>
        protected override string ComputeTitle1()
        {
			string tt = Title;
			if(ModifiedStatus != (int) EditorModifiedStatus.Clean)
			{
			    tt += " *";
			}
			return tt;
        }
        
        /// <summary>
        /// Without a HeaderTitle only the computed title is shown; otherwise HeaderTitle comes
        /// first, followed by the computed title passed through Paren.
        /// </summary>
        protected override string ComputeHeaderCaption1()
        {
        	if(HeaderTitle == null) return ComputeTitle();
            return "{0} {1}".Fmt(HeaderTitle, ComputeTitle().Paren());
        }

        /// <summary>
        /// Creates the list on first use, so TestFolders stays null, and the test menus stay
        /// hidden, until a folder is added.
        /// </summary>
        public void AddTestFolder(IUrl folder)
        {
            if(TestFolders == null)
            {
                TestFolders = new IUrlList();
            }
            TestFolders.Add(folder);
        }
		
	}
}
