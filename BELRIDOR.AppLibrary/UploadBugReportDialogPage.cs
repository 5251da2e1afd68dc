/*
 * Dialog page for sending a bug report: it starts at 480 by 240 with no scroll viewer, and its
 * title also serves as the dialog title.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class UploadBugReportDialogPage : DialogPage <UploadBugReportContent>
	{
		public UploadBugReportDialogPage()
		{
			Title = "Send the bug report";
			DialogTitle = Title;
			EnableScrollViewer = false;
			StartupSize = new Size(480, 240);
			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}
	}
}
