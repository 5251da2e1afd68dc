/*
 * Declares a debug command whose only setup is its caption, Copy Window Size; it adds no behaviour
 * of its own.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class DebugCopyWindowSizeCommand : Command
    {
        public DebugCopyWindowSizeCommand()
            : base()
        {
            Text = "Copy Window Size";
        }
    }
}
