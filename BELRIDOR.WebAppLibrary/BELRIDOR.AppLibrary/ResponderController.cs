using System;
using BELRIDOR.FoundationLibrary;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class ResponderController : FrameworkElement, IResponderController, ICommandResponder
    {   
        #region protected
        protected ExecContext  _mExecContext;
        protected Exception _mSavedException;
        #endregion

        #region public properties
        private UIElement _mOwner;

        public System.Windows.UIElement Owner
        {
            get { return _mOwner; }
            private set { _mOwner = value; }
        }

        public IResponderController ResponderOwner
        {
            get { return Owner as IResponderController;} 
        }
        #endregion

        public ResponderController(UIElement owner)
            : base()
        {
            Owner = owner;
        }
        #region public methods
        public virtual Pane CreatePane(string name )
        {
            return null;
        }

        public virtual object GetFirstResponder()
        {
            return this;
        }

        public virtual bool OnCommand(CommandContext cc)
        {
            return false;
        }

        public virtual ExecContext ExecContext
        {
            get { return _mExecContext; }
            set { _mExecContext = value; }
        }

        public Exception LastException
        {
            get 
            {
                if (ExecContext == null)
                    return null;
                else
                    return ExecContext.LastException;
            }
            set 
            {
                if (ExecContext != null)
                    ExecContext.LastException = value;
            }
        }

        public String LastExceptionString
        {
            get
            {
                if (ExecContext == null)
                    return null;
                return ExecContext.LastExceptionString;
            }
        }

        public Exception SavedException
        {
            get { return _mSavedException; }
            set { _mSavedException = value; }
        }

        #endregion
    }
#endif
    public abstract class PaneNames
    {
        public static string OutputPaneName { get { return "OutputPane"; } }
        public static string ErrorListPaneName { get { return "ErrorListPane"; } }

        public static string FindPaneName { get { return "FindPane"; } }
        public static string FindResultsPaneName { get { return "FindResultsPane"; } }

        public static string AboutPaneName { get { return "AboutPane"; } }

        public static string StartPagePaneName { get { return "StartPagePane"; } }
        public static string ChangeHistoryPaneName { get { return "ChangeHistoryPane"; } }
        public static string PropertiesPaneName { get { return "PropertiesPane"; } }

        #region Help tool window names

        public static string HelpTocPaneName { get { return "HelpTocPane"; } }
        public static string HelpIndexPaneName { get { return "HelpIndexPane"; } }
        public static string HelpIndexResultsPaneName { get { return "HelpIndexResultsPane"; } }
        public static string HelpSearchPaneName { get { return "HelpSearchPane"; } }
        public static string HelpSearchResultsPaneName { get { return "HelpSearchResultsPane"; } }
        public static string HelpFavoritesPaneName { get { return "HelpFavoritesPane"; } }
        public static string HelpTopicPaneName { get { return "HelpTopicPane"; } }
        public static string HelpContextHelpPaneName { get { return "HelpContextPane"; } }
        public static string HelpGlossaryPaneName { get { return "HelpGlossaryPane"; } }
        public static string HelpBrowseSequencePaneName { get { return "HelpBrowseSequencePane"; } }

        #endregion
    }
}
