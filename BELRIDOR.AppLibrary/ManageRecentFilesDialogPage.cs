/*
 * A dialog page that lists recent files in a table sorted by name and lets the user delete
 * selected rows through the standard Delete editing command. OnCommand routes that command to
 * OnDeleteCommand, which answers both the enable-state query and the execution. Rows are created
 * only by LoadFiles, so the table stays empty until it is called.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ManageRecentFilesDialogPage : DialogPage<ManageRecentFilesContent>
    {
        protected bool OnDeleteCommand(CommandContext cc)
        {
            // During the update pass the command is only enabled or disabled, here when at least
            // one row is selected; returning true marks it handled in both passes.
            if (cc.InUpdate)
            {
                cc.IsEnabled = Content.Table.SelectedItems.Count > 0;
                return true;
            }
            else
            {

                // Only the table rows are removed; nothing here touches the RecentFilesCollection
                // given to LoadFiles.
                Content.Table.RemoveSelected();
                return true;
            }
        }

        public ManageRecentFilesDialogPage()
        {
            Title = @"Recent Files";
            DialogTitle = Title;
            EnableScrollViewer = false;
            InitializeComponent();
            StartupSize = new Size(551, 380);
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        public void LoadFiles(RecentFilesCollection collection)
        {
            var l = new IUrlList(collection);

            l.SortOnName();

            foreach (var item in l)
            {
                var row = Content.Table.AddRow();
                // The item is shown as the row content and also kept in Tag for later retrieval.
                row.Content = item;
                row.Tag = item;

                // Entries whose file is missing are drawn bold and red.
                if (!item.DoesFileExist())
                {
                    row.FontWeight = FontWeights.Bold;
                    row.Foreground = Brushes.Red;
                }
            }
        }


        #region Messages

        public override bool OnCommand(CommandContext cc)
        {
            if (cc.IsSystemCommand(EditingCommands.Delete))
                return OnDeleteCommand(cc);
            // Every command other than Delete falls through to the base page.
            return base.OnCommand(cc);
        }

        #endregion
    }
}
