/*
 * Hosts a Borders dialog page that shows a ChromePreview below its content and keeps that preview
 * in step with the page's PropertyBag. The preview is filled when the bag is first loaded and
 * again after each post-operation. The ChromeBorderColor and ChromeMargin item commands each open
 * a nested extension page and then call OnPostOperation, so the preview is updated from the bag
 * afterwards. Other commands and overrides pass through to DialogPage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
   public class ChromeBasicDialogPage : DialogPage<ChromeBasicPageContent>
   {
      /// <summary>
      /// Created in InitializeComponent1. InitialLoadFromBag and OnPostOperation both call Update
      /// on it, so it must exist before either of them runs.
      /// </summary>
      ChromePreview Preview { get; set; }
      public ChromeBasicDialogPage()
      {
         this.Title = "Borders";
         this.EnableOperations = true;
         this.StartupSize = new Size(369, 628);
         InitializeComponent();
      }
      protected override void InitializeComponent1()
      {
         base.InitializeComponent1();
         Preview = new ChromePreview();
         Content._mWrapper.Children.Add(Preview);
      }

      protected override void InitialLoadFromBag()
      {
         base.InitialLoadFromBag();
         this.Preview.Update(this.PropertyBag);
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

      protected override void OnPostOperation()
      {
         base.OnPostOperation();
         this.Preview.Update(this.PropertyBag);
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
         // Command names are checked in order, and any unmatched command goes to the base page.
         if (cc.IsItemCommand("ChromeBorderColor"))
         {
            return OnChromeBorderColorCommand(cc);
         }
         else if (cc.IsItemCommand("ChromeMargin"))
         {
            return OnChromeMarginCommand(cc);
         }
         return base.OnCommand(cc);
      }
      protected bool OnChromeBorderColorCommand(CommandContext cc)
      {
         // During an update pass the command only reports itself as enabled and opens nothing. The
         // nested page runs only on a real invocation.
         if (cc.InUpdate)
         {
            cc.IsEnabled = true;
            return true;
         }
         var p = new TextColorDialogPage();
         p.InitializeComponent();
         // Set before RunExtensionPage so that the color page opens with only the chrome border
         // path list.
         p.UsePathList = TextColorDialogPage.PathList.ChromeBordersOnly;
         this.RunExtensionPage(p);
         // Refreshes the preview after the nested page returns.
         this.OnPostOperation();
         return true;
      }

      protected bool OnChromeMarginCommand(CommandContext cc)
      {
         if (cc.InUpdate)
         {
            cc.IsEnabled = true;
            return true;
         }
         var p = new ChromePaddingDialogPage();
         p.InitializeComponent();
         
         this.RunExtensionPage(p);
         this.OnPostOperation();
         return true;
      }
   }
}
