/*
 * A dialog page where the user edits a referral message; on OK it opens the mail client with that
 * message. The caption and message properties read and write the text of controls in the page
 * content.
 */
namespace BELRIDOR.AppLibrary
{
using System.Windows;
using BELRIDOR.FoundationLibrary;

	public class ReferFriendDialogPage : DialogPage<ReferFriendContent> {
		public string Message {
			get {
				return Content._mMessage.Text;
			}
			set {
				Content._mMessage.Text=value;
			}
		}

		public string ReferCaptionBody {
			get {
				return Content._mCaptionBody.Text;
			}
			set {
				Content._mCaptionBody.Text=value;
			}
		}

		public string ReferCaption {
			get {
				return Content._mCaption.Text;
			}
			set {
				Content._mCaption.Text=value;
			}
		}

		public ReferFriendDialogPage() {
			Title=@"Refer a friend";

			DialogTitle=Title;
			DialogOkCaption=@"Open Mail Client";

			EnableScrollViewer=false;
			StartupSize=new Size(624, 349);

			InitializeComponent();
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
		}

		/// <summary>
		/// Succeeds only if base validation passes and the mail client opens. The subject uses
		/// ProgramShortTitle, which HelpLoader.Load may have filled from the window title, and the
		/// body is the message text.
		/// </summary>
		public override bool ValidateInput() {
			if(!base.ValidateInput()) {
				return false;
			}

			var m=new MailClient(this);
			if(!m.TryOpenMailClient(@"Check out {0}".Fmt(GlobalVariables.ProgramShortTitle), Content._mMessage.Text)) {
				return	false;
			}

			return true;
		}

		protected override void OnInputChanged(object c) {
			base.OnInputChanged(c);
		}
	}
}
