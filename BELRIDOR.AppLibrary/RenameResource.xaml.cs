/*
 * Hosts a rename dialog that starts with its update option ticked. It accepts a new resource name
 * only if the name is non-empty and the enclosing ResourceEditor does not already find it.
 */
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
   public class RenameResourceDialogPage : DialogPage<RenameResourcePageContent>
   {
      public override bool OnCommand(CommandContext cc)
      {
         return base.OnCommand(cc);
      }

      /// <summary>
      /// Looked up on each access by walking up from Caller. Validation therefore depends on Caller
      /// being placed in or under a ResourceEditor.
      /// </summary>
      public ResourceEditor ResourceEditor { get { return this.Caller.FindVisualAncestorOrSelf<ResourceEditor>(); } }
      public RenameResourceDialogPage()
      {
         this.StartupSize = new Size(356, 294);
         InitializeComponent();

         Content._mUpdate.IsChecked = true;
      }

      protected override void InitializeComponent1()
      {
         base.InitializeComponent1();
      }

      protected override void LoadSettings1()
      {
         base.LoadSettings1();
      }

      public override bool AcceptInput()
      {
         return base.AcceptInput();
      }

      public override bool ValidateInput()
      {
         if (!ValidateNonEmpty(Content._mName))

            return false;

         string s = this.Content._mName.GetControlString();

         // A name the editor already resolves is rejected with a warning and false, before base
         // validation runs. For example, renaming to an existing resource's name fails here.
         if (this.ResourceEditor.FindResource(s) != null)
         {
            UM.Format("The name {0} is already in use", s.Quote());
            UM.ReportWarning();
            return false;
         }
         return base.ValidateInput();
      }
   }
}
