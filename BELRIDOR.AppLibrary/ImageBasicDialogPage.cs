/*
 * Image property page. It fills the Stretch combo from StretchUIValueCollection and handles the
 * Borders command by opening TextBlockBorderDialogPage as an extension page; its other overrides
 * forward to the base page.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
	public class ImageBasicDialogPage : DialogPage<ImageBasicPageContent>
	{
		/// <summary>
		/// Borders is always enabled in the update pass; otherwise it runs the border extension
		/// page and reports the command as handled.
		/// </summary>
		protected bool OnBordersCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
				return true;
			}
			
			this.RunExtensionPage<TextBlockBorderDialogPage>();
			
			return true;
		}

		public ImageBasicDialogPage()
		{
			Title = "Image";
			EnableOperations = true;
			InitializeComponent();
		}
		
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
			
			Content.sync_Stretch.ItemsSource = new StretchUIValueCollection(true, false);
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
		
		protected override void OnPreviewKeyUp(KeyEventArgs e)
		{
			base.OnPreviewKeyUp(e);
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
			if (cc.IsItemCommand("Borders"))
				return OnBordersCommand(cc);

			return base.OnCommand(cc);
		}
	}
}
