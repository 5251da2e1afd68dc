using System.Windows.Input;

namespace BELRIDOR.AppLibrary
	{
	public class NavigateBrowseStopCommand : Command
		{
		/// <summary>
		/// Wraps the built-in WPF NavigationCommands.BrowseStop routed command under the shorter
		/// caption "Stop".
		/// </summary>
		public NavigateBrowseStopCommand()
			: base(NavigationCommands.BrowseStop)
			{
			this.Text = "Stop";
			}
		}
	}
