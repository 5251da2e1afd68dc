/*
 * Shows the dropped files in a table with their URL and type, and lets the user pick a drop action
 * through the "Do" command. The chosen action is stored in DropAction and the dialog closes with a
 * true result. Files must be assigned before LoadFromBackend, which wraps it as the table's item
 * source.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	public class DropFilesDialogPage : DialogPage<DropFilesPageContent> {
		public override bool OnCommand(CommandContext cc) {
			if (cc.IsItemCommand("Do")) {
				return OnDoCommand(cc);
			}
			return base.OnCommand(cc);
		}

		protected bool OnDoCommand(CommandContext cc) {
			DropAction d = cc.StringParameter.ParseEnum<DropAction>();

			// The update pass only sets enablement, and CreateImage stays enabled only when every
			// dropped file has an image extension.
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				if (d == BELRIDOR.AppLibrary.DropAction.CreateImage) {
					cc.IsEnabled = Files.AllHasExtensionIn(FileExtensions.Image.Extensions);
				}
				return true;
			}
			DropAction = d;
			Dialog.DialogResult = true;
			return true;
		}

		public DataGridView Table { get; set; }
		/// <summary>
		/// Null until the "Do" command runs outside the update pass.
		/// </summary>
		public System.Nullable<DropAction> DropAction { get; set; }
		public IUrlList Files { get; set; }

		public DropFilesDialogPage() {
			InitializeComponent();
			Title = "Drop Files";
			DialogTitle = Title;
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
			Table = new DataGridView();
			Table.AddUrlColumn("Dropped File");
			Table.AddColumn("Type", "Type", "UIType");
			Content._mBody.Children.Add(Table);
		}

		protected override void LoadSettings1() {
			base.LoadSettings1();
		}

		public override void LoadFromBackend() {
			base.LoadFromBackend();
			Table.ItemsSource = new UIUrlCollection(Files);
		}

		public override bool AcceptInput() {
			return base.AcceptInput();
		}

		public override bool ValidateInput() {
			return base.ValidateInput();
		}
	}
}
