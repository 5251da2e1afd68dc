using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BELRIDOR.AppLibrary {
/// <summary>
/// The caption bar at the top of a pane. It is shown while its pane's HeaderVisibility says so.
/// </summary>
public class PaneHeader : Label
{
	public PaneHeader()
	{
		Binding b = new Binding ("HeaderVisibility");
		// Binds to the nearest enclosing Pane; with no Pane ancestor the binding finds no source.
		b.RelativeSource = new RelativeSource (RelativeSourceMode.FindAncestor, typeof(Pane), 1);
		SetBinding (VisibilityProperty, b);
	}
}
}
