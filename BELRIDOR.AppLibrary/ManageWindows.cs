/*
 * A dialog page that lists panes in a table and acts on the selected rows. LoadList adds one row
 * per pane, sorted by title, and stores the pane in the row's Tag. The command handlers read the
 * panes back from the Tags of the selected rows. Each handler runs in two phases: in the update
 * phase it only sets IsEnabled, otherwise it runs the command on each selected pane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media;
using System.ServiceModel;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
public class ManageWindowsDialogPage : DialogPage<ManageWindowsContent>
{
    public ManageWindowsDialogPage()
    {
        Title = "Windows";
        InitializeComponent();
    }

    protected override void InitializeComponent1()
    {
        base.InitializeComponent1();
        StartupSize = new System.Windows.Size(456, 335);
    }

    public void LoadList(IEnumerable<Pane> panes)
    {
        var items = from p in panes.OrderBy(p => p.Title)
                    select new WindowListItem<string, string, Pane>(p.CurrentUrl != null ? p.CurrentUrl.ToFileSystemPath() : "", p.ComputeTitle(), p);
        foreach (var i in items)
        {
            DataGridViewRow row = Content.Table.AddRow();
            row.Content = i;
            row.Tag = i.Pane;
            // Changes to save?
            if (i.Pane.HasChangesToSave())
            {
                // Panes with unsaved changes show in bold dark green.
                row.FontWeight = FontWeights.Bold;
                row.Foreground = Brushes.DarkGreen;
            }
        }
    }

    public IEnumerable<Editor> SelectedEditors
    {
        get
        {
            // Lazy: the selected rows are read each time this is enumerated, and panes that are
            // not Editors are skipped.
            foreach (DataGridViewRow row in Content.Table.SelectedItems)
            {
                Pane pane = row.Tag as Pane;
                if (pane is Editor)
                    yield return pane as Editor;
            }
        }
    }

    public IEnumerable<Editor> SaveableEditors
    {
        get
        {
            foreach (var editor in SelectedEditors)
            {
                if (editor.EnableSaveFile)
                    yield return editor;
            }
        }
    }

    protected bool OnActivateCommand(CommandContext cc)
    {
        if (cc.InUpdate)
        {
            // Activate is enabled only when exactly one row is selected, though the execution step
            // would still activate each selected pane in turn.
            cc.IsEnabled = Content.Table.SelectedItems.Count == 1;
            return true;
        }

        foreach (DataGridViewRow row in Content.Table.SelectedItems)
        {
            Pane pane = row.Tag as Pane;
            new WindowActiveThisPaneCommand(pane, pane.Title).ExecuteOn(pane);
        }
        return true;
    }

    protected bool OnCloseCommand(CommandContext cc)
    {
        if (cc.InUpdate)
        {
            cc.IsEnabled = Content.Table.SelectedItems.Count > 0;
            return true;
        }

        foreach (DataGridViewRow row in Content.Table.SelectedItems)
        {
            Pane pane = row.Tag as Pane;
            new FileCloseCommand().ExecuteOn(pane);
        }
        return true;
    }

    protected bool OnSaveCommand(CommandContext cc)
    {
        if (cc.InUpdate)
        {
            // Save is enabled when at least one selected editor allows saving; editors that don't
            // are skipped when the command runs.
            cc.IsEnabled = SaveableEditors.Count() > 0;
            return true;
        }

        foreach (Editor ed in SaveableEditors)
        {
            new FileSaveCommand().ExecuteOn(ed);
        }
        return true;
    }

    public override bool OnCommand(CommandContext cc)
    {
        // Commands not handled here fall through to the base page.
        if (cc.IsItemCommand("Activate")) return OnActivateCommand(cc);
        else if (cc.IsItemCommand("Close")) return OnCloseCommand(cc);
        else if (cc.IsItemCommand("Save")) return OnSaveCommand(cc);
        return base.OnCommand(cc);
    }
}
}
