/*
 * Asks for a name and a target type for a new resource, and rejects names the surrounding
 * ResourceEditor already holds. ResourceEditor is looked up from Caller on every read, so Caller
 * must sit inside a ResourceEditor when ValidateInput runs.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	public class NewResourceDialogPage : DialogPage<NewResourcePageContent> {
		public override bool OnCommand(CommandContext cc) {
			return base.OnCommand(cc);
		}

		public ResourceEditor ResourceEditor {
			get {
				return Caller.FindVisualAncestorOrSelf<ResourceEditor>();
			}
		}

		public NewResourceDialogPage() {
			StartupSize = new Size(335, 276.0);
			InitializeComponent();
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
			Content._mTargetType.AddItems(new TargetTypeUIValueCollection(false, false, false, false));
		}

		protected override void LoadSettings1() {
			base.LoadSettings1();
		}

		protected override void OnInputChanged(object c) {
			base.OnInputChanged(c);
		}

		public override bool AcceptInput() {
			return base.AcceptInput();
		}

		public override bool ValidateInput() {

			if (!ValidateNonEmpty(Content._mName)) {
				return false;
			}

			string name = Content._mName.GetControlString();
			// A taken name shows a warning and returns false, and base validation runs only for a
			// free name.
			if (ResourceEditor.FindResource(name) != null) {
				UM.Format("The name {0} is already in use", name.Quote());
				UM.ReportWarning();
				return false;
			}

			return base.ValidateInput();
		}
	}
}
