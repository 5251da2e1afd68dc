using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	//------------------------------------------------------------------
	/// <summary>
	/// Provides the value that the active window will be switched to.
	/// </summary>
	public class PaneStyleSplitterHorizontalCommand : PaneStyleBaseCommand
	{
		/// <summary>
		/// The base gets HorizontalSplitter as its style; only the label is set here.
		/// </summary>
		public PaneStyleSplitterHorizontalCommand()
			: base(PaneContainerStyle.HorizontalSplitter)
		{
			Text = "Horizontal Splitter";
		}
	}
}
