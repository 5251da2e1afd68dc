namespace BELRIDOR.AppLibrary
{
    //************************NavigateToSubmitPageCommand********************
    /// <summary>Command that will go the browser's page to the submit currentPage.</summary>
    public class NavigateToSubmitPageCommand:Command
    {
        // ********** Constructor *********
        /// <summary>Default constructor - Set the text</summary>
        public NavigateToSubmitPageCommand()
        {
            // Only the display text is set. This command is given no argument and no shortcut
            // text.
            Text = "Submit";
        }
    }

}
