/*
 * Hyperlink property page whose only behaviour of its own is the browse command; all other
 * overrides just forward to DialogPage. Browsing takes two calls: the first registers this page as
 * the return handler, and the second, with InReturn set, writes the returned URL into the
 * NavigateUri control as a file-system path and applies it with RunOperation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BELRIDOR.FoundationLibrary;
using D = System.Diagnostics;
using H = System.Windows.Controls.HeaderedContentControl;
using IO = System.IO;
using M = System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
	public class HyperlinkBasicDialogPage : DialogPage<HyperlinkBasicPageContent>
	{
		protected bool OnHyperlinkBrowseCommand(CommandContext cc)
		{
			// On return, a null ReturnUrl still counts as handled and leaves the NavigateUri field
			// unchanged.
			if (cc.InReturn)
			{
				if (cc.ReturnUrl != null)
				{
					Content.sync_NavigateUri.SetControlValue(cc.ReturnUrl.ToFileSystemPath());
					RunOperation(Content.sync_NavigateUri);
				}
				
				return true;
			}
			
			// This page is registered to receive the return call, and false is returned, so this
			// page does not mark the command as handled.
			cc.ReturnHandler = this;
			return false;
		}
	
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is HyperlinkBrowseCommand)
				return OnHyperlinkBrowseCommand(cc);
			
			return base.OnCommand(cc);
		} 

		public HyperlinkBasicDialogPage()
		{
			Title = "Hyperlink";
			EnableOperations = true;
			InitializeComponent();
		}
		
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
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
	}
}
