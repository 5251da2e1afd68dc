using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
   /// <summary>
   /// Dialog page for choosing the chrome, a Border style drawn around the content.
   /// </summary>
   public class ChromeBorderStyleSelectorDialogPage : DialogPage<ChromeBorderStyleSelectorPageContent>
   {
      public StyleListDataGridView StyleTable { get; internal set; }

      public ChromeBorderStyleSelectorDialogPage()
      {
         this.Title = "Chrome";
         this.EnableOperations = true;
         this.EnableScrollViewer = false;
         InitializeComponent();
      }

      protected override void InitializeComponent1()
      {
         base.InitializeComponent1();
         StyleTable = new StyleListDataGridView();
         Content._mBody.Children.Add(StyleTable);
      }

      protected override void InitialLoadFromBag()
      {
         try
         {
            WithinLoading++;
            StyleTable.LoadDefined(typeof(Border));
         }
         finally
         {
            WithinLoading--;
         }
         StyleTable.SelectedStyle = PropertyBag == null ? null : PropertyBag["ChromeStyle"] as Style;
         base.InitialLoadFromBag();
      }

      protected override bool OnSelectedItemChanged(object c)
      {
         if (c == StyleTable)
         {
            RunOperation("ChromeStyle", StyleTable.SelectedStyle);
            return true;
         }
         return base.OnSelectedItemChanged(c);
      }

      public override bool OnCommand(CommandContext cc)
      {
         if (cc.IsItemCommand("Reset"))
         {
            return OnResetCommand(cc);
         }
         return base.OnCommand(cc);
      }

      /// <summary>
      /// Removes the chrome.
      /// </summary>
      protected bool OnResetCommand(CommandContext cc)
      {
         if (cc.InUpdate)
         {
            cc.IsEnabled = StyleTable.SelectedStyle != null;
            return true;
         }
         StyleTable.SelectedStyle = null;
         RunOperation("ChromeStyle", null);
         return true;
      }
   }
}
