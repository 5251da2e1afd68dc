/*
 * Value list of the four transition directions with readable labels, added after any entries the
 * base constructor adds.
 */
namespace BELRIDOR.AppLibrary
{
	public class TransitionDirectionUIValueCollection : UIValueCollection
	{
		public TransitionDirectionUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			Add(Direction.LeftToRight, "Left to Right");
			Add(Direction.RightToLeft, "Right to Left");
			Add(Direction.TopToBottom, "Top to Bottom");
			Add(Direction.BottomToTop, "Bottom to Top");
		}

	}
}
