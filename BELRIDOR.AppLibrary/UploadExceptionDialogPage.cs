/*
 * Dialog page for sending an exception report: it starts at 624 by 400 with no scroll viewer, and
 * on each input change it enables the user part according to whether the upload box is checked.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class UploadExceptionDialogPage : DialogPage <UploadExceptionContent>
	{
		public UploadExceptionDialogPage()
		{
			Title = "Send the exception report";
			DialogTitle = Title;
			EnableScrollViewer = false;
			StartupSize = new Size(624, 400);
			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void OnInputChanged(object c)
		{
			base.OnInputChanged(c);

			Content._mUserPart.IsEnabled = Content.registry_Upload.IsChecked.IsTrue();
		}
	}
}
