using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Interaction logic for ReferFriendContent.xaml
	/// </summary>
	public partial class ReferFriendContent : UserControl
	{
		/// <summary>
		/// Code-behind only loads the layout defined in XAML.
		/// </summary>
		public ReferFriendContent()
		{
			InitializeComponent();
		}
	}
}
