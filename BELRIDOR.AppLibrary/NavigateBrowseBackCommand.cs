/*
 * Wraps WPF's NavigationCommands.BrowseBack, labeled "Back".
 */
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
	{
	public class NavigateBrowseBackCommand : Command
		{
		public NavigateBrowseBackCommand()
			: base(NavigationCommands.BrowseBack)
			{
			this.Text = "Back";
			}
		}
	}
