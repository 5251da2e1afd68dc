using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Dialog Page For handling InsertImageDialog request
	/// </summary>
	public class InsertImageDialogPage : DialogPage<InsertImagePageContent>
	{
		/// <summary>
		/// Handles the Browse command
		/// </summary>
		protected bool OnBrowseCommand(CommandContext cc)
		{
			// During the update pass Browse is always enabled, and no dialog is opened.
			if (cc.InUpdate) { cc.IsEnabled=true; return true; }

			// Browse for an image file and put its path, relative to the base url, into the path box.
			using (var browse = new CustomOpenFileDialog ("BrowseImage"))
			{
				browse.AddExtensionList (FileExtensions.Image.Type, FileExtensions.Image.Extensions);
				var result = browse.Run (this);
				// The result is nullable and only an explicit true counts, so closing or
				// cancelling leaves the path box unchanged.
				if (result.HasValue && result.Value)
				{
					IUrl url = browse.SelectedFile;
					// The chosen file is made relative to BaseUrl before it is put into the path
					// box.
					IUrl relativeUrl = url.ToRelative(BaseUrl);
					Content._mPath.SetControlValue(relativeUrl.ToFileSystemPath());
				}
			}
			return true;
		}
		
		/// <summary>
		/// Common Command Handler
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.IsItemCommand("Browse")) { return OnBrowseCommand(cc); }
			return base.OnCommand(cc);
		}
		
		/// <summary>
		/// Reference to the quick link control
		/// </summary>
		public QuickLinkControl QuickLinkControl { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public InsertImageDialogPage ()
		{
			this.Title = "Insert Image";
			this.DialogTitle=this.Title;
			this.InitializeComponent();
            this.StartupSize = new System.Windows.Size (400, 500);
		}

		/// <summary>
		/// Initialization of controls and datasources
		/// </summary>
		protected override void InitializeComponent1 ()
		{
			base.InitializeComponent1 ();
			
			// Send the control a list of file extensions that we allow for inserting images
			this.QuickLinkControl = new QuickLinkControl();
			// Limits the quick link list to the same image extensions the browse dialog filters
			// on.
			QuickLinkControl.FilePattern=FileExtensions.Image.Extensions.ToFileNamePatternList ();
			this.Content._mBody.Children.Add (QuickLinkControl);
			
			// Add Doubleclick & Selectionchange Eventhandlers
			QuickLinkControl.ResultsView.Table.SelectionChanged += Table_SelectionChanged;
			QuickLinkControl.ResultsView.Table.MouseDoubleClick += Dialog.CommonAcceptHandler;
		}

		void Table_SelectionChanged (object sender, SelectionChangedEventArgs e)
		{
			UIUrl item = QuickLinkControl.ResultsView.SelectedItem;
			if (item != null)
			{
				Content._mPath.SetControlValue (item.Url.ToFileSystemPath ());
			}
		}
		
		/// <summary>
		/// Load settings from property bag and controls
		/// </summary>
		protected override void LoadSettings1 () 
		{
			base.LoadSettings1 ();
		}

		/// <summary>
		/// Called last after ok is clicked to gather inputs
		/// </summary>
		public override bool AcceptInput()
		{
			return base.AcceptInput();
		}

		/// <summary>
		/// Validate the input before accepting.
		/// </summary>
		public override bool ValidateInput()
		{
			// The path is validated before it is read as a URL; a local file is run through the
			// editor's import UI, the first imported file replaces the path, and a null result
			// blocks acceptance.
			if (!ValidateFilePath(Content._mPath, true)) return false;
			if (CallerEditor != null)
			{
				IUrl url=Content._mPath.GetControlUrl ();
				if (url.IsLocalFile)
				{
					IUrlList f=CallerEditor.RunImportFilesUI(this, url.ToUrlList ());
					if (f==null) return false;
					Content._mPath.SetControlValue(f[0].ToFileSystemPath());
				}
			}

			return base.ValidateInput();
		}
	}
}
