/*
 * Commands for closing files, opening a folder in Windows Explorer and opening the selected item.
 */
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;
using System.Windows.Markup;

namespace BELRIDOR.AppLibrary
{
    public class FileCloseCommand : Command
    {
        public FileCloseCommand()
        {
            this.Text = SharedStrings.DialogClose;
        }
    }

    /// <summary>
    /// Adds nothing of its own; the base constructor runs first, so it shows the same text as
    /// FileCloseCommand.
    /// </summary>
    public class FileCloseWithoutSaveCommand : FileCloseCommand
    {
        public FileCloseWithoutSaveCommand()
        {
        }
    }

    public class FileOpenFolderInWindowsExplorerCommand : Command
    {
        public FileOpenFolderInWindowsExplorerCommand()
        {
            this.Text = "Open Folder in Windows Explorer";
        }

        /// <summary>
        /// The url goes to the base constructor; the text matches the overload without arguments.
        /// </summary>
        public FileOpenFolderInWindowsExplorerCommand(IUrl url)
            : base(url)
        {
            this.Text = "Open Folder in Windows Explorer";
        }
    }

    public class FileOpenSelectedCommand : Command
    {
        /// <summary>
        /// Each read builds a new command, so callers never share an instance.
        /// </summary>
        public static FileOpenSelectedCommand GenerateNew
        {
            get
            {
                return new FileOpenSelectedCommand();
            }
        }

        public FileOpenSelectedCommand()
        {
            this.Text = "Open";
        }
    }
}
