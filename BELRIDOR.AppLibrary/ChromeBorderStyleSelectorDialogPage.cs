using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
   /// <summary>
   /// Dialog page for choosing the chrome, a Border style drawn around the content; Reset removes it.
   /// </summary>
   public class ChromeBorderStyleSelectorDialogPage : ChromeStyleDialogPage<ChromeBorderStyleSelectorPageContent>
   {
      /// <summary>
      /// Body is read from the derived page's content, so it must exist before the table is added
      /// to it.
      /// </summary>
      protected override Panel Body
      {
         get { return Content._mBody; }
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
         // In an update pass only the enabled state is reported: Reset is offered only while a
         // style is selected.
         if (cc.InUpdate)
         {
            cc.IsEnabled = StyleTable.SelectedStyle != null;
            return true;
         }
         // The selection is cleared first, then a null ChromeStyle is sent through the operation,
         // so the table and the property agree.
         StyleTable.SelectedStyle = null;
         RunOperation("ChromeStyle", null);
         return true;
      }
   }

   /// <summary>
   /// A dialog page listing the Border styles defined, the selected one being the ChromeStyle property.
   /// </summary>
   public abstract class ChromeStyleDialogPage<T> : DialogPage<T> where T : FrameworkElement, new()
   {
      public StyleListDataGridView StyleTable { get; internal set; }

      /// <summary>The panel of the content view that shows the style list.</summary>
      protected abstract Panel Body { get; }

      protected ChromeStyleDialogPage()
      {
         this.Title = "Chrome";
         this.EnableOperations = true;
         this.EnableScrollViewer = false;
         InitializeComponent();
      }

      protected override void InitializeComponent1()
      {
         base.InitializeComponent1();
         // This runs after the base initializer, because Body reads Content and Content must
         // already be in place.
         StyleTable = new StyleListDataGridView();
         Body.Children.Add(StyleTable);
      }

      protected override void InitialLoadFromBag()
      {
         try
         {
            // The counter stays raised while the list fills. The finally lowers it even if loading
            // throws, so it never stays stuck above zero.
            WithinLoading++;
            StyleTable.LoadDefined(typeof(Border));
         }
         finally
         {
            WithinLoading--;
         }
         // This is set only after loading, so the stored style can match a loaded entry. With no
         // bag, or a value that is not a Style, nothing is selected.
         StyleTable.SelectedStyle = PropertyBag == null ? null : PropertyBag["ChromeStyle"] as Style;
         base.InitialLoadFromBag();
      }

      protected override bool OnSelectedItemChanged(object c)
      {
         // Only selection changes of the style table send a new ChromeStyle; all other controls go
         // to the base.
         if (c == StyleTable)
         {
            RunOperation("ChromeStyle", StyleTable.SelectedStyle);
            return true;
         }
         return base.OnSelectedItemChanged(c);
      }
   }
}
