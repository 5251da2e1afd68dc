/*
 * Code-behind of a user control whose layout comes from its XAML alone.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
	{
	public partial class CheckForUpdatesContent : UserControl
		{
		public CheckForUpdatesContent()
			{
			InitializeComponent();
			}
		}
	}
