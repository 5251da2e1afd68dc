/*
 * A FlowDocumentScrollViewer that intercepts hyperlink navigation and answers select-all and zoom
 * commands. A bsscmd link names a Command type, which is created through its parameterless
 * constructor and run on this viewer with the link target as its argument. Target "_internal"
 * opens the link for viewing through FileOpenThisCommand. "_blank" or no target sends it through
 * the object FindUM returns. Any other target leaves the event unhandled.
 */
namespace BELRIDOR.AppLibrary
    {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Navigation;

    using BELRIDOR.FoundationLibrary;

    public class CustomFlowDocumentScrollViewer : FlowDocumentScrollViewer, ICommandResponder
        {
        static CustomFlowDocumentScrollViewer()
            {
            }

        /// <summary>
        /// Gets and sets whether hyperlinks are supported.
        /// </summary>
        public bool EnableHyperlinks
            {
            get;
            set;
            }

        public CustomFlowDocumentScrollViewer()
            {
            EnableHyperlinks = true;

            // Registered on the viewer so RequestNavigate events that bubble up from any Hyperlink
            // in the document reach it.
            this.AddHandler(Hyperlink.RequestNavigateEvent, new RoutedEventHandler(OnRequestNavigate));
            }


        private void OnRequestNavigate(object sender, RoutedEventArgs e)
            {
            // When hyperlinks are disabled the event stays unhandled.
            if (!EnableHyperlinks)
                return;

            var args = (RequestNavigateEventArgs)e;
            var uri = new Url(args.Uri);

            if (uri.Scheme == "bsscmd")
                {
                // The URL without its scheme is used as the type name. Type.GetType needs an
                // assembly-qualified name for types outside this assembly and the core library.
                string cmdName = uri.ToNoScheme().ToString();

                var commandType = Type.GetType(cmdName);
                // Any name that does not resolve to a concrete Command with a public parameterless
                // constructor is ignored silently.
                if (commandType == null || commandType.IsAbstract || !typeof(Command).IsAssignableFrom(commandType) || commandType.GetConstructor(Type.EmptyTypes) == null)
                    return;

                var command = (Command)commandType.GetConstructor(Type.EmptyTypes).Invoke(null);
                // The link's Target string becomes the command's Argument.
                command.Argument = args.Target;
                command.ExecuteOn(this);

                e.Handled = true;
                }
            else if (args.Target == "_internal")
                {
                // Marks the URL to be opened for viewing before the open command runs on this
                // viewer.
                uri.OpenAs = FileExtensions.OpenForViewing;
                new FileOpenThisCommand(uri).ExecuteOn(this);
                e.Handled = true;
                }
            else if (args.Target == "_blank" || args.Target.IsNull())
                {
                CustomWindow.FindUM(this).TrySendFile(null, new Url(args.Uri));
                e.Handled = true;
                }
            }

        #region Command Response handlers
        protected bool OnEditSelectAllCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = this.Document != null;
                return true;
                }
            // Selects from the document's start to its end, so the whole content.
            this.Selection.Select(this.Document.ContentStart, this.Document.ContentEnd);
            return true;
            }

        protected bool OnViewZoomDecreaseCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = CanDecreaseZoom;
                return true;
                }
            this.DecreaseZoom();
            return true;
            }

        protected bool OnViewZoomIncreaseCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = CanIncreaseZoom;
                return true;
                }
            this.IncreaseZoom();
            return true;
            }

        protected bool OnViewZoomResetCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                // Reset is disabled at exactly 100 percent zoom.
                cc.IsEnabled = this.Zoom != 100;
                return true;
                }
            this.Zoom = 100;
            return true;
            }

        #endregion

        #region ICommandResponder Members

        public virtual object GetFirstResponder()
            {
            return this;
            }

        public virtual bool OnCommand(CommandContext cc)
            {
            // Commands other than these four return false.
            if (cc.Command is EditSelectAllCommand)
                return OnEditSelectAllCommand(cc);
            else if (cc.Command is ViewZoomDecreaseCommand)
                return OnViewZoomDecreaseCommand(cc);
            else if (cc.Command is ViewZoomIncreaseCommand)
                return OnViewZoomIncreaseCommand(cc);
            else if (cc.Command is ViewZoomResetCommand)
                return OnViewZoomResetCommand(cc);

            return false;
            }
        #endregion
        }
    }
