/*
 * A user control implementing ITransitionPage that holds a title and its previous and next slides.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public class TransitionPage : UserControl, ITransitionPage
	{
		#region Properties

		public string Title { get; set; }
		public PageSimulator NextSlide { get; set; }
		public PageSimulator PreviousSlide { get; set; }
		#endregion
	}
}
