/*
 * A "Close Windows" dialog page that fills its table with one row per pane, sorted by title. Panes
 * with unsaved changes are shown in bold dark green. Each row keeps its pane in Tag, so a selected
 * row can be mapped back to the pane it stands for.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
// Linq

namespace BELRIDOR.AppLibrary
{
public class CloseWindowsDialogPage : DialogPage<CloseWindowsPageContent>
{
	public CloseWindowsDialogPage()
	{
		Title = "Close Windows";
		InitializeComponent();
	}

	protected override void InitializeComponent1()
	{
		base.InitializeComponent1();
	}

	public void LoadList(IEnumerable<Pane> panes)
	{
		var sortp = panes.OrderBy(p => p.Title);
		// The path column is an empty string when the pane has no current URL.
		var selected = sortp.Select(pane => new WindowListItem<string, string, Pane>(pane.CurrentUrl != null ? pane.CurrentUrl.ToFileSystemPath() : "", pane.ComputeTitle(), pane));
		foreach(var item in selected)
		{
			var row = Content.Table.AddRow();
			row.Content = item;
			row.Tag = item.Pane;
			if(item.Pane.HasChangesToSave())
			{
				row.FontWeight = FontWeights.Bold;
				row.Foreground = System.Windows.Media.Brushes.DarkGreen;
			}
		}
	}

	#region Command Routing

	public override bool OnCommand(CommandContext cc) 
	{ return base.OnCommand(cc); }

	#endregion // Command Routing
}
}
