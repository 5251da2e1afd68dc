/*
 * A pane-style command that passes PaneContainerStyle.LeftTab to its base and sets its caption.
 */
using System.Windows;
using FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PaneStyleTabLeftCommand : PaneStyleBaseCommand
    {
        public PaneStyleTabLeftCommand()
        : base(PaneContainerStyle.LeftTab)
        {
            Text = "Tabs at the Left";
        }

    }
}
