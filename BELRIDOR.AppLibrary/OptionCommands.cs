/*
 * Commands for spellchecking, pane layout, opening the find-results pane and moving to the
 * previous help topic.
 */
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class SpellingToggleEnabledCommand : Command
    {
        public SpellingToggleEnabledCommand()
        {
            this.IsCheckable = true;
            this.Text = "Spellcheck while typing";
            this.ToolBarText = "Spellcheck";
        }
    }

	public class MenuPaneContainerStyleCommand : MenuCommand
	{
		public MenuPaneContainerStyleCommand()
        {
			this.Text = "Pane";
		}

        /// <summary>
        /// Fills the submenu in three groups split by separators: tab placement, splitter
        /// orientation, then accordion styles.
        /// </summary>
        protected override void InitializeComponent()
		{			
            new PaneStyleTabTopCommand().AddTo(this);
            new PaneStyleTabBottomCommand().AddTo(this);
            new PaneStyleTabLeftCommand().AddTo(this);
            new PaneStyleTabRightCommand().AddTo(this);
			Command.AddSeparator(this);
            new PaneStyleSplitterAutoCommand().AddTo(this);
            new PaneStyleSplitterVerticalCommand().AddTo(this);
            new PaneStyleSplitterHorizontalCommand().AddTo(this);
			Command.AddSeparator(this);
            new PaneStyleAutoAccordionCommand().AddTo(this);
            new PaneStyleAccordionCommand().AddTo(this);
		}
	}

    public class PaneOpenFindResultsPaneCommand : PaneOpenPaneCommand
    {
        public PaneOpenFindResultsPaneCommand()
        {
            this.Text = "Find Results Window";
            // The pane name is passed as Argument, so the base command knows which pane to open.
            this.Argument = PaneNames.FindResultsPaneName;
        }
    }

    public class HelpGotoPreviousTopicCommand : Command
    {
        public HelpGotoPreviousTopicCommand()
        {
            this.IsCheckable = false;
            this.Text = "Previous";
        }
    }
}
