/*
 * Builds a find-and-replace menu whose InitializeComponent adds its child commands in order, in
 * five groups split by separators.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	//---------------------------------------
	public class MenuEditFindCommand : MenuCommand
	{
		public MenuEditFindCommand()
		{
			Text = "Find and Replace";
		}

		protected override void InitializeComponent()
		{
			new PaneOpenFindPaneCommand().AddTo(this);
			AddSeparator(this);		

			new EditFindCommand().AddTo(this);
			new EditFindReplaceCommand().AddTo(this);
			new EditFindInFilesCommand().AddTo(this);
			AddSeparator(this);

			new EditFindNextCommand().AddTo(this);
			new EditFindReplaceNextCommand().AddTo(this);
			new EditFindReplaceAllCommand().AddTo(this);
			AddSeparator(this);

			new EditFindLoadSelectionCommand().AddTo(this);
			AddSeparator(this);

			new PaneOpenFindResultsPaneCommand().AddTo(this);
		}
	}
}
