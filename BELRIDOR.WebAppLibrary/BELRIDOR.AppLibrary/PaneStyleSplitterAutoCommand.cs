/*
 * Concrete pane-style command fixed to the AutoSplitter container style, labelled "Auto Splitter".
 */
namespace BELRIDOR.AppLibrary
{
    public class PaneStyleSplitterAutoCommand : PaneStyleBaseCommand
    {
        public PaneStyleSplitterAutoCommand()
            : base(PaneContainerStyle.AutoSplitter)
        {
            Text = "Auto Splitter";
        }
    }
}
