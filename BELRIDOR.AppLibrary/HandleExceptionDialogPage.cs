/*
 * Dialog page that shows HandleExceptionContent at a fixed 624 by 488 start size, without a scroll
 * viewer.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class HandleExceptionDialogPage : DialogPage <HandleExceptionContent>
	{
		public HandleExceptionDialogPage()
		{
			Title = "Oops, something bad happened";
			DialogTitle = Title;
			EnableScrollViewer = false;
			StartupSize = new Size(624, 488);
			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}


		public override bool ValidateInput()
		{
			if(!base.ValidateInput())
				return false;
			return true;
		}


		protected override void OnInputChanged(object c)
		{
			base.OnInputChanged(c);

			// On each input change, the user part is enabled only while registry_Upload reads as
			// checked.
			Content._mUserPart.IsEnabled = Content.registry_Upload.IsChecked.IsTrue();
		}
	}
}
