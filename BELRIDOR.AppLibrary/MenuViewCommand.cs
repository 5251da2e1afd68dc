namespace BELRIDOR.AppLibrary
{
    /// <summary>This object contains the edit menu (View part).</summary>
    public class MenuViewCommand : MenuCommand
    {
        // ****************************
        // ******* Constructors *******
        // ****************************

        /// <summary>Default constructor</summary>
        public MenuViewCommand()
        {
            // Only the top-level text is set. This class adds no submenu items of its own.
            Text = "View";
        }
    }

}
