/*
 * Wraps an AnimationFactory as a selectable transition, whose caption is the factory's name. A
 * transition can be given directly, or built from one of five fixed names: "fade", "push left",
 * "push right", "push up" and "push down".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	public class UITransition: FrameworkPropertyHolder {
		public AnimationFactory Transition { get; set; }

		public string Caption {
			// Reads through to Transition, so it must be set before this is read.
			get { return Transition.Name; }
		}

		public object Preview {
			// Always returns null.
			get { return null; }
		}

		public UITransition (AnimationFactory style)
		{
			Transition = style;
		}

		/// <summary>
		/// Names are matched without regard to case. Each one gives a 500 ms animation, and the
		/// name is kept as given. For example, "Push Left" gives a Push moving RightToLeft, named
		/// "Push Left".
		/// </summary>
		public UITransition (string name)
		{
			if (name.EqualsIgnoreCase ("fade")) {
				Transition = new AnimationFactory ();
				Transition.Name = name;
				Transition.Transition = BELRIDOR.AppLibrary.Transition.Fade;
				Transition.Duration = new Duration (new TimeSpan (0, 0, 0, 0, 500));
			} else if (name.EqualsIgnoreCase ("push left")) {
				Transition = new AnimationFactory ();
				Transition.Name = name;
				Transition.Transition = BELRIDOR.AppLibrary.Transition.Push;
				Transition.Direction = Direction.RightToLeft;
				Transition.Duration = new Duration (new TimeSpan (0, 0, 0, 0, 500));
			} else if (name.EqualsIgnoreCase ("push right")) {
				Transition = new AnimationFactory ();
				Transition.Name = name;
				Transition.Transition = BELRIDOR.AppLibrary.Transition.Push;
				Transition.Direction = Direction.LeftToRight;
				Transition.Duration = new Duration (new TimeSpan (0, 0, 0, 0, 500));
			} else if (name.EqualsIgnoreCase ("push up")) {
				Transition = new AnimationFactory ();
				Transition.Name = name;
				Transition.Transition = BELRIDOR.AppLibrary.Transition.Push;
				Transition.Direction = Direction.BottomToTop;
				Transition.Duration = new Duration (new TimeSpan (0, 0, 0, 0, 500));
			} else if (name.EqualsIgnoreCase ("push down")) {
				Transition = new AnimationFactory ();
				Transition.Name = name;
				Transition.Transition = BELRIDOR.AppLibrary.Transition.Push;
				Transition.Direction = Direction.TopToBottom;
				Transition.Duration = new Duration (new TimeSpan (0, 0, 0, 0, 500));
			} else {
				// Any other name throws, with the name as the exception message.
				throw new NotSupportedException (name);
			}
		}
	}

	
}
