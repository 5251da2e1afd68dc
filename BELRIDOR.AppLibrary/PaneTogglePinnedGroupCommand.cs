namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Command whose only setup is its caption, "Pin Group".
    /// </summary>
    public class PaneTogglePinnedGroupCommand : Command
    {
        public PaneTogglePinnedGroupCommand( )
        {
            this.Text = "Pin Group";
        }
    }
}
