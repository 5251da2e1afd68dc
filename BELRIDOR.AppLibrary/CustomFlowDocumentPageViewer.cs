/*
 * A FlowDocumentPageViewer that handles hyperlink navigation itself, dispatching on the link's
 * scheme and target. It also answers the application's three zoom commands through
 * ICommandResponder, and each handler has an update pass that only sets IsEnabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using BELRIDOR.FoundationLibrary;


namespace BELRIDOR.AppLibrary
{
    public class CustomFlowDocumentPageViewer : FlowDocumentPageViewer, ICommandResponder
    {
        public bool EnableHyperlinks { get; set; }

        static CustomFlowDocumentPageViewer()
        {
        }
        public CustomFlowDocumentPageViewer()
            : base()
        {
 
            this.EnableHyperlinks = true;
            // The handler is attached to the viewer itself, so RequestNavigate events raised by
            // hyperlinks inside the shown document arrive here.
            this.AddHandler(Hyperlink.RequestNavigateEvent, new RoutedEventHandler(OnRequestNavigate));
        }



        /// <summary>
        /// The checks run in order: the bsscmd scheme runs a command, the _internal target opens
        /// the url for viewing, and _blank or a null target goes to the window's TrySendFile. Any
        /// other target leaves the event unhandled. With EnableHyperlinks false, the method returns
        /// at once without marking the event handled.
        /// </summary>
        private void OnRequestNavigate(object sender, RoutedEventArgs e)
        {
            if (!EnableHyperlinks)
                return;

            var args = (RequestNavigateEventArgs)(e);

            Url url = new Url(args.Uri);

            if (url.Scheme == "bsscmd")
            {
                // The url text without its scheme is taken as a type name for Type.GetType. Only a
                // non-abstract Command subclass with a parameterless constructor is created.
                // Otherwise the event is still marked handled, and nothing runs.
                var ctypename = url.ToNoScheme().ToString();
                var ctype = Type.GetType(ctypename);
                var ctor = (ctype != null && !ctype.IsAbstract && typeof(Command).IsAssignableFrom(ctype)) ? ctype.GetConstructor(Type.EmptyTypes) : null;
                if (ctor == null)
                {
                    e.Handled = true;
                    return;
                }
                Command command = (Command)ctor.Invoke(null);

                // The link's Target string is handed to the command as its Argument.
                command.Argument = args.Target;

                command.ExecuteOn(this);

                e.Handled = true;
                return;
            }

            if (args.Target == "_internal")
            {
                url.OpenAs = FileExtensions.OpenForViewing;
                new FileOpenThisCommand(url).ExecuteOn(this);
                e.Handled = true;
                return;



            }

            if (args.Target == "_blank" || args.Target.IsNull())
            {
                CustomWindow.FindUM(this).TrySendFile(null, new Url(args.Uri));
                e.Handled = true;
                return;

            }
        }

        #region Commands
        public virtual object GetFirstResponder()
        {
            return this;
            // Return the object to start finding command implementations.
        }


        /// <summary>
        /// Returns true only for the three zoom command types and false for any other command.
        /// </summary>
        public virtual bool OnCommand(CommandContext cc)
        {

            if (cc.Command is ViewZoomDecreaseCommand)
                return OnViewZoomDecreaseCommand(cc);
            else if (cc.Command is ViewZoomIncreaseCommand)
                return OnViewZoomIncreaseCommand(cc);
            else if (cc.Command is ViewZoomResetCommand)
                return OnViewZoomResetCommand(cc);

            return false;
        }

        protected bool OnViewZoomDecreaseCommand(CommandContext cc)
        {
            // In the update pass only the enabled state is reported; the zoom changes only on a
            // real invocation.
            if (cc.InUpdate)
            {
                cc.IsEnabled = CanDecreaseZoom;
                return true;
            }

            DecreaseZoom();

            return true;
        }
        protected bool OnViewZoomIncreaseCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = CanIncreaseZoom;
                return true;
            }

            IncreaseZoom();
            return true;
        }
        protected bool OnViewZoomResetCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // 100 is the reset level, so the reset command is disabled when the zoom is
                // already 100.
                cc.IsEnabled = !(Zoom == 100);
                return true;
            }

            Zoom = 100;
            return true;
        }

        protected bool OnOnViewFitToHeightCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = !(Zoom == 1.0);
                return true;
            }

            return true;
        }
        #endregion



    }




}
