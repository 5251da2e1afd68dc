/*
 * Defines the file menu commands and a send-to submenu that holds the send-selected command.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	public class FileSaveAsCommand: Command {
		public FileSaveAsCommand ()
		{
			Text = "Save As...";
		}
	}

	public class FileOpenThisCommand: Command {
		/// <summary>
		/// The URL's title is used as the label when it has one; otherwise its name is used.
		/// </summary>
		public FileOpenThisCommand (IUrl url): base (url)
		{
			if (url.Title != null) {
				Text = url.Title;
			} else {
				Text = url.Name;
			}
		}
	}
	
	public class FileManageRecentProjectsCommand: Command {
		public FileManageRecentProjectsCommand ()
		{
			Text = "Manage Recent Projects...";
		}
	}

	public class MenuSendSelectedToCommand: MenuSendToCommand {
		public MenuSendSelectedToCommand ()
		{
		}

		/// <summary>
		/// Populates the submenu by adding one FileSendSelectedToCommand to this menu's items
		/// control, under the same owner.
		/// </summary>
		protected override void InitializeComponent ()
		{
			new FileSendSelectedToCommand ().AddTo (this.ItemsControl, this.Owner);
		}
	}
}
