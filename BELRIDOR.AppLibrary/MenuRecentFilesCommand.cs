using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>This command contains the recent files opened.</summary>
    public class MenuRecentFilesCommand:MenuCommand
    {
        /// <summary>Constructor</summary>
		public MenuRecentFilesCommand()
		{
            // The entries are added to ItemsControl by FileManageRecentCommand, with this menu's
            // Owner passed on to them.
            Text = "Recent Files";
		} 

        /// <summary>
        /// InitializeComponent is overridden - we include the recent file list
        /// </summary>
        protected override void InitializeComponent()
        {
            Command c = new FileManageRecentCommand();
            c.AddTo(ItemsControl,Owner);
        }
    }
}
