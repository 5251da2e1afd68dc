/*
 * Dialog page titled "Startup File" that shows SetStartupFileContent and starts at 476 by 303.
 */
namespace BELRIDOR.AppLibrary
{
   using System.Windows;
   using System.Windows.Controls;

   public class SetStartupFileDialogPage : DialogPage<SetStartupFileContent>
   {
      public SetStartupFileDialogPage() : base()
      {
         Title = "Startup File";
         this.StartupSize = new Size(476, 303);

         InitializeComponent();
      }

      protected override void InitializeComponent1()
      {
         base.InitializeComponent1();
      }
   }
}
