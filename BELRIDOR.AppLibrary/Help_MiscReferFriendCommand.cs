namespace BELRIDOR.AppLibrary
{
    //************************MiscReferFriendCommand********************
    /// <summary>Command that will email a friend recommending this app.</summary>
    public class MiscReferFriendCommand:Command
    {
        // ********** Constructor *********
        /// <summary>Default constructor - Set the text</summary>
        public MiscReferFriendCommand()
        {
            // The trailing ellipsis follows the same menu convention as the other commands that
            // ask for more input.
            Text = "Refer a friend...";
        }
    }

}
