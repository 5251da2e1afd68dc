/*
 * A dialog page titled "Basic" that hosts FileMixedPropertyBasicPageContent. Its input, validation
 * and command overrides only call the base page, so all of its behaviour comes from DialogPage.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public class FileMixedPropertyBasicDialogPage : DialogPage<FileMixedPropertyBasicPageContent>
	{
		public FileMixedPropertyBasicDialogPage()
		{
			Title = "Basic";
			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		public override bool AcceptInput()
		{
			return base.AcceptInput();
		}

		public override bool ValidateInput()
		{
			return base.ValidateInput();
		}

		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}
	}
}
