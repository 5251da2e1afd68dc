/*
 * Implements an editor for bug report documents that shows one ReportBugBasicDialogPage in its
 * page selector and uses a BugReportFile as its document for any URL. Data moves between the
 * document and the page at two points. On open, the page loads from ReportFile before the base
 * open handling runs. On save, the page writes its fields back into ReportFile before the base
 * class saves the file. The save dialog opens in the bug report default folder, which is created
 * if it is missing. It offers the current file's extension, when there is one, along with the
 * default extension.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Resources;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class BugReportEditor : Editor
	{
		#region ViewMode enum

		public enum ViewMode
		{
			Edit,
		}
		#endregion

		#region Constructors

		public BugReportEditor()
		{
			EnableToolBar = true;
			EnablePageSelector = true;

			CurrentViewMode = ViewMode.Edit;

			HeaderTitle = "Bug Report Editor";
		}
		#endregion // Constructors
		#region Properties

		public ViewMode CurrentViewMode { get; set; }
		public BugReportFile ReportFile
		{
			// The 'as' cast yields null when the editor's XmlFile is some other XmlFile type.
			get { return XmlFile as BugReportFile; }
			set { XmlFile = value; }
		}
		#endregion

		#region Methods

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void InitializePageSelector(PageSelector selector)
		{
			base.InitializePageSelector(selector);
			selector.AddPage(new ReportBugBasicDialogPage());
		}

		protected override void InitializeToolBar(CustomToolBar menu)
		{
		}

		protected override void InitializeToolBarBottom(CustomToolBar menu)
		{
		}

		protected void Reconfigure()
		{
		}

		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}
		#endregion // Methods
		#region Editor overrides

		protected override XmlFile CreateXmlFile(IUrl url)
		{
			return new BugReportFile();
		}

		protected override void OnOpened()
		{
			// GetPage finds the page that InitializePageSelector added, so the selector must be
			// set up before the document opens.
			PageSelector.GetPage<ReportBugBasicDialogPage>().LoadFromDocument(ReportFile);
			base.OnOpened();
		}


		protected override void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method)
		{
			dlg.DefaultFolder = FileExtensions.RalrarexBugReport.DefaultFolder;
			dlg.InitialFolder = dlg.DefaultFolder;
			// The folder is created before the dialog appears so that both the default and initial
			// folders exist.
			FileSystem.Default.TryCreateFolder(dlg.DefaultFolder);

			if (CurrentUrl != null)
			{
				if (!CurrentUrl.Extension.IsNull())
					dlg.AddExtensionList(FileExtensions.RalrarexBugReport.Type, CurrentUrl.Extension);
			}
			dlg.AddExtensionList(FileExtensions.RalrarexBugReport.Type, FileExtensions.RalrarexBugReport.DefaultExtension);
			dlg.AddAll();
		}

		protected override void SaveToFile(IUrl url, SaveMethod method)
        {
			// The page's edits are copied into the document first; if this came after the base
			// save, the file written would miss the latest edits.
			PageSelector.GetPage<ReportBugBasicDialogPage>().SaveToDocument(ReportFile);
            base.SaveToFile(url, method);
		}

		#endregion
	}
}
