/*
 * A help pane that follows keyboard focus. On each refresh check, unless it is locked or focused
 * itself, it asks the root help system for the focused element's context help id, looks up that
 * id's topic and opens it, tracking the id as found or missing. LastID remembers the id last acted
 * on, so an unchanged id reopens nothing. The lock is toggled by a toolbar command, saved to
 * settings under "IsLocked" and read back in LoadSettings1.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using FL = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ContextHelpPane : TopicHelpPane
    {
        /// <summary>
        /// During the update pass it only reports the button as enabled, and as checked while
        /// locked; executing flips the lock and saves it.
        /// </summary>
        protected bool OnHelpToggleLockContextHelpPaneCommand(CommandContext cc)
        {
            var hs = RootHelpSystem;
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsChecked = IsLocked;
                return true;
            }
            IsLocked = !IsLocked;
Settings.Set("IsLocked", IsLocked);
            return true;
        }

        public override bool OnCommand(CommandContext cc)
        {
            // Only the lock toggle is handled here; every other command, including topic
            // navigation, goes to TopicHelpPane.
            if (cc.Command is HelpToggleLockContextHelpPaneCommand)
                return OnHelpToggleLockContextHelpPaneCommand(cc);
            else
                return base.OnCommand(cc);
        }

        public bool IsLocked { get; set; }
        public string LastID { get; set; }
        Window LastWindow { get; set; }

        public ContextHelpPane()
        {
            DesiredDock = PaneDockStyle.Right;
            Title = "Context Help";
            this.Name=PaneNames.HelpContextHelpPaneName;
            EnableToolBar = true;
        }
        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }
        protected override void InitializeToolBar(CustomToolBar item)
        {
            new HelpToggleLockContextHelpPaneCommand().AddTo(item, this);
            Command.AddSeparator(item);
            new HelpPaneOpenTocPaneCommand().AddTo(item, this);
            new HelpSyncTocCommand().AddTo(item, this);
        }
        protected override void LoadSettings1()
        {
            base.LoadSettings1();
            IsLocked = Settings.GetBool("IsLocked", IsLocked);
        }

        protected override void OnPaneLoadedAndDocked1()
        {
            var hs = RootHelpSystem;
            if (hs == null)
            {
                NoteText = HelpPane._smNoHelpSystem;
                ShowNote = true;
                return;
            }
            OpenFile(null, false);
        }

        protected override void LoadHelpSystem()
        {
            // hs has already been taken care of when topic is refreshed
        }

        /// <summary>
        /// CurrentTopic is set even when the URL is null. The note then tells apart a context id
        /// whose lookup failed from having no id at all.
        /// </summary>
        protected override void OpenFile1(FL.IUrl url)
        {
            CurrentTopic = url;
            if (url == null)
            {
                ShowNote = true;
                if (LastID != null)
                    NoteText = "Failed to lookup topic for context id {0}".Fmt(LastID.Quote()).Paren();
                else
                    NoteText = "No context help available for the current selection".Paren();
            }
            else
            {
                ShowNote = false;
                base.OpenFile1(url);
            }
        }
        protected override void CheckRefreshStatus()
        {
            // The guards run in order: a locked pane, or focus inside the pane, its frame or its
            // browser, leaves the shown topic alone, so it is not swapped out while the pane
            // itself is in use.
            if (IsLocked)
                return;
            if (IsKeyboardFocusWithin)
                return;
            if (Frame != null && Frame.IsFocused)
                return;
            if (WebBrowser != null && WebBrowser.IsFocused)
                return;
            var s0 = RootHelpSystem;
            if (s0 == null)
            {
                // With no help system, LastID is cleared and the empty topic opened once; later
                // checks find LastID already null and do nothing.
                if (LastID != null)
                {
                    LastID = null;
                    OpenFile(null, false);
                }
                return;
            }
            var id = s0.FindFocusedContextHelpId();
            if (LastID == id)
                return;
            // A null id returns before LastID changes, so the previous topic stays. If focus moves
            // from an element with id A to one without an id, A's topic remains, and returning to
            // A reloads nothing.
            if (id == null)
                return;
            LastID = id;
            if (id != null)
            {
                var url = s0.LookupContextHelp(id);
                if (url == null)
                {
                    ApplicationTracker.Default.TrackHelpTopicMissingId(id);
                    OpenFile(null, false);
                }
                else
                {
                    ApplicationTracker.Default.TrackHelpTopicId(id);
                    OpenFile(url, true);
                }
            }
            else
                OpenFile(null, false);
        }
    }
}
