namespace BELRIDOR.AppLibrary
{
    /// <summary>
    ///  Used to add the current help topic to our favorites
    /// </summary>
    public class HelpAddToFavoriteTopicsCommand : Command
    {
        public HelpAddToFavoriteTopicsCommand()
        {
            Text = "Add To Favorites";
            // The tooltip wording names what gets added, unlike the shorter menu text.
            ToolTip="Add topic to Favorites";
        }
    }

    /// <summary>
    ///  Used to lock or unlock the context help pane
    /// </summary>
    public class HelpToggleLockContextHelpPaneCommand : Command
    {
        public HelpToggleLockContextHelpPaneCommand()
        {
            // Toggle command: Text and CheckedText give the labels for its two states.
            IsCheckable = true;
            Text = "Lock";
            CheckedText = "Unlock";
        }
    }
}
