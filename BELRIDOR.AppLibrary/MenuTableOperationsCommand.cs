/*
 * A drop-down "More Commands" menu that groups column insertion, row insertion, table deletion and
 * pattern application.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class MenuTableOperationsCommand : MenuCommand
	{
		public MenuTableOperationsCommand()
		{
			EnableDropDownIcon = true;
			Text = "More Commands";
		}

		protected override void InitializeComponent()
		{
			new TableInsertColumnToTheLeftCommand().AddTo(this);
			new TableInsertColumnToTheRightCommand().AddTo(this);

			Command.AddSeparator(this);

			new TableInsertRowAboveCommand().AddTo(this);
			new TableInsertRowBelowCommand().AddTo(this);

			Command.AddSeparator(this);

			new TableDeleteCommand().AddTo(this);

			Command.AddSeparator(this);

			new TableApplyPatternCommand().AddTo(this);
		}
	}
	
}
