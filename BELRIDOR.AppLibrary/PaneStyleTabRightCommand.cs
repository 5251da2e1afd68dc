namespace BELRIDOR.AppLibrary
{
    public class PaneStyleTabRightCommand : PaneStyleBaseCommand
    {
        /// <summary>
        /// Selects the RightTab style; Text is the caption shown for this choice.
        /// </summary>
        public PaneStyleTabRightCommand() : base(PaneContainerStyle.RightTab)
        {
            Text = "Tabs at the Right";
        }
    }
}
