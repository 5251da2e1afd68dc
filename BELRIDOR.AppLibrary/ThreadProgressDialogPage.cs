/*
 * A progress dialog with only a cancel option, whose caption properties read and write text blocks
 * in its content. After component initialisation it exposes the content's progress bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public class ThreadProgressDialogPage : DialogPage<ThreadProgressContent>
	{
		public string ActionCaptionBody
		{
			get { return Content._mCaptionBody.Text; }
			set { Content._mCaptionBody.Inlines.SetFormat(value, null); }
		}

		public string ActionCaption
		{
			get { return Content._mCaption.Text; }
			set { Content._mCaption.Inlines.SetFormat(value, null); }
		}

		public TextBlock ActionBlock
		{
			get { return Content._mCaption; }
		}

		public ThreadProgressDialogPage()
		{
			Title = "Progress";
			DialogTitle = Title;

			DialogType = DialogType.Cancel;
			EnableScrollViewer = false;
			StartupSize = new Size(413, 169);

			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();

			// Both properties refer to the same control, so progress reported through either one
			// moves the same bar.
			ProgressBar = Content._mProgress;
			ConsoleProgressBar = ProgressBar;
		}

		public override bool ValidateInput()
		{
			if (!base.ValidateInput())
			{
				return false;
			}

			return true;
		}

		protected override void OnInputChanged(Object c)
		{
			base.OnInputChanged(c);
		}
	}
	

}
