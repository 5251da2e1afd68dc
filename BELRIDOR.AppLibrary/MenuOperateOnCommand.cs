/*
 * A drop-down menu with dynamic text that lists ten scope choices: four for text and lists, five
 * for tables, and one for the whole document. The file also defines the choice for table row
 * groups.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class MenuOperateOnCommand : MenuCommand
	{
		public MenuOperateOnCommand()
		{
			HasDynamicText = true;
			EnableDropDownIcon = true;
			Text = "Operate <?>";
		}

		protected override void InitializeComponent()
		{
			new FormatOperateOnTextCommand().AddTo(this);
			new FormatOperateOnParagrapsCommand().AddTo(this);
			new FormatOperateOnListItemsCommand().AddTo(this);
			new FormatOperateOnListsCommand().AddTo(this);

			Command.AddSeparator(this);

			new FormatOperateOnTableCellsCommand().AddTo(this);
			new FormatOperateOnTableRowsCommand().AddTo(this);
			new FormatOperateOnTableRowGroupsCommand().AddTo(this);
			new FormatOperateOnTablesCommand().AddTo(this);
			new FormatOperateOnTableColumnsCommand().AddTo(this);

			Command.AddSeparator(this);

			new FormatOperateOnDocumentCommand().AddTo(this);
		}
	}
    public class FormatOperateOnTableRowGroupsCommand : FormatOperateOnCommand
    {
        public FormatOperateOnTableRowGroupsCommand()
            : base(OperateOn.TableRowGroup)
        {
            Text = "Operate on Table Row Groups";
        }
    }
}
