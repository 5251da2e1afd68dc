/*
 * Transition choices for pickers; None and Inherit are wrapped by Paren and the real transitions
 * are not, while both flags go to the base.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class TransitionTypeUIValueCollection : UIValueCollection
		{
		public TransitionTypeUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
			{
			Add(Transition.None, "None".Paren());
			Add(Transition.Inherit, "Inherit".Paren());
			Add(Transition.Push, "Push");
			Add(Transition.Slide, "Slide");
			Add(Transition.Fade, "Fade");
			}
		}
	}
