using System;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Dialog Page For handling InsertHyperlink request
	/// </summary>
	public class InsertHyperlinkDialogPage : DialogPage<InsertHyperlinkPageContent>
	{
		/// <summary>
		/// Eventhandler for clicking the browse button; runs the hyperlink browser
		/// </summary>
		/// <param name="cc">Command Context Object</param>
		protected bool OnHyperlinkBrowseCommand(CommandContext cc)
		{
			// When called back with a result, a null ReturnUrl leaves the path box as it was.
			if (cc.InReturn)
			{
				if (cc.ReturnUrl != null) Content._mPath.SetControlValue(cc.ReturnUrl.ToFileSystemPath());
				return true;
			}
			// Registers this page to receive the browse result; returning false lets other
			// handlers process the command.
			cc.ReturnHandler = this;
			return false;
		}

		/// <summary>
		/// Common Command Handler
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is HyperlinkBrowseCommand) return OnHyperlinkBrowseCommand(cc);

			return base.OnCommand(cc);
		}
		
		/// <summary>
		/// Reference to the quicklink control
		/// </summary>
		public QuickLinkControl QuickLinkControl { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public InsertHyperlinkDialogPage ()
		{
			this.InitializeComponent();
            this.StartupSize = new System.Windows.Size (400, 500);

			this.Title="Insert Hyperlink";
			this.DialogTitle=this.Title;
		}
		
		/// <summary>
		/// Initialization of controls and datasources
		/// </summary>
		protected override void InitializeComponent1 ()
		{
			base.InitializeComponent1 ();
			
			this.QuickLinkControl = new QuickLinkControl();
			this.Content._mBody.Children.Add (QuickLinkControl);
			
			// Selecting a quick link copies its path into the path box, and a double-click runs
			// the dialog's common accept handler.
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
		/// Loads all of the values from the control and property bag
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
			// The path must pass validation before it is read as a URL.
			if (!ValidateFilePath(Content._mPath, true)) return false;
			// With no caller editor, nothing is imported and the path is accepted as entered.
			if (CallerEditor != null)
			{
				IUrl url=Content._mPath.GetControlUrl ();
				// A local file goes through the editor's import UI, and the path box then holds
				// the first imported file; a null result blocks acceptance.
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
