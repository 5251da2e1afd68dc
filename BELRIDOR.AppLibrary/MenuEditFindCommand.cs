/*
 * Builds the Find and Replace submenu, filling it in InitializeComponent with find commands in
 * groups divided by separators.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class MenuEditFindCommand : MenuCommand
    {
        public MenuEditFindCommand()
            : base()
        {
            Text = "Find and Replace";
        }

        protected override void InitializeComponent()
        {
            new PaneOpenFindPaneCommand().AddTo(this);
            Command.AddSeparator(this);
            new EditFindCommand().AddTo(this);
            new EditFindReplaceCommand().AddTo(this);
            new EditFindInFilesCommand().AddTo(this);
            Command.AddSeparator(this);
            new EditFindNextCommand().AddTo(this);
            new EditFindReplaceNextCommand().AddTo(this);
            new EditFindReplaceAllCommand().AddTo(this);
            Command.AddSeparator(this);
            new EditFindLoadSelectionCommand().AddTo(this);
            Command.AddSeparator(this);
            new PaneOpenFindResultsPaneCommand().AddTo(this);
        }
    }
}
