/*
 * Defines a status command that announces a newer version of the program. It shows bold goldenrod
 * text with a tooltip naming the program, starts hidden (IsVisible false) and runs a five-second
 * timer that recolours its button.
 */
using System;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class ApplicationUpdateIsAvailableCommand : Command
    {
        public ApplicationUpdateIsAvailableCommand()
            : this(null)
        {
        }
        public ApplicationUpdateIsAvailableCommand(UpdateFile file)
            : base(file)
        {
            Text = "New version available!".Ellipses();
            ToolTip = "A new version of {0} is available for download. Click for more details.".Fmt(GlobalVariables.ProgramTitle);
            FontWeight = FontWeights.Bold;
            Foreground = System.Windows.Media.Brushes.Goldenrod;
            IsVisible = false;
            TimerInterval = new TimeSpan(0, 0, 5);
        }

        /// <summary>
        /// On each timer tick, when the command's text control is a Button, its foreground
        /// alternates between red on even tick counts and orange-red on odd ones, so the colour
        /// changes every five seconds.
        /// </summary>
        protected override void OnTimerTick()
        {
            Button b = this.TextControl as Button;
            if (b != null)
            {
                if (TimerTickCount % 2 == 0)
                {
                    b.Foreground = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    b.Foreground = System.Windows.Media.Brushes.OrangeRed;
                }
            }
        }
    }
}
