/*
 * Two view commands that only set their labels: "100%" for resetting the zoom and "Replay
 * Animation".
 */
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class ViewZoomResetCommand : Command
    {
        public ViewZoomResetCommand()
        {
            this.Text = "100%";
        }
    }

    public class ViewReplayAnimationCommand : Command
    {
        public ViewReplayAnimationCommand()
        {
            this.Text = "Replay Animation";
        }
    }
}
