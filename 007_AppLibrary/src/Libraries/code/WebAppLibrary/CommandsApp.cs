using BELRIDOR.FoundationLibrary;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class PaneOpenPropertiesPaneCommand : PaneOpenPaneCommand
    {
        public PaneOpenPropertiesPaneCommand()
        {
            Text = "Properties";
            Argument = PaneNames.PropertiesPaneName;
            InputGestureText = "Ctrl+W, P";
        }
    }
    
    #region Help pane
    public class HelpPaneOpenSearchPaneCommand : HelpPaneOpenPaneCommand
    {
        public HelpPaneOpenSearchPaneCommand()
        {
            InputGestureText = "Ctrl+F1, S";
            Text = "Search";
            Argument = PaneNames.HelpSearchPaneName;
        }
    }
    public class HelpPaneOpenBrowseSequencePaneCommand : HelpPaneOpenPaneCommand
    {
        public HelpPaneOpenBrowseSequencePaneCommand()
        {
            InputGestureText = "Ctrl+F1, B";
            Text = "Browse Sequence";
            Argument = PaneNames.HelpBrowseSequencePaneName;
        }
    }
    #endregion Help pane

    #region Find Replace
    public class EditSearchCommand : Command
    {
        public EditSearchCommand()
        {
            IsCheckable = true;
            Text = "Search";
            CheckedText = "Stop";
        }
    }
    public class EditFindReplaceNextCommand : Command
    {
        public EditFindReplaceNextCommand()
        {
            Text = "Replace Next";
            InputGestureText = "Shift+F3";
        }
    }
    #endregion Find Replace
}
