using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>This command contains the recent Projects opened.</summary>
    public class MenuRecentProjectsCommand:MenuCommand
    {
        // ****************************
        // ******* Constructors *******
        // ****************************
        /// <summary>Constructor</summary>
		public MenuRecentProjectsCommand()
		{
            // The recent project entries are added in InitializeComponent to ItemsControl with
            // Owner, rather than to this command as the Format menu does.
            Text = "Recent Projects";
		} 


        // ******** Commands Event Handlers ********
        /// <summary>
        /// InitializeComponent is overridden - we include the recent project list
        /// </summary>
        protected override void InitializeComponent()
        {
            // Add the "dynamic commands" (recent projects list)
            Command c = new FileManageRecentProjectsCommand();
            c.AddTo(ItemsControl,Owner);
        }

    }

}
