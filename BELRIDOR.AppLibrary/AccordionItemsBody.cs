/*
 * A StackPanel subclass whose constructors and render-size override add nothing, so it lays out
 * its children exactly as a plain StackPanel does.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows;

// Linq

namespace BELRIDOR.AppLibrary
{
public class AccordionItemsBody : System.Windows.Controls.StackPanel
{
	static AccordionItemsBody() {
	}

	public AccordionItemsBody()
	{   
	}       

	protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
	{
		base.OnRenderSizeChanged(sizeInfo);
	}
}
}
