/*
 * Base for a page hosted in a dialog or wizard: it fills itself from a PropertyBag, can run one
 * background action once its window is first activated and close the dialog with the outcome, and
 * finds its wizard neighbours. Loading runs InitialLoadFromBagCore or ReloadFromBag, then
 * InitialLoadFromBag, then LoadFromBag. Along the way WithinLoading and Command.InUpdate stay
 * raised, and LoadedBag records the bag last loaded so an unchanged bag is not loaded twice. Pages
 * opened through RunExtensionPage take this page's owner, operation settings and bag, and other
 * pages are reloaded once they close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Xml.XPath;
using Microsoft.Win32;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public abstract class DialogPageBase : Pane
    {
        public PropertyBag LoadedBag { get; set; }
        /// <summary>
        /// Reentrancy counter: while it is above zero, ReloadFromBag returns at once, so a reload
        /// started by the input-changed events it raises does not recurse.
        /// </summary>
        int WithinReloadFromBag { get; set; }

        /// <summary>
        /// The finally block restores WithinLoading and clears NeedsRefresh even if loading throws;
        /// the input-changed event and refresh check run only when loading returns normally.
        /// </summary>
        public void InitialLoadFromBagCore() {
            try {
                WithinLoading++;
                InitialLoadFromBag();
            } finally {
                WithinLoading--;
                NeedsRefresh = false;
            }
            RaiseOnInputChanged(null);
            this.CheckRefreshStatus();
        }

        /// <summary>
        /// Loads only when PropertyBag differs from LoadedBag under ==; setting LoadedBag to null
        /// beforehand, as ReloadFromBag and RefreshPane do, forces a load of the same bag.
        /// </summary>
        protected virtual void InitialLoadFromBag() {
            if (PropertyBag == LoadedBag)
                return;
            LoadedBag = PropertyBag;
            LoadFromBag();
        }

        /// <summary>
        /// Unlike InitialLoadFromBagCore, this forces a load of even an unchanged bag and also
        /// raises the post-operation input-changed event.
        /// </summary>
        public void ReloadFromBag() {
            if (WithinReloadFromBag > 0)
                return;
            try {
                WithinReloadFromBag++;
                // Without this reset InitialLoadFromBag would see the same bag as already loaded
                // and skip it.
                LoadedBag = null;
                try {
                    WithinLoading++;
                    InitialLoadFromBag();
                } finally {
                    WithinLoading--;
                    NeedsRefresh = false;
                }
                RaiseOnInputChanged(null);
                RaiseOnInputChangedPostOperation(null);
                this.CheckRefreshStatus();
            } finally {
                WithinReloadFromBag--;
            }
        }

        /// <summary>
        /// Takes a local copy of PropertyBag so BeginLoad and EndLoad are paired on the same bag
        /// even if the property changes during LoadFromBag(bag); the finally block keeps EndLoad
        /// and both counters balanced when loading throws. A null bag loads nothing.
        /// </summary>
        protected void LoadFromBag() {
            if (PropertyBag != null) {
                PropertyBag bag = PropertyBag;
                try {
                    Command.InUpdate++;
                    WithinLoading++;
                    bag.BeginLoad();
                    this.LoadFromBag(bag);
                } finally {
                    bag.EndLoad();
                    WithinLoading--;
                    Command.InUpdate--;
                }
            }
        }
 
        public override bool OnCommand(CommandContext cc) {
            return base.OnCommand(cc);
        }

        public bool EnableScrollViewer { get; set; }

        protected void SetCommitStatus(bool committed) {
        }

        public bool HasLoadedFromBackend { get; set; }

        public Action ThreadAction            { get; set; }    // This function is run in background; post on completion
        public string ThreadActionName        { get; set; }
        /// <summary>
        /// When set, a failure in ThreadAction closes the dialog with false without reporting the
        /// exception.
        /// </summary>
        public bool   AutoClosePostThreadAction { get; set; }
        /// <summary>
        /// ThreadException holds any exception caught from ThreadAction, user aborts included;
        /// ThreadRealException is set only for other exceptions whose base exception is not a
        /// thread abort.
        /// </summary>
        public Exception ThreadException      { get; private set; }
        public Exception ThreadRealException  { get; private set; }
        public bool   RethrowThreadExceptions { get; set; }

        public DialogType DialogType            { get; set; }
        public string DialogOkCaption           { get; set; }

        public UIElement PageContent { get { return _mPageContent; } }

        public WizardDialog WizardDialog { get { return this.Dialog as WizardDialog; } }
        public WizardDialogPage WizardDialogPage { get { return this.FindVisualAncestor<WizardDialogPage>(); } }

        string _mDialogTitle;
        /// <summary>
        /// Falls back to Title while no explicit value is set; assigning null restores the
        /// fallback. TabTitle below works the same way.
        /// </summary>
        public string DialogTitle { 
            get { 
                if (_mDialogTitle != null)
                    return _mDialogTitle;
                return Title;
            }
            set {
                _mDialogTitle = value;
            }
        }

        string _mTabTitle;
        public string TabTitle { 
            get { 
                if (_mTabTitle != null)
                    return _mTabTitle;
                return Title;
            }
            set {
                _mTabTitle = value;
            }
        }

        Pane _mCaller;
        /// <summary>
        /// An explicitly set caller wins; otherwise the hosting dialog's caller is used, or null
        /// when the page is not in a dialog.
        /// </summary>
        public Pane Caller { 
            get { 
                if (_mCaller != null)
                    return _mCaller;
                if (Dialog == null)
                    return null;
                return Dialog.Caller;
            }
            set {
                _mCaller = value;
            }
        }

        public Editor CallerEditor {
            get {
                return Caller as Editor;
            }
        }

        public double OriginalContentWidth     { get; set; }
        public double OriginalContentHeight    { get; set; }
    
        double _mContentMargin = 12;
        public double ContentMargin { 
            get { return _mContentMargin; }
            set {
                _mContentMargin = value;
            }
        }

        UIElement _mPageContent;
        ScrollViewer _mScrollViewer;

        public DialogPageBase() {
            this.DialogType        = DialogType.StandardOKCancel;
            this.EnableHeader      = false;
            this.EnableToolBar     = false;
            this.EnableClose       = false;
            this.EnableScrollViewer = true;
            // Making the page a focus scope gives it its own logical focus, separate from the rest
            // of the window.
            System.Windows.Input.FocusManager.SetIsFocusScope(this, true);
        }

        /// <summary>
        /// EnableScrollViewer, true by default, must be set before this runs; the ScrollViewer is
        /// returned even when CreatePageContent gives null.
        /// </summary>
        protected override UIElement CreateContentControl() {
            _mPageContent      = CreatePageContent();
            if (EnableScrollViewer) {
                _mScrollViewer = new ScrollViewer();
                if (_mPageContent != null)
                    _mScrollViewer.Content = _mPageContent;
                return _mScrollViewer;
            }
            return _mPageContent;
        }

        /// <summary>
        /// Derived pages override this to supply their controls; the base supplies none.
        /// </summary>
        protected virtual UIElement CreatePageContent() {
            return null;
        }

        protected override void EndInitializeComponent1() {
            base.EndInitializeComponent1();
        }

        /// <summary>
        /// The new page of type T gets this page's owner, operation manager, bag and undo/redo
        /// actions. Because it edits the same bag, ReloadOthers runs after the dialog closes,
        /// whatever the result.
        /// </summary>
        public bool? RunExtensionPage<T>() where T :DialogPageBase, new() {
            GenericDialog<T> dialog = new GenericDialog<T>();
            dialog.InitializeComponent();
            dialog.MakeCloseDialog();
            dialog.Page.Owner                = this.Owner;
            dialog.Page.OperationManager     = this.OperationManager;
            dialog.Page.PropertyBag          = this.PropertyBag;
            dialog.Page.OperationDoAction    = this.OperationDoAction;
            dialog.Page.OperationUndoAction  = this.OperationUndoAction;
            dialog.Page.EnableOperations     = EnableOperations;
            bool? dr = dialog.Run(this);
            this.ReloadOthers(null);
            return dr;
        }

        public bool? RunExtensionPage(params DialogPageBase[] pages) {
            return RunExtensionPage(this.PropertyBag, pages);
        }

        /// <summary>
        /// Every page gets the given bag, which may differ from this page's own; the overload above
        /// passes this page's bag.
        /// </summary>
        public bool? RunExtensionPage(PropertyBag bag, params DialogPageBase[] pages) {
            Dialog dialog = new Dialog(pages);
            dialog.InitializeComponent();
            dialog.MakeCloseDialog();
            foreach (DialogPageBase page in pages) {
                page.Owner                = this.Owner;
                page.OperationManager     = this.OperationManager;
                page.PropertyBag          = bag;
                page.OperationDoAction    = this.OperationDoAction;
                page.OperationUndoAction  = this.OperationUndoAction;
                page.EnableOperations     = EnableOperations;
            }
            bool? dr = dialog.Run(this);
            this.ReloadOthers(null);
            return dr;
        }

        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
        }


        /// <summary>
        /// Clearing LoadedBag forces InitialLoadFromBag to load even the same bag;
        /// InitialLoadFromBagCore then resets NeedsRefresh to false.
        /// </summary>
        protected override void RefreshPane() {
            this.LoadedBag            = null;
            this.NeedsRefresh         = true;
            this.InitialLoadFromBagCore();
        }

        /// <summary>
        /// Called from OnWindowFirstTimeActivated before any ThreadAction starts.
        /// </summary>
        public virtual void LoadFromBackend() {
            HasLoadedFromBackend = true;
        }

        public override void OnWindowFirstTimeActivated(EventArgs e) {
            this.CachedWindow = this.CustomWindow;
            LoadFromBackend();
            if (ThreadAction != null) {
                // The dialog is read on the UI thread and captured, so the worker uses this value
                // instead of reading the property from its own thread.
                Dialog dlg = Dialog;
                StartBackgroundThread(delegate {
                    DoThreadAction(dlg);
                });
            }
            // These events are raised right after the thread is started, without waiting for it to
            // finish.
            RaiseOnInputChanged(null);
            RaiseOnInputChangedPostOperation(null);
            base.OnWindowFirstTimeActivated(e);
        }

        /// <summary>
        /// Runs on the background thread. Each outcome except a thread abort queues a dialog close
        /// on the Dispatcher, since the dialog belongs to the UI thread. Success closes with true.
        /// A UserAbortedException closes with false without a report. Other exceptions are reported
        /// and then closed with false, or closed at once when AutoClosePostThreadAction is set.
        /// </summary>
        private void DoThreadAction(Dialog dlg) {
            ThreadException = null;
            try {
                ThreadAction();
            } catch (UserAbortedException uae) {
                ThreadException = uae;
                this.Dispatcher.BeginInvoke((Action) delegate {
                    dlg.CloseWithResult(false);
                });
                return;
            } catch (System.Threading.ThreadAbortException) {
                return;
            } catch (Exception e0) {  // Special case since we switch threads
                // The delegate queued below captures this local.
                Exception e = e0;
                ThreadException = e;
                // A thread abort wrapped in another exception is handled like a direct one, but
                // ThreadException stays set.
                if (e.GetBaseException() is System.Threading.ThreadAbortException)
                    return;
                ThreadRealException = e;

                if (AutoClosePostThreadAction) {
                    this.Dispatcher.BeginInvoke((Action) delegate {
                        dlg.CloseWithResult(false);
                    });
                } else {
                    this.Dispatcher.BeginInvoke((Action) delegate {
                        ReportThreadActionException(dlg, e);
                    });
                }
                return;
            }
            this.Dispatcher.BeginInvoke((Action) delegate {
                dlg.CloseWithResult(true);
            });
        }

        /// <summary>
        /// Runs on the UI thread: reports the failure under ThreadActionName, then closes the
        /// dialog with false.
        /// </summary>
        private void ReportThreadActionException(Dialog dlg, Exception ex) {
            UM.ReportOpenableException(ThreadActionName, ex);
            dlg.CloseWithResult(false);
        }

        #region Wizard Pages

        public bool AutoDisableWizardOkButton      { get; set; }
        public bool AutoDisableWizardCancelButton  { get; set; }

        /// <summary>
        /// An explicitly set page wins; otherwise the next page in the wizard's current sequence is
        /// used, and null is returned at its end or outside a wizard. For example, in the sequence
        /// A, B, C, B's next page is C and C's is null.
        /// </summary>
        public DialogPageBase NextWizardPage {
            get {
                if (_mNextWizardPage != null)
                    return _mNextWizardPage;
                WizardDialogPage wdp = WizardDialogPage;
                if (wdp == null)
                    return null;
                if (wdp.CurrentWizardSequence != null) {
                    int index = wdp.CurrentWizardSequence.IndexOf(this);
                    if (index == wdp.CurrentWizardSequence.Count - 1)
                        return null;
                    return wdp.CurrentWizardSequence[index+1];
                }
                return _mNextWizardPage;
            }
            set {
                _mNextWizardPage = value;
            }
        }

        DialogPageBase _mNextWizardPage;

        /// <summary>
        /// Mirrors NextWizardPage: in the sequence A, B, C, B's previous page is A and A's is null.
        /// </summary>
        public DialogPageBase PreviousWizardPage {
            get {
                if (_mPreviousWizardPage != null)
                    return _mPreviousWizardPage;
                WizardDialogPage wdp = WizardDialogPage;
                if (wdp == null)
                    return null;
                if (wdp.CurrentWizardSequence != null) {
                    int index = wdp.CurrentWizardSequence.IndexOf(this);
                    if (index == 0)
                        return null;
                    return wdp.CurrentWizardSequence[index-1];
                }
                return _mPreviousWizardPage;
            }
            set {
                _mPreviousWizardPage = value;
            }
        }

        DialogPageBase _mPreviousWizardPage;

        /// <summary>
        /// Requires the page to be inside a WizardDialogPage.
        /// </summary>
        public void SetWizardSequence(object name) {
            WizardDialogPage wdp = WizardDialogPage;
            wdp.CurrentWizardSequenceName = name;
        }

        /// <summary>
        /// Looks up the wizard's page of type T and throws ArgumentException when there is none;
        /// outside a wizard it clears the explicit next page.
        /// </summary>
        public void SetNextWizardPage<T>() where T :DialogPageBase {
            WizardDialogPage wdp = WizardDialogPage;
            if (wdp != null) {
                NextWizardPage = (DialogPageBase) wdp.PageContentSelector.GetPage<T>();
                if (NextWizardPage == null)
                    throw new ArgumentException();
            } else {
                NextWizardPage = null;
            }
        }

        /// <summary>
        /// Throws ArgumentException when the page is not inside a wizard.
        /// </summary>
        public T GetWizardPage<T>() where T :DialogPageBase {
            WizardDialogPage wdp = WizardDialogPage;
            if (wdp != null) {
                return wdp.PageContentSelector.GetPage<T>();
            } else {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Applies the auto-disable flags to OK and Cancel before the derived hook runs, so the
        /// hook can still re-enable either button.
        /// </summary>
        public void OnBecameCurrentWizardPageCore() {
            Dialog.OkButton.IsEnabled        = !AutoDisableWizardOkButton;
            Dialog.CancelButton.IsEnabled    = !AutoDisableWizardCancelButton;
            OnBecameCurrentWizardPage();
        }

        protected virtual void OnBecameCurrentWizardPage() {
        }

        #endregion
    }
}
