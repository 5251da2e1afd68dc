/*
 * Lists generated report files in a grid and handles deleting them. OnCommand sends
 * EditDeleteCommand to OnEditDeleteCommand and every other command to the base grid. Deleting has
 * two passes: an update pass only reports whether anything is selected. Otherwise the user is
 * asked to confirm, then editors are closed and files recycled for both the generated file and the
 * source file of every selected report.
 */
using System;
using System.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System.Windows.Controls;
using System.Windows;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class GeneratedReportExtendedDataGridView : ExtendedDataGridView<GeneratedReportFile>
    {
        public GeneratedReportExtendedDataGridView()
        {
            var ge = this;
            // Double-clicking a row runs EditOpenCommand in place of the disabled open command.
            ge.EnableOpenCommand = false;
            ge.Table.DoubleClickCommand = new EditOpenCommand();
            var c = ge.Table.AddColumn("UIGenerationTime", "Date", 130);
            // Each column gets its own header style whose only setter left-aligns the header
            // content.
            c.HeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
            c.HeaderContainerStyle.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            var n = ge.Table.AddUrlColumn("Name");
            n.HeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
            n.HeaderContainerStyle.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            var l = ge.Table.AddColumn("UIWebSiteAddress", "Site", 100);
            l.HeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
            l.HeaderContainerStyle.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            var t = ge.Table.AddColumn("GenerationType", "Type", 100);
            t.HeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
            t.HeaderContainerStyle.SetProperty(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            ge.NoteText = "there are no generated reports".Paren();
        }

        protected override bool OnEditDeleteCommand(CommandContext cc)
        {
            // Update pass: the command is enabled only when something is selected, and nothing is
            // deleted.
            if (cc.InUpdate)
            {
                cc.IsEnabled = (SelectedValue != null);
                return true;
            }

            var ed = this.FindMdiEditor();
            ed.UM.Format("Confirm sending selected generated report(s) to the Recycle Bin?");
            if (!ed.UM.ConfirmOKCancel())
            {
                // Cancelling marks the command aborted and leaves every file in place.
                cc.IsAborted = true;
                return true;
            }

            // Both URL lists are built before any editor is closed or file recycled, so the loops
            // use the selection as it stood at confirmation.
            var shtmls = SelectedItems.Select(p => p.GeneratedUrl).ToList();
            var sources = SelectedItems.Select(p => p.SourceUrl).ToList();
            foreach (var shtml in shtmls)
            {
                // Editors showing the file are closed before it is recycled.
                ed.CloseContainedEditors(shtml);
                ed.UM.TryRecycleFile(shtml);
            }

            foreach (var source in sources)
            {
                ed.CloseContainedEditors(source);
                ed.UM.TryRecycleFile(source);
            }

            // The shared static counter is bumped after each confirmed delete, whatever the
            // recycle calls returned.
            GeneratedReportFile.DefaultOutputFolderChangeCount++;
            return true;
        }

        public override bool OnCommand(CommandContext cc)
        {
            if (cc.Command is EditDeleteCommand)
                return OnEditDeleteCommand(cc);
            return base.OnCommand(cc);
        }
    }
}
