/*
 * A command that passes PaneContainerStyle.BottomTab to its base class and labels itself for
 * bottom tabs.
 */
namespace BELRIDOR.AppLibrary
{
    public class PaneStyleTabBottomCommand : PaneStyleBaseCommand
    {
        public PaneStyleTabBottomCommand()
            : base(PaneContainerStyle.BottomTab)
        {
            Text = "Tabs at the Bottom";
        }
    }
}
