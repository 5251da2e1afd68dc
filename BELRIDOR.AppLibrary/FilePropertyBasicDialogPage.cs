/*
 * Dialog page titled File that shows FilePropertyBasicPageContent with operations enabled, and
 * takes its selected folder from the content's folder field.
 */
using System.IO;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class FilePropertyBasicDialogPage : DialogPage<FilePropertyBasicPageContent>
    {
        public override IUrl SelectedFolderUrl
        {
            // Uses the folder field's text only when it is non-null and names an existing folder;
            // otherwise it falls back to the base page's folder.
            get
            {
                var folder = Content.sync_Folder.GetControlString();
                return ((folder != null) && (new Url(folder).DoesFolderExist())) ? new Url(folder) : base.SelectedFolderUrl;
            }
        }


        public FilePropertyBasicDialogPage()
        {
            Title = "File";
            EnableOperations = true;
            InitializeComponent();

            // Sets the text shown when the type field holds several differing values, wrapped in
            // parentheses by Paren.
            Custom.SetUIMultipleValueText(Content.sync_UIType,"multiple types".Paren());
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
