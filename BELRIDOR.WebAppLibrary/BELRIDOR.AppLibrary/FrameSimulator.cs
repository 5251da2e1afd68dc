/*
 * Hosts one content element and swaps it through Navigate. The change is animated by the
 * transition from AnimationFactory.TryCreate or, failing that, DefaultTransition, and the previous
 * and requested content are recorded. The replay command reruns the last navigation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace BELRIDOR.AppLibrary
{
    public class FrameSimulator : UserControl, ITransitionHost, ICommandResponder
    {
        /// <summary>
        /// Returns the content's own first responder when the content is an ICommandResponder,
        /// otherwise this frame.
        /// </summary>
        public virtual object GetFirstResponder()
        {
            if (Content is ICommandResponder)
                return (Content as ICommandResponder).GetFirstResponder();
            return this;
        }

        /// <summary>
        /// Only the replay-animation command is handled; returning false lets other responders take
        /// any other command.
        /// </summary>
        public virtual bool OnCommand(CommandContext cc)
        {
            if (cc.Command is ViewReplayAnimationCommand) return OnViewReplayAnimationCommand(cc);
            return false;
        }

        public AnimationFactory DefaultTransition { get; set; }

        static FrameSimulator()
        {
        }

        public FrameSimulator()
        {
        }

        public bool Navigate(object x)
        {
            //
            // 1. Preconditions
            //

            if (x is TransitionPage)
            {
                // A TransitionPage is shown as is, with no transition and no change to
                // PreviousContent or OriginalContent.
                Content = (UIElement)x;
                return true;
            }

            // Navigating again to the recorded content just reshows it, so a repeated navigation
            // does not restart the animation.
            if (x == OriginalContent && x != null)
            {
                Content = (UIElement)x;
                return true;
            }

            //
            // 2. capture context information
            //

            PreviousContent = Content;
            OriginalContent = x;

            //
            // 3. transition
            //

            UsedTransition = AnimationFactory.TryCreate(x);
            if (UsedTransition == null) UsedTransition = DefaultTransition;
            // On the first navigation there is no previous content, so the transition animates
            // from x to x.
            object previous = PreviousContent != null ? PreviousContent : x;
            if (UsedTransition != null)
            {
                UsedTransition.PrepareTransition(this, previous, x);
                UsedTransition.BeginTransition();
            }
            else
            {
                Content = (UIElement)x;
            }
            return true;
        }

        //
        // Methods
        //

        public void SelectPrimary()
        {
            if (Content is PageSimulator)
            {
                (Content as PageSimulator).SelectPrimary();
            }
            else Focus();
        }

        protected bool OnViewReplayAnimationCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Replay is offered only after a navigation that used a transition and while
                // original content is recorded.
                cc.IsEnabled = (UsedTransition != null && OriginalContent != null);
                return true;
            }
            else
            {
                object x = OriginalContent;
                // Clearing it gets past the same-content shortcut in Navigate, which would
                // otherwise show x without animating.
                OriginalContent = null;        // So that we replay the animation
                Navigate(x);
                return true;
            }
        }

        double ITransitionHost.ActualHeight
        {
            get { return ActualHeight; }
        }

        double ITransitionHost.ActualWidth
        {
            get { return ActualWidth; }
        }

        public AnimationFactory UsedTransition { get; set; }
        public object OriginalContent { get; set; }
        public object PreviousContent { get; set; }
    }
}
