/*
 * Two debug commands whose constructors set only their Text; nothing else about them is configured
 * here.
 */
namespace BELRIDOR.AppLibrary
{
    public class DebugSlowDownThreadsCommand : Command
    {
        public DebugSlowDownThreadsCommand( )
        {
            this.Text = "Slow Down Threads";
        }
    }
    public class DebugCopyExceptionToClipboardCommand : Command
    {
        public DebugCopyExceptionToClipboardCommand( )
        {
            this.Text = "Copy exception data to the clipboard";
        }
    }
}
