/*
 * Builds a docked Find and Replace pane and sends its find-next, replace and replace-all commands
 * to whichever search target is current. The static Current, CurrentTarget and
 * CurrentFindInFilesTarget properties are shared by every instance and are set from outside,
 * except that each new pane makes itself Current. FindMode decides whether the replace controls
 * are visible and whether searches go to the single-document target or to the find-in-files
 * target. Each command handler covers both the update pass (cc.InUpdate), where it sets enabled
 * state and title, and the execute pass, where it saves settings and then runs the search or
 * replace.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELRIDOR.FoundationLibrary;

#endregion

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Pane holding the search inputs; FindTextSource is built from it on each run, so the pane's
    /// current field values are the search parameters.
    /// </summary>
    public class FindTextPane : Pane
    {
        /// <summary>
        /// Static backing fields shared across all panes; the static properties below only read and
        /// write these.
        /// </summary>
        public static FindTextPane _smCurrent = null;
        public static IFindTextTarget _smCurrentTarget = null;
        public static IFindInFilesTarget _smCurrentFindInFilesTarget = null;

        public StackPanel OuterStackPanel { get; set; }
        public StackPanel TopStackPanel { get; set; }
        public StackPanel BottomStackPanel { get; set; }
        public Label FindWhatLabel { get; set; }
        public ComboBox FindWhat { get; set; }
        public StackPanel ReplaceGroup { get; set; }
        public Label ReplaceWithLabel { get; set; }
        public ComboBox ReplaceWith { get; set; }
        public Expander OptionsExpander { get; set; }
        public StackPanel Options { get; set; }
        public CheckBox MatchCaseOption { get; set; }
        public ComboBox UseOption { get; set; }
        public Button FindNextButton { get; set; }
        public StackPanel ReplaceButtonGroup { get; set; }
        public Button ReplaceButton { get; set; }
        public Button ReplaceAllButton { get; set; }
        /// <summary>
        /// Backing field for FindMode; writing it directly skips the Reconfigure call that the
        /// property setter makes.
        /// </summary>
        public FindMode _mFindMode;

        public static FindTextPane Current
        {
            get { return _smCurrent; }
            set { _smCurrent = value; }
        }

        public static IFindInFilesTarget CurrentFindInFilesTarget
        {
            get { return _smCurrentFindInFilesTarget; }
            set { _smCurrentFindInFilesTarget = value; }
        }

        public static IFindTextTarget CurrentTarget
        {
            get { return _smCurrentTarget; }
            set { _smCurrentTarget = value; }
        }

        public FindTextPane()
        {
            DesiredDock = PaneDockStyle.Right;
            Title = "Find and Replace";
            EnableToolBar = true;
            // The most recently constructed pane replaces any earlier one as Current.
            Current = this;
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        protected override void InitializeToolBar(CustomToolBar menu)
        {
            new EditFindCommand().AddTo(menu, this);
            new EditFindReplaceCommand().AddTo(menu, this);
            new EditFindInFilesCommand().AddTo(menu, this);
        }

        protected override UIElement CreateContentControl()
        {
            // OuterStackPanel holds TopStackPanel (inputs and buttons) and BottomStackPanel
            // (options); OnRenderSizeChanged later switches the outer orientation and widths.
            var panel_27 = OuterStackPanel = new StackPanel
            {
                Orientation = Orientation.Vertical
            };
            var panel_5 = TopStackPanel = new StackPanel
            {
                Margin = new Thickness(4),
                Orientation = Orientation.Vertical
            };
            panel_27.Children.Add(panel_5);
            var panel_3 = BottomStackPanel = new StackPanel
            {
                Margin = new Thickness(4),
                Orientation = Orientation.Vertical
            };
            panel_27.Children.Add(panel_3);

            var lbl_1 = FindWhatLabel = new Label
            {
                Margin = new Thickness(4, 4, 4, 4),
                Content = "Find what?"
            };
            panel_5.Children.Add(lbl_1);
            var cmb_13 = FindWhat = new ComboBox
            {
                Margin = new Thickness(4, 4, 4, 4),
                IsEditable = true,
                Name = "registry_all_FindWhat"
            };
            panel_5.Children.Add(cmb_13);
            // Starts collapsed; Reconfigure makes it visible only when FindMode is Replace.
            var panel_2 = ReplaceGroup = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Visibility = Visibility.Collapsed
            };
            panel_5.Children.Add(panel_2);
            var lbl_0 = ReplaceWithLabel = new Label
            {
                Margin = new Thickness(4, 4, 4, 4),
                Content = "Replace with?"
            };
            panel_2.Children.Add(lbl_0);
            var cmb_11 = ReplaceWith = new ComboBox
            {
                Margin = new Thickness(4, 4, 4, 4),
                IsEditable = true,
                Name = "registry_all_ReplaceWith"
            };
            panel_2.Children.Add(cmb_11);

            // Horizontal row that puts the Find Next button beside the vertical column of replace
            // buttons.
            var panel_0 = new StackPanel
            {
                Margin = new Thickness(4, 0, 0, 0),
                Orientation = Orientation.Horizontal
            };
            panel_5.Children.Add(panel_0);

            var btn_12 = FindNextButton = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Content = new EditFindNextCommand().Text,
                Margin = new Thickness(4, 4, 4, 4),
                Command = new EditFindNextCommand()
            };
            panel_0.Children.Add(btn_12);

            // Collapsed together with ReplaceGroup, so both replace buttons appear only in Replace
            // mode.
            var panel_4 = ReplaceButtonGroup = new StackPanel
            {
                Margin = new Thickness(4, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Top,
                Orientation = Orientation.Vertical,
                Visibility = Visibility.Collapsed
            };
            panel_0.Children.Add(panel_4);
            var btn_5 = ReplaceButton = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Content = new EditFindReplaceCommand().Text,
                Margin = new Thickness(4, 4, 4, 4),
                Command = new EditFindReplaceNextCommand()
            };
            // The Content taken from EditFindReplaceCommand is overwritten here with a fixed
            // label, while the button runs EditFindReplaceNextCommand.
            btn_5.Content = "Replace";
            panel_4.Children.Add(btn_5);
            var btn_4 = ReplaceAllButton = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Content = new EditFindReplaceAllCommand().Text,
                Margin = new Thickness(4, 4, 4, 4),
                Command = new EditFindReplaceAllCommand()
            };
            panel_4.Children.Add(btn_4);

            var col_6 = OptionsExpander = new Expander
            {
                Margin = new Thickness(4, 8, 4, 4),
                Header = "Options"
            };
            panel_3.Children.Add(col_6);

            var panel_1 = Options = new StackPanel
            {
                Margin = new Thickness(0, 4, 0, 0)
            };
            col_6.Content = panel_1;
            var chk_14 = MatchCaseOption = new CheckBox
            {
                Margin = new Thickness(4, 4, 4, 4),
                Content = "Match case",
                Name = "registry_false_MatchCaseOption"
            };
            panel_1.Children.Add(chk_14);

            var sk_13 = new StackPanel
            {
                Orientation = Orientation.Vertical
            };
            panel_1.Children.Add(sk_13);

            var label_0 = new Label
            {
                Margin = new Thickness(4, 4, 4, 4),
                Content = "The \"Find what text\" contains:"
            };
            sk_13.Children.Add(label_0);
            // Each item carries a FindOption value, which the FindOption property reads back
            // through the selected value; Plain Text is the default.
            var cmb_52 = UseOption = new ComboBox
            {
                Name = "registry_value_UseOption",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };


            cmb_52.AddComboBoxItem("Plain Text", FindOption.Text);
            cmb_52.AddComboBoxItem("Regular Expression", FindOption.RegularExpression);
            cmb_52.AddComboBoxItem("Wildcards", FindOption.Wildcards);
            Custom.SetDefaultValue(cmb_52, FindOption.Text);
            cmb_52.Margin = new Thickness(0);


            sk_13.Children.Add(cmb_52);


            return panel_27;
        }

        protected override void SelectPrimary1()
        {
            FindWhat.Focus();
        }

        /// <summary>
        /// Shows the replace inputs and buttons in Replace mode and collapses them in every other
        /// mode; called from the FindMode setter on each change.
        /// </summary>
        private void Reconfigure()
        {
            var visi = Visibility.Collapsed;

            if (FindMode == FindMode.Replace)
            {
                visi = Visibility.Visible;
            }

            ReplaceGroup.Visibility = visi;
            ReplaceButtonGroup.Visibility = visi;
        }

        /// <summary>
        /// Shows the note only when neither a text target nor a find-in-files target is set; if
        /// either one exists, the note is hidden.
        /// </summary>
        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();

            if (CurrentTarget == null && CurrentFindInFilesTarget == null)
            {
                NoteText = "current window doesn't support find".Paren();
                ShowNote = true;
                return;
            }

            ShowNote = false;
        }

        /// <summary>
        /// Return pressed anywhere in the pane runs Find Next; marking it handled keeps it from
        /// going any further.
        /// </summary>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                new EditFindNextCommand().ExecuteOn(this);
            }
        }

        /// <summary>
        /// Lays the two halves side by side when the pane is wide enough. For example, at width 650
        /// and height 400, 400 × 1.3 = 520, so the layout goes horizontal with each half 325 wide.
        /// At width 500 it stacks vertically, and the NaN widths return the panels to automatic
        /// sizing.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (ActualWidth > (ActualHeight * 1.3))
            {
                OuterStackPanel.Orientation = Orientation.Horizontal;
                TopStackPanel.Width = ActualWidth / 2;
                BottomStackPanel.Width = ActualWidth / 2;
            }
            else
            {
                OuterStackPanel.Orientation = Orientation.Vertical;
                TopStackPanel.Width = double.NaN;
                BottomStackPanel.Width = double.NaN;
            }
        }

        /// <summary>
        /// In the update pass it is enabled for a searchable current target outside FindInFiles
        /// mode. In the execute pass it either toggles a find-in-files run or asks CurrentTarget to
        /// find the next match.
        /// </summary>
        protected bool OnEditFindNextCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = CurrentTarget != null && CurrentTarget.IsSearchable &&
                               FindMode != FindMode.FindInFiles;

                // In FindInFiles mode this overrides the value above, so only the presence of a
                // find-in-files target matters, and the title shows whether a run is in progress.
                if (FindMode == FindMode.FindInFiles)
                {
                    cc.IsEnabled = CurrentFindInFilesTarget != null;

                    if (cc.IsEnabled)
                    {
                        if (CurrentFindInFilesTarget.IsFindingInFiles)
                        {
                            cc.NewTitle = "Stop Finding";
                        }
                        else
                        {
                            cc.NewTitle = "Find";
                        }
                    }
                }
                else
                {
                    // Outside FindInFiles mode, the title goes back to the command's own text.
                    cc.NewTitle = cc.Command.Text;
                }

                return true;
            }
            else
            {
                // Settings are saved before every search, in either mode.
                SaveSettings();
                if (FindMode == FindMode.FindInFiles)
                {
                    // While a run is active, the same button stops the run instead of starting
                    // another.
                    if (CurrentFindInFilesTarget.IsFindingInFiles)
                    {
                        CurrentFindInFilesTarget.StopFindInFiles();
                    }
                    else
                    {
                        // Looks up the results pane, opens it if it is missing, then looks it up
                        // again to get the new instance. It is cleared and brought forward before
                        // the run begins so that results go into an empty, visible pane.
                        var findPane = RootPane.FindPane<FindResultsPane>();

                        if (findPane == null)
                        {
                            new PaneOpenFindResultsPaneCommand().ExecuteOn(this);
                        }

                        findPane = RootPane.FindPane<FindResultsPane>();
                        findPane.Clear();
                        findPane.BringToFrontAndFocus();
                        CurrentFindInFilesTarget.BeginFindInFiles(new FindTextSource(this));
                    }
                }
                else
                {
                    CurrentTarget.FindText(new FindTextSource(this));
                }

                return true;
            }
        }

        /// <summary>
        /// Enabled only for a searchable target that is not read-only, outside FindInFiles mode;
        /// replacing has no find-in-files path.
        /// </summary>
        protected bool OnEditFindReplaceAllCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = CurrentTarget != null &&
                               !CurrentTarget.IsReadOnly && CurrentTarget.IsSearchable
                               && FindMode != FindMode.FindInFiles;

                return true;
            }
            else
            {
                SaveSettings();
                CurrentTarget.ReplaceAllText(new FindTextSource(this));
                return true;
            }
        }

        /// <summary>
        /// Same enabling rule as replace-all; execution saves settings and asks the target to
        /// replace the current match.
        /// </summary>
        protected bool OnEditFindReplaceNextCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = CurrentTarget != null &&
                               !CurrentTarget.IsReadOnly && CurrentTarget.IsSearchable
                               && FindMode != FindMode.FindInFiles;

                return true;
            }
            else
            {
                SaveSettings();
                CurrentTarget.ReplaceText(new FindTextSource(this));
                return true;
            }
        }

        public override object GetFirstResponder()
        {
            return this;
        }

        /// <summary>
        /// Dispatches by command type to the three handlers; any other command falls through to the
        /// base pane.
        /// </summary>
        public override bool OnCommand(CommandContext cc)
        {
            if (cc.Command is EditFindNextCommand)
            {
                return OnEditFindNextCommand(cc);
            }
            if (cc.Command is EditFindReplaceNextCommand)
            {
                return OnEditFindReplaceNextCommand(cc);
            }
            if (cc.Command is EditFindReplaceAllCommand)
            {
                return OnEditFindReplaceAllCommand(cc);
            }

            return base.OnCommand(cc);
        }

        public bool FindMatchCase
        {
            // An indeterminate (null) check state counts as not matching case.
            get { return MatchCaseOption.IsChecked ?? false; }
        }

        /// <summary>
        /// The setter calls Reconfigure only when the value actually changes, so assigning the
        /// current mode does not touch visibility.
        /// </summary>
        public FindMode FindMode
        {
            get { return _mFindMode; }
            set
            {
                if (_mFindMode != value)
                {
                    _mFindMode = value;
                    Reconfigure();
                }
            }
        }

        public FindOption FindOption
        {
            // Returns default(FindOption) if the selected value is missing or is not a FindOption.
            get { return UseOption.GetSelectedItem<FindOption>(); }
        }

        public string FindReplaceText
        {
            // Reads and writes the editable text of the combo box, not a selected item.
            get { return ReplaceWith.Text; }
            set { ReplaceWith.Text = value; }
        }

        public string FindText
        {
            get { return FindWhat.Text; }
            set { FindWhat.Text = value; }
        }
    }
}
