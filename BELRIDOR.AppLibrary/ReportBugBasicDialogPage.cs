/*
 * Collects a bug report's message, application area and attachment list, and moves them to and
 * from a BugReportFile through SaveToDocument and LoadFromDocument. Browse adds chosen files to
 * the attachment table. Upload validates, saves the editor's document, asks for a send method,
 * then either emails or posts to the exception server, offering email if the server fails. After a
 * successful send, the date and method are written to ReportFile, the document is saved again, and
 * CheckRefreshStatus shows a banner. ReportFile must be set by SaveToDocument or LoadFromDocument
 * before an upload reaches it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class ReportBugBasicDialogPage : DialogPage<ReportBugBasicPageContent>
		{
		public BugReportFile ReportFile { get; set; }
		/// <summary>
		/// Attachment list; its LocalCollection of UIUrl items becomes the table's ItemsSource in
		/// InitializeComponent1.
		/// </summary>
		public UrlExtendedDataGridView Table = new UrlExtendedDataGridView();

		public ReportBugBasicDialogPage()
			{
			Title = "Bug Report";
			DialogTitle = "Submit a Bug Report";
			EnableOperations = true;
			StartupSize = new Size(431, 627);
			InitializeComponent();
			}

		/// <summary>
		/// Browse and Upload are matched by item name, delete commands go to the attachment table,
		/// and everything else goes to the base page.
		/// </summary>
		public override bool OnCommand(CommandContext cc)
			{
			if (cc.IsItemCommand("Browse"))
				{
				return OnBrowseCommand(cc);
				}
			if (cc.IsItemCommand("Upload"))
				{
				return OnUploadCommand(cc);
				}
			if (cc.Command is EditDeleteCommand)
				{
				return Table.OnCommand(cc);
				}
			return base.OnCommand(cc);
			}

		/// <summary>
		/// During the update pass it only reports enabled. It returns true even when the dialog is
		/// cancelled, and each picked file is added as an "Add Attachment" operation.
		/// </summary>
		protected bool OnBrowseCommand(CommandContext cc)
			{
			if (cc.InUpdate)
				{
				cc.IsEnabled = true;
				return true;
				}

			using (var dialog = new CustomOpenFileDialog("BugReportAttachment"))
				{
				dialog.AddExtensionList(FileExtensions.Xaml.Type, FileExtensions.Xaml.Extensions);
				dialog.AddExtensionList(FileExtensions.Image.Type, FileExtensions.Image.Extensions);
				dialog.AddAll();

				var result = dialog.Run(this);
				if (result.IsTrue())
					{
					foreach (IUrl url in dialog.SelectedFiles)
						{
						Table.RunAddOperation(new UIUrl(url), "Add Attachment");
						}
					}
				}
			return true;
			}

		protected bool OnUploadCommand(CommandContext cc)
			{
			if (cc.InUpdate)
				{
				cc.IsEnabled = true;
				return true;
				}

			if (!ValidateInput())
				{
				cc.IsAborted = true;
				return false;
				}

			Editor editor = this.FindEditor();
			// A fresh bug-report URL is generated when there is no current file on disk, so
			// CurrentUrl always names a saved file before it is attached.
			if (editor.CurrentUrl == null || !editor.CurrentUrl.DoesFileExist())
				{
				editor.SaveFile(FileExtensions.RalrarexBugReport.GenerateNewUrl());
				}
			else
				{
				editor.SaveFile();
				}

			var uploadDialog = new GenericDialog<UploadBugReportDialogPage>(InitMode.InitializeComponent);
			var result = uploadDialog.Run(this);
			// Cancelling marks the command aborted but still returns true.
			if (result.IsFalse())
				{
				cc.IsAborted = true;
				return true;
				}

			var mailClient = new MailClient(this);
			string subject = "Bug Report ({0})".Fmt(GlobalVariables.ProgramTitle);
			string recipients = GlobalVariables.CompanyErrorReportEmail;
			string message = Content._mMessage.Text;

			// Help-system feedback recipients replace the default address when present.
			if (HelpSystem.Current != null && !HelpSystem.Current.FeedbackRecipients.IsNull())
				{
				recipients = HelpSystem.Current.FeedbackRecipients;
				}

			// The saved report comes first, then each attachment.
			IUrlList documents = new IUrlList();
			documents.Add(editor.CurrentUrl);
			foreach (UIUrl u in Table.LocalCollection)
				{
				documents.Add(u.Url);
				}

			// With the email option checked, the server is never tried; a failed send marks the
			// command aborted.
			if (uploadDialog.Page.Content.registry_true_EMail.IsChecked.IsTrue())
				{
				bool sent = mailClient.TryEmailDocuments(documents, recipients, subject, message);
				cc.IsAborted = !sent;
				if (sent)
					{
					ReportFile.LastUploadDate = DateTime.Now;
					ReportFile.LastUploadMethod = BugReportFile.UploadMethod.EMail;
					editor.SaveFile();
					CheckRefreshStatus();
					}
				return true;
				}

			// The clone keeps the recipients and stored attachments out of the saved ReportFile.
			BugReportFile uploadFile = (BugReportFile)ReportFile.Clone();
			uploadFile.Recipients = recipients;
			uploadFile.StoreAttachments(Table.LocalCollection.Select(u => u.Url));

			if (UM.TryUploadToExceptionServer(ErrorReport.BugReport, uploadFile.SaveToString()))
				{
				ReportFile.LastUploadDate = DateTime.Now;
				ReportFile.LastUploadMethod = BugReportFile.UploadMethod.ExceptionServer;
				editor.SaveFile();
				CheckRefreshStatus();
				return true;
				}

			// If the user declines email, it returns true without marking the command aborted.
			UM.Format("Failed to contact the {0} Exception Server.\n\nDo you want to email the bug report instead?".Fmt(GlobalVariables.Company));
			if (UM.ConfirmYesNo())
				{
				bool sent = mailClient.TryEmailDocuments(documents, recipients, subject, message);
				cc.IsAborted = !sent;
				if (sent)
					{
					ReportFile.LastUploadDate = DateTime.Now;
					ReportFile.LastUploadMethod = BugReportFile.UploadMethod.EMail;
					editor.SaveFile();
					CheckRefreshStatus();
					}
				return true;
				}
			return true;
			}

		/// <summary>
		/// Double-clicking an attachment runs EditOpenCommand on the table, and the Paren-wrapped
		/// note shows while the list is empty.
		/// </summary>
		protected override void InitializeComponent1()
			{
			base.InitializeComponent1();

			Content._mAreas.ItemsSource = new ApplicationAreaUIValueCollection(false, false);

			Table.EnableDeleteCommand = true;
			Table.Table.MouseDoubleClick += (sender, e) => new EditOpenCommand().ExecuteOn(Table);
			Table.Table.ItemsSource = Table.LocalCollection;
			Table.EnableEmptyNote = true;
			Table.NoteText = "there are no attachments".Paren();

			DataGridViewColumn col = Table.Table.AddUrlColumn("Attachment");
			col.Width = 250;
			Table.Table.AddColumn("Folder", "Folder");

			Content._mAttachments.Children.Add(Table);
			}

		protected override void InitialLoadFromBag()
			{
			base.InitialLoadFromBag();
			}

		protected override bool OnSelectedItemChanged(object c)
			{
			return base.OnSelectedItemChanged(c);
			}

		protected override bool OnTextChanged(object c)
			{
			return base.OnTextChanged(c);
			}

		public override bool AcceptInput()
			{
			return base.AcceptInput();
			}

		/// <summary>
		/// The banner is filled only while hidden, and only once ReportFile has an upload date.
		/// LastUploadMethod is read unguarded because uploads always set it together with the date.
		/// </summary>
		protected override void CheckRefreshStatus()
			{
			if (!Content._mWasUploadedRoot.IsVisible && ReportFile != null)
				{
				if (ReportFile.LastUploadDate.HasValue)
					{
					if (ReportFile.LastUploadMethod.Value == BugReportFile.UploadMethod.EMail)
						{
						Content._mWasUploaded.Content = "This bug report was emailed on {0}.".Fmt(ReportFile.LastUploadDate.ToString());
						}
					else
						{
						Content._mWasUploaded.Content = "This bug report was uploaded on {0}.".Fmt(ReportFile.LastUploadDate.ToString());
						}
					Content._mWasUploadedRoot.SetVisible(true);
					}
				}
			base.CheckRefreshStatus();
			}

		/// <summary>
		/// Message, then area, then the base checks; the first failure stops validation.
		/// </summary>
		public override bool ValidateInput()
			{
			if (!ValidateNonEmpty(Content._mMessage))
				{
				return false;
				}
			if (!ValidateNonEmpty(Content._mAreas))
				{
				return false;
				}
			return base.ValidateInput();
			}

		/// <summary>
		/// Binds ReportFile to this file, stamps program details, and rebuilds the attachment
		/// elements from scratch so removed attachments disappear.
		/// </summary>
		public void SaveToDocument(BugReportFile file)
			{
			ReportFile = file;

			file.ApplicationName = GlobalVariables.ProgramTitle;
			file.ApplicationVersion = GlobalVariables.ProgramVersion;
			file.ApplicationBuild = Application.Current.GetBuild();
			file.ApplicationFileVersion = Application.Current.GetFileVersionSource();
			file.IsInTrialMode = GlobalVariables.IsInTrialMode;
			file.ApplicationArea = Content._mAreas.GetControlEnum<ApplicationArea>();
			file.MessageRoot.Value = Content._mMessage.Text;

			file.AttachmentsRoot.RemoveNodes();
			foreach (UIUrl u in Table.LocalCollection)
				{
				file.AttachmentsRoot.Add(u.Url.ToAttributeElement());
				}
			}

		/// <summary>
		/// Only "Url" elements are read, and the table is cleared first so reloading does not
		/// duplicate rows.
		/// </summary>
		public void LoadFromDocument(BugReportFile file)
			{
			ReportFile = file;

			Content._mAreas.SetControlValue(file.ApplicationArea);
			Content._mMessage.Text = file.MessageRoot.Value;

			Table.LocalCollection.Clear();
			foreach (XElement element in file.AttachmentsRoot.XElements("Url"))
				{
				IUrl url = Url.FromAttributeElement(element);
				Table.LocalCollection.Add(new UIUrl(url));
				}
			}
		}
	}
