/*
 * A left-docked help pane that shows glossary terms as expanders, or shows a page in a web
 * browser. CreateContentControl puts a hidden browser and a scroll viewer in one grid cell; the
 * scroll viewer holds a hidden stack panel. LoadHelpSystem clears the panel and passes the pane to
 * the loaded help system, which calls AddGlossaryEntry for each term. OpenFile1 makes the browser
 * visible and navigates it.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class GlossaryHelpPane : HelpPane
    {
        public Grid Content { get; set; }
        public CustomWebBrowser WebBrowser { get; set; }
        public StackPanel StackPanel { get; set; }

        public GlossaryHelpPane()
        {
            this.DesiredDock = PaneDockStyle.Left;
            this.Title = "Glossary";
            this.Name = PaneNames.HelpGlossaryPaneName;
            this.EnableAutoFocus = true;
            this.EnableToolBar = true;
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }
        /// <summary>
        /// The toolbar gets collapse all and expand all commands for this pane.
        /// </summary>
        protected override void InitializeToolBar(CustomToolBar item)
        {
            (new ViewCollapseAllCommand()).AddTo(item, this);
            (new ViewExpandAllCommand()).AddTo(item, this);
        }

        protected override UIElement CreateContentControl()
        {
            this.Content = new Grid();

            this.WebBrowser = new CustomWebBrowser();
            this.WebBrowser.Visibility = Visibility.Hidden;
            this.Content.Children.Add(this.WebBrowser);

            ScrollViewer view = new ScrollViewer();
            this.Content.Children.Add(view);

            this.StackPanel = new StackPanel();
            this.StackPanel.Visibility = Visibility.Hidden;
            view.Content = this.StackPanel;
            // The stack panel of expanders is the control that CollapsibleControl points at.
            this.CollapsibleControl = this.StackPanel;

            return this.Content;
        }

        protected override void LoadHelpSystem()
        {
            // With no glossary in the help system, a note replaces the content.
            if (!LoadedHelpSystem.HasGlossary)
            {
                this.NoteText = _smNoHelpSystem;
                this.ShowNote = true;
            }
            else
            {
                this.ShowNote = false;
                // Clearing first keeps a reload from stacking a second copy of each entry.
                this.StackPanel.Children.Clear();
                LoadedHelpSystem.LoadGlossary(this);
            }
        }

        protected override void OpenFile1(IUrl url)
        {
            this.ShowNote = false;
            this.WebBrowser.Visibility = Visibility.Visible;
            this.WebBrowser.Navigate(url);
        }

        /// <summary>
        /// The name becomes the expander header and the definition its body. The first entry added
        /// makes the hidden panel visible.
        /// </summary>
        public void AddGlossaryEntry(object name, object def)
        {
            Expander outer = new Expander();
            outer.Header = name;
            outer.Content = def;
            this.StackPanel.Children.Add(outer);
            this.StackPanel.Visibility = Visibility.Visible;
        }
    }

}
