/*
 * Abstract command base that passes a pane container style to Command's constructor.
 */
namespace BELRIDOR.AppLibrary
{
    public abstract class PaneStyleBaseCommand : Command
    {
        public PaneStyleBaseCommand(PaneContainerStyle style)
            : base(style)
        {
        }
    }
}
