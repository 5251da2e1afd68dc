/*
 * Selects the PaneContainerStyle.LeftTab layout through PaneStyleBaseCommand, captioned Tabs at
 * the Left, with no other setup.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PaneStyleTabLeftCommand : PaneStyleBaseCommand
    {
        public PaneStyleTabLeftCommand() : base(PaneContainerStyle.LeftTab)
        {
            Text = "Tabs at the Left";
        }
    }
}
