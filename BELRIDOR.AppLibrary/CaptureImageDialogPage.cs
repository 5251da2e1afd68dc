/*
 * Shows a captured bitmap in a close-type dialog and lets the user email it, save it, view it or
 * attach it to a new bug report. The host sets Image before LoadFromBackend copies it into the
 * preview. Each handler only sets IsEnabled while InUpdate is true and does its work on the other
 * pass. Email, view and bug reuse SavedUrl while that file still exists and otherwise fall back to
 * a temporary PNG, so after a save all three share one file.
 */
using System;

using BELRIDOR.FoundationLibrary;

using Path = System.IO.Path;
using Directory = System.IO.Directory;
using Environment = System.Environment;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;




namespace BELRIDOR.AppLibrary
{
	public class CaptureImageDialogPage : DialogPage<CaptureImageContent>
	{
		/// <summary>
		/// Matches item commands through CommandContext.IsItemCommand and hands any other command
		/// to the base page.
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.IsItemCommand("EMail"))
			{
				return OnEMailCommand(cc);
			}
			else if (cc.IsItemCommand("Save"))
			{
				return OnSaveCommand(cc);
			}
			else if (cc.IsItemCommand("View"))
			{
				return OnViewCommand(cc);
			}
			else if (cc.IsItemCommand("Bug"))
			{
				return OnBugCommand(cc);
			}
			else
			{
				return base.OnCommand(cc);
			}
		}

		protected bool OnEMailCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
			}
			else
			{
				var url = SavedUrl;
				if (url == null || !url.DoesFileExist())
				{
					var temp = FileSystem.Default.GenerateTemporary("Screenshot", "png");
					Image.Save(temp);
					url = temp;
				}

				UM.TryEmailDocument(url);
			}
			return true;
		}
		protected bool OnViewCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
			}
			else
			{
				var url = SavedUrl;
				if (url == null || !url.DoesFileExist())
				{
					// The bitmap rides on the URL's Tag and no file is written on this path,
					// unlike the email and bug paths, which both save the image first.
					var temp = FileSystem.Default.GenerateTemporary("Screenshot", "png").ToUrl();
					temp.Tag = Image;
					url = temp;
				}

				CustomApplication.Current.OpenInMdiEditor(url);
			}
			return true;
		}
		protected bool OnSaveCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
			}
			else
			{
				using (var sd = new CustomSaveFileDialog("CaptureImage"))
				{
					sd.AddExtension(FileExtensions.Png.Extensions, FileExtensions.Png.Extensions);

					var res = sd.Run(this);
					// Run returns a nullable bool, and both null and false leave nothing written.
					if (res != null && res.Value)
					{
						var url = sd.SelectedFile;
						Image.Save(url);
						// Remembering the chosen file lets later email, view and bug commands
						// reuse it instead of writing a temporary copy.
						SavedUrl = url;

						UM.Format("Image was saved to {0}.\n\nDo you want to view it?", url.ToFileSystemPath().Quote());
						if (UM.ConfirmYesNo())
						{
							CustomApplication.Current.OpenInMdiEditor(url);
						}
					}
				}
			}
			return true;
		}
		protected bool OnBugCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
			}
			else
			{
				var url = SavedUrl;
				if (url == null || !url.DoesFileExist())
				{
					var temp = FileSystem.Default.GenerateTemporary("Screenshot", "png").ToUrl();
					temp.Tag = Image;
					url = temp;

					Image.Save(temp);
				}

				// The new report gets the screenshot as an attachment element, is saved under a
				// freshly generated URL and is then opened from its SourceUrl.
				var bugdoc = new BugReportFile();
				bugdoc.AttachmentsRoot.Add(url.ToAttributeElement());
				bugdoc.Save(FileExtensions.RalrarexBugReport.GenerateNewUrl());

				CustomApplication.Current.OpenInMdiEditor(bugdoc.SourceUrl, true);
			}
			return true;
		}

		public BitmapSource Image
		{
			get;
			set;
		}
		public IUrl SavedUrl
		{
			get;
			set;
		}

		public CaptureImageDialogPage()
		{
			Title = "Capture Image";
			StartupSize = new Size(576, 303);

			DialogType = AppLibrary.DialogType.Close;

			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		public override void LoadFromBackend()
		{
			base.LoadFromBackend();
			Content.ImagePreview.Source = Image;
		}
	}
	

}
