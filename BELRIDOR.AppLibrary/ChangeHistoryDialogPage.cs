/*
 * Lists the active editor's undo or redo stack in a three-column grid, choosing the stack by the
 * mode passed to the constructor. CheckRefreshStatus rebinds the grid only when the active editor
 * changes, shows the empty note when there is nothing to list, and selects the first row if none
 * is selected. When the user picks a row, the selection is widened to run from the top row down to
 * that row.
 */
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class ChangeHistoryDialogPage : DialogPage<DataGridView>
		{
		private Mode DisplayMode { get; set; }
		private Editor ActiveEditor { get; set; }

		public ChangeHistoryDialogPage(Mode mode)
			{
			ContentMargin = 0;
			DisplayMode = mode;
			Content.AddColumn("Name", "Change");
			Content.AddColumn("NewUIValue", "New Value");
			Content.AddColumn("OldUIValue", "Old Value");
			Content.BorderThickness = new Thickness(0.0);
			Content.SelectionChanged += new SelectionChangedEventHandler(Content_SelectionChanged);
			}
		protected override void EndInitializeComponent1()
			{
			base.EndInitializeComponent1();

			if (DisplayMode == Mode.Undo)
				{
				Title = "Undo";
				NoteText = "There is nothing to undo".Paren();
				}
			else
				{
				Title = "Redo";
				NoteText = "There is nothing to redo".Paren();
				}
			ShowNote = true;
			}

		private void Content_SelectionChanged(object sender, SelectionChangedEventArgs e)
			{
			// SelectionChanged fires again while the selection is rebuilt below, so the
			// WithinLoading counter stops the handler from re-entering itself.
			if (WithinLoading > 0) return;
			WithinLoading++;
			var i = Content.SelectedIndex;
			// Clicking row 2 first clears the selection, then adds rows 0, 1 and 2, so the picked
			// entry and every entry above it end up selected.
			Content.SelectedIndex = -1;
			for (var h = 0; h <= i; h++)
				{
				Content.SelectedItems.Add(Content.Items[h]);
				}
			WithinLoading--;
			}

		protected override void CheckRefreshStatus()
			{
			base.CheckRefreshStatus();
			if (Editor.ActiveEditor != ActiveEditor)
				{
				ActiveEditor = Editor.ActiveEditor;
				if (DisplayMode == Mode.Undo)
					{
					if (ActiveEditor == null)
						{
						Content.ItemsSource = null;
						}
					else
						{
						Content.ItemsSource = ActiveEditor.OperationManager.UndoStack;
						}
					}
				else
					{
					if (ActiveEditor == null)
						{
						Content.ItemsSource = null;
						}
					else
						{
						Content.ItemsSource = ActiveEditor.OperationManager.RedoStack;
						}
					}
				}
			// The note stays visible both when no editor is active (null source) and when the
			// bound stack is empty.
			ShowNote = (Content.ItemsSource == null) || (Content.Items.Count == 0);
			if ((Content.Items.Count > 0) && (Content.SelectedIndex == -1))
				{
				Content.SelectedIndex = 0;
				}
			}

		public enum Mode
			{
			Undo = 0,
			Redo
			}

		}
	}
