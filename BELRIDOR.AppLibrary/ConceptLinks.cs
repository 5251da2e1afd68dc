/*
 * Routed event arguments that carry a settable concept string along with the routed event and the
 * source, which go to the base constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Security.Permissions;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class ConceptLinkRoutedEventArgs : RoutedEventArgs
	{
		public ConceptLinkRoutedEventArgs(RoutedEvent routedEvent, object source, string concept) : base(routedEvent, source)
		{
			Concept = concept;
		}

		public string Concept
		{
			get;
			set;
		}
	}
}
