using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    //*******************************PaneOpenPaneCommand*****************************
    /// <summary>
    /// Command that opens a pane.  This is the base implementation
    /// </summary>
    public abstract class PaneOpenPaneCommand : Command
    {
        // ********* Constructors *************
        /// <summary>Call the base class</summary>
        protected PaneOpenPaneCommand(){}

    }

}
