/*
 * Code-behind for a user control whose content comes entirely from its markup, loaded by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
	public partial class PromptTorbeTraUsageContent : UserControl
	{
		public PromptTorbeTraUsageContent()
		{
			// Required to initialize variables
			InitializeComponent();
		}
	}
}
