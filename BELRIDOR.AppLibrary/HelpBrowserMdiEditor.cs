/*
 * Configures an MDI editor as a help viewer. The constructor turns off menu formatting, editing,
 * XAML editing and the error and output panes, and the overrides fill the toolbar, menus, start
 * page, open dialog and pane dock with help-pane commands. Opening a help system goes through
 * RunHelpSystem to LoadHelpSystem, which stores the loaded HelpSystem, registers it for disposal
 * and opens the contents pane. It also opens the topic pane when there is a current topic.
 * StartupCandidateUrl then reports the loaded system's source URL.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class HelpBrowserMdiEditor : MdiEditor
    {
        /// <summary>
        /// The toolbar groups the contents, index and search panes before a separator, then the
        /// index results, favourites and glossary panes.
        /// </summary>
        protected override void InitializeToolBar(CustomToolBar item)
        {
            new HelpPaneOpenTocPaneCommand().AddTo(item, this);
            new HelpPaneOpenIndexPaneCommand().AddTo(item, this);
            new HelpPaneOpenSearchPaneCommand().AddTo(item, this);
            Command.AddSeparator(item);
            new HelpPaneOpenIndexResultsPaneCommand().AddTo(item, this);
            new HelpPaneOpenFavoritesPaneCommand().AddTo(item, this);
            new HelpPaneOpenGlossaryPaneCommand().AddTo(item, this);
        }

        /// <summary>
        /// The start page offers only the file open command, relabelled for help systems.
        /// </summary>
        protected override void InitializeStartPage1(ItemsControl menu)
        {
            new FileOpenCommand()
            {
                Text = "Open a Help System",
            }.AddTo(menu, this);
        }

        protected override void BuildHelpMenu(CustomMenuItem item)
        {
            new PaneOpenStartPagePaneCommand().AddTo(item, this);
            Command.AddSeparator(item);
            new PaneOpenAboutPaneCommand().AddTo(item, this);
        }

        /// <summary>
        /// The view menu lists panes in separated groups: contents, then index, search, glossary
        /// and favourites, then output and error panes, with the status bar toggle last.
        /// </summary>
        protected override void BuildViewMenu(CustomMenuItem item)
        {
            new HelpPaneOpenTocPaneCommand().AddTo(item, this);
            new HelpPaneOpenBrowseSequencePaneCommand().AddTo(item, this);
            Command.AddSeparator(item);
            new HelpPaneOpenIndexPaneCommand().AddTo(item, this);
            new HelpPaneOpenIndexResultsPaneCommand().AddTo(item, this);
            Command.AddSeparator(item);
            new HelpPaneOpenSearchPaneCommand().AddTo(item, this);
            Command.AddSeparator(item);
            new HelpPaneOpenGlossaryPaneCommand().AddTo(item, this);
            new HelpPaneOpenFavoritesPaneCommand().AddTo(item, this);
            new HelpPaneOpenTopicPaneCommand().AddTo(item, this);
            Command.AddSeparator(item);
            new HelpAddToFavoriteTopicsCommand().AddTo(item, this);
            new HelpToggleAutoSyncTocCommand().AddTo(item, this);
            Command.AddSeparator(item);
            new PaneOpenOutputPaneCommand().AddTo(item, this);
            new PaneOpenErrorListPaneCommand().AddTo(item, this);
            Command.AddSeparator(item);
            new WindowToggleStatusBarCommand().AddTo(item, this);
        }

        /// <summary>
        /// The first filter combines the XamlHelp and Silverlight extensions as Doc Sets. Each
        /// format then gets its own filter, the Xaml edit and viewing entries follow, and AddAll is
        /// called last.
        /// </summary>
        protected override void InitOpenDialog(CustomOpenFileDialog dlg)
        {
            dlg.AddExtensionList("Doc Sets",
                FoundationLibrary.FileExtensions.XamlHelp.Extensions,
                FoundationLibrary.FileExtensions.Silverlight.Extensions);
            dlg.AddExtensionList(
                FoundationLibrary.FileExtensions.XamlCompressedHelp.Type,
                FoundationLibrary.FileExtensions.XamlCompressedHelp.Extensions);
            dlg.AddExtensionList(
                FoundationLibrary.FileExtensions.XamlHelp.Type,
                FoundationLibrary.FileExtensions.XamlHelp.Extensions);
            dlg.AddExtensionList(
                FoundationLibrary.FileExtensions.Silverlight.Type,
                FoundationLibrary.FileExtensions.Silverlight.Extensions);
            dlg.AddExtensionList(
                FoundationLibrary.FileExtensions.AndroidApp.Type,
                FoundationLibrary.FileExtensions.AndroidApp.Extensions);
            dlg.AddExtensionList(
                FoundationLibrary.FileExtensions.AndroidHelp.Type,
                FoundationLibrary.FileExtensions.AndroidHelp.Extensions);
            dlg.AddExtensionList(
                FoundationLibrary.FileExtensions.Image.Type,
                FoundationLibrary.FileExtensions.Image.Extensions);
            dlg.AddExtensionList(
                FoundationLibrary.FileExtensions.Xps.Type,
                FoundationLibrary.FileExtensions.Xps.Extensions);
            dlg.AddExtension(
                FoundationLibrary.FileExtensions.Xaml.InfoForEdit);
            dlg.AddExtension(
                FoundationLibrary.FileExtensions.Xaml.InfoForViewing);
            dlg.AddAll();
        }

        protected override void RunHelpSystem(FoundationLibrary.IUrl url)
        {
            LoadHelpSystem(url);
        }

        /// <summary>
        /// HelpSystem.Load receives this editor. The result is added to ThingsToDispose, the same
        /// list CustomFrame uses for temporary HTML files. The URL is added to recent files last,
        /// so a load or pane call that throws leaves it out.
        /// </summary>
        protected void LoadHelpSystem(FoundationLibrary.IUrl url)
        {
            HelpSystem hs = HelpSystem.Load(url, this);
            HelpSystem = hs;
            ThingsToDispose.Add(hs);

            new HelpPaneOpenTocPaneCommand().ExecuteOn(this);
            if (hs.CurrentTopic != null)
            {
                new HelpPaneOpenTopicPaneCommand().ExecuteOn(this);
            }

            AddRecentFile(url);
        }

        /// <summary>
        /// Returns null until a help system has been loaded.
        /// </summary>
        public override FoundationLibrary.IUrl StartupCandidateUrl
        {
            get
            {
                if (HelpSystem != null)
                {
                    return HelpSystem.SourceUrl;
                }
                return null;
            }
        }

        /// <summary>
        /// The window title comes from the global program title.
        /// </summary>
        public HelpBrowserMdiEditor()
        {
            this.Title = FoundationLibrary.GlobalVariables.ProgramTitle;
            this.EnableMenuFormat = false;
            this.EnableEditing = false;
            this.EnableXamlEditing = false;
            this.EnablePaneErrors = false;
            this.EnablePaneOutput = false;
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        /// <summary>
        /// Only the contents and topic panes are docked at start.
        /// </summary>
        protected override void InitializePaneDock1(PaneDock dock)
        {
            this.AddPaneToDock(dock, new HelpPaneOpenTocPaneCommand());
            this.AddPaneToDock(dock, new HelpPaneOpenTopicPaneCommand());
        }
    }
}
