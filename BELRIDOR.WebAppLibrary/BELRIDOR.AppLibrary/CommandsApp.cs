using BELRIDOR.FoundationLibrary;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class PaneOpenPropertiesPaneCommand : PaneOpenPaneCommand
    {
        public PaneOpenPropertiesPaneCommand()
        {
            Text = "Properties";
            Argument = PaneNames.PropertiesPaneName;
            InputGestureText = "Ctrl+W, P";
        }
    }
#endif
    
    #region Help pane
#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class HelpPaneOpenSearchPaneCommand : HelpPaneOpenPaneCommand
    {
        public HelpPaneOpenSearchPaneCommand()
        {
            InputGestureText = "Ctrl+F1, S";
            Text = "Search";
            Argument = PaneNames.HelpSearchPaneName;
        }
    }
#endif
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
#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class EditSearchCommand : Command
    {
        public EditSearchCommand()
        {
            IsCheckable = true;
            Text = "Search";
            CheckedText = "Stop";
        }
    }
#endif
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
