/*
 * Command with no behavior of its own here beyond setting its display text.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class FileSaveArchiveCommand : Command
	{
		public FileSaveArchiveCommand()
        {
            Text = "Save Archive...";
        }
    }

}
