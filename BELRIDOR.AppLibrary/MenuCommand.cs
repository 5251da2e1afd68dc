/*
 * Declares menu and toolbar command classes. Their constructors only set display text, gesture
 * text and checkable or icon options through members they inherit. These types add no behaviour
 * here, so they are told apart by type, as the viewers' OnCommand does with "is" checks.
 */
namespace BELRIDOR.AppLibrary
    {
    using BELRIDOR.FoundationLibrary;

    public class ViewCloseFolderCommand : Command
        {
        public ViewCloseFolderCommand()
            {
            Text = "Close";
            }
        }

    public class ViewPreviewModeTwoPageCommand : Command
        {
        public ViewPreviewModeTwoPageCommand()
            {
            Text = "Two Page Mode";
            // Shown per IconLabelRelationship.Icon and made checkable, so the item can display an
            // on/off state.
            this.IconLabelRelationship = IconLabelRelationship.Icon;
            this.IsCheckable = true;
            }
        }

    public class ViewToggleEnableTransitionsCommand : Command
        {
        public ViewToggleEnableTransitionsCommand()
            {
            Text = "Enable Transitions";
            }
        }

    public class PaneToggleDockableCommand : Command
        {
        public PaneToggleDockableCommand()
            {
            Text = "Dockable";
            }
        }

    public class PaneStyleSplitterVerticalCommand : PaneStyleBaseCommand
        {
        /// <summary>
        /// The base constructor is given the PaneContainerStyle this command selects.
        /// </summary>
        public PaneStyleSplitterVerticalCommand()
            : base (PaneContainerStyle.VerticalSplitter)
            {
            Text = "Vertical Splitter";
            }
        }

    public class PaneStyleSplitterAutoCommand : PaneStyleBaseCommand
        {
        public PaneStyleSplitterAutoCommand()
            : base (PaneContainerStyle.AutoSplitter)
            {
            Text = "Auto Splitter";
            }
        }

    public class MenuHelpCommand : MenuCommand
        {
        public MenuHelpCommand()
            {
            Text = "Help";
            }
        }

    public class FileOpenCommand : Command
        {
        public FileOpenCommand()
            {
            Text = "Open";
            InputGestureText = "Ctrl+O";
            }
        }

    public class EditOpenFolderInWindowsExplorerCommand : FileOpenFolderInWindowsExplorerCommand
        {
        /// <summary>
        /// Adds nothing to its base command and only gives it a separate type under the Edit menu
        /// name.
        /// </summary>
        public EditOpenFolderInWindowsExplorerCommand()
            {
            }
        }

    public class EditFindInFilesStopCommand : Command
        {
        public EditFindInFilesStopCommand()
            {
            Text = "Stop Find in Files";
            }
        }

    public class TableCellsMergeCommand : Command
        {
        public TableCellsMergeCommand()
            {
            Text = "Merge Cells";
            }
        }

    public class FormatToggleItalicCommand : Command
        {
        public FormatToggleItalicCommand()
            : base (System.Windows.Documents.EditingCommands.ToggleItalic)
            {
            IsCheckable = true;
            Text = "Italic";
            this.IconLabelRelationship = IconLabelRelationship.Icon;
            if (InputGestureText == null)
                InputGestureText = "Ctrl+I";
            }
        }

    public class FormatToggleBoldCommand : Command
        {
        public FormatToggleBoldCommand()
            : base (System.Windows.Documents.EditingCommands.ToggleBold)
            {
            IsCheckable = true;
            Text = "Bold";
            this.IconLabelRelationship = IconLabelRelationship.Icon;
            if (InputGestureText == null)
                InputGestureText = "Ctrl+B";
            }
        }
    }
