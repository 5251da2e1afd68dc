/*
 * Code-behind for a user control; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public partial class UploadExceptionContent : UserControl
	{
		public UploadExceptionContent()
		{
			InitializeComponent();
		}
	}
}
