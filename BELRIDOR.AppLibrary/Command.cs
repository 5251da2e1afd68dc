/*
 * Extends RoutedUICommand with lazily loaded images, generated toolbar and menu controls, and
 * routing of execute and can-execute requests through a chain of ICommandResponder objects.
 * Register adds CommandBindings whose handlers, OnExecute and OnCanExecute, build a CommandContext
 * and pass it to OnCommand. OnCommand walks responders up the visual tree from the focused element
 * and falls back to Application.Current. Execution runs in two phases: an update pass with
 * InUpdate set finds the handler and the enabled state, then a second pass sends the real request
 * to that handler. UpdateItemStatus copies the resulting enabled, checked, visible and text state
 * into the controls that AddTo or InitControl created. Static state shared by all commands
 * includes the InUpdate counter, LastCommandContext, the per-type cache of base-class commands and
 * the RequerySuggested handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Reflection;
using System.Windows.Resources;
using System.IO;
using System.Windows.Ink;
using System.Xaml;
using BELRIDOR.FoundationLibrary;


namespace BELRIDOR.AppLibrary
{
   public class Command : RoutedUICommand
      {
      /// <summary>
      /// Each image source is paired with a flag that records that the lookup was attempted, so a
      /// missing file is searched for only once and later reads return null at once.
      /// </summary>
      private ImageSource _mIconSource;
      private bool _mIconSourceChecked;
      private ImageSource _mImageSource;
      private bool _mImageSourceChecked;
      private ImageSource _mCheckedImageSource;
      private bool _mCheckedImageSourceChecked;
      private ImageSource _mDisabledImageSource;
      private bool _mDisabledImageSourceChecked;
      /// <summary>
      /// Holds the RequerySuggested delegate that OnCanExecute subscribes on its first call.
      /// CommandManager.RequerySuggested keeps only weak references to its handlers, so this static
      /// field is what keeps the delegate alive.
      /// </summary>
      private static EventHandler smRequerySuggested;

      #region EXTERNAL PROPERTIES
      /// <summary>
      /// Image created by GetImage in AddTo or InitControl; UpdateItemStatus switches its Source
      /// between the normal, checked and disabled images.
      /// </summary>
      public Image ImageControl { get; set; }

      /// <summary>
      /// Looks for a bmp named after the runtime type plus "_Checked" in ImagesFolder; for a class
      /// named FooCommand the name is "FooCommand_Checked".
      /// </summary>
      public System.Windows.Media.ImageSource CheckedImageSource {
         get {
            if (_mCheckedImageSource != null) return _mCheckedImageSource;
            if (_mCheckedImageSourceChecked) return null;
            _mCheckedImageSourceChecked = true;
            var source = GetType().Name + "_Checked";
            var url = ImagesFolder.AddFile(source, "bmp");
            if (url.DoesFileExist()) {
               _mCheckedImageSource = ImageLoader.Default.GetTransparentSource(url);
               // If the file exists but the loader returns null, control goes straight to the
               // final return, and no base-type search is made.
               if (_mCheckedImageSource != null) return _mCheckedImageSource;
               }
            else if (EnableImageInheritance) {
               Type currentType;
               Command command;
               // Walks up the base types and stops on reaching Command itself or a type that Is
               // does not report as a Command. Abstract types are skipped because they cannot be
               // constructed.
               for (currentType = GetType().BaseType; (currentType != null) && ((currentType != typeof(Command)) && currentType.Is(typeof(Command))); currentType = currentType.BaseType) {
                  if (currentType.IsAbstract) continue;
                  // Base instances are built once per type through a parameterless constructor and
                  // shared by all commands. A type without such a constructor leaves command null
                  // and is skipped, and the reflection is tried again on a later lookup.
                  if (!_smCachedCommands.TryGetValue(currentType, out command)) {
                     var constructor = currentType.GetConstructor(Type.EmptyTypes);
                     if (constructor != null) {
                        command = (Command)constructor.Invoke(null);
                        _smCachedCommands[currentType] = command; 
                        }
                     }

                  if (command != null) {
                     // Reading the base instance's property repeats its own file lookup and
                     // inheritance walk, so the search can reach further ancestors. The first
                     // non-null image ends the loop.
                     _mCheckedImageSource = command.CheckedImageSource;
                     if (_mCheckedImageSource != null) break;
                     }
                  }
               }

            return _mCheckedImageSource;
            }
         set { _mCheckedImageSource = value; }
         }

      /// <summary>
      /// Derived once from ImageSource through GetDisabledSource. If ImageSource is null on the
      /// first read, this stays null even when ImageSource is set later, because the checked flag
      /// is already true.
      /// </summary>
      public System.Windows.Media.ImageSource DisabledImageSource {
         get {
            if (_mDisabledImageSource != null) return _mDisabledImageSource;
            if (_mDisabledImageSourceChecked) return null;
            _mDisabledImageSourceChecked = true;
            if (ImageSource != null) {
               _mDisabledImageSource = ImageLoader.Default.GetDisabledSource(ImageSource);
               }

            return _mDisabledImageSource;
            }
         set { _mDisabledImageSource = value; }
         }

      /// <summary>
      /// Gets/Sets the image to appear next to the command when it appears on a ribon
      /// </summary>
      public ImageSource IconSource {
         // Uses an ico file named after the runtime type, with no base-type inheritance, unlike
         // ImageSource and CheckedImageSource.
         get {
            if (_mIconSource != null) return _mIconSource;
            if (_mIconSourceChecked) return null;
            _mIconSourceChecked = true;
            var url = ImagesFolder.AddFile(GetType().Name, "ico");
            if (url.DoesFileExist()) {
               _mIconSource = ImageLoader.Default.GetSource(url);
               }

            return _mIconSource;
            }

         set { _mIconSource = value; }
         }

      public IUrl ImagesFolder {
         get {
            // Recomputed on every read from TypeFolder, so it always follows the assembly of the
            // runtime type, not of Command.
            return TypeFolder.AddFolder("Commands/Images/");
            }
         }

      /// <summary>
      /// Gets/Sets image to appear next to the command when it appears on a menu
      /// </summary>
      public ImageSource ImageSource {
         // Unless ImageSource was set directly, looks for a bmp named after the runtime type, then
         // tries base command types while EnableImageInheritance is on.
         get {
            if (_mImageSource != null) return _mImageSource;
            if (_mImageSourceChecked) return null;
            _mImageSourceChecked = true;
            var url = ImagesFolder.AddFile(GetType().Name, "bmp");
            if (url.DoesFileExist()) {
               _mImageSource = ImageLoader.Default.GetTransparentSource(url);
               }
            else if (EnableImageInheritance) {
               Type currentType;
               Command command;
               for (currentType = GetType().BaseType; (currentType != null) && ((currentType != typeof(Command)) && currentType.Is(typeof(Command))); currentType = currentType.BaseType) {
                  if (currentType.IsAbstract)continue;
                  if (!_smCachedCommands.TryGetValue(currentType, out command)) {
                     var constructor = currentType.GetConstructor(Type.EmptyTypes);
                     if (constructor != null) {
                        command = (Command) constructor.Invoke(null);
                        _smCachedCommands[currentType] = command;
                        }
                     }

                  if (command != null) {
                     _mImageSource = command.ImageSource;
                     if (_mImageSource != null) break;
                     }
                  }
               }

            return _mImageSource;
            }
         set { _mImageSource = value; }
         }

      /// <summary>
      /// Gets embedded folder named after the assembly module in which the command is defined
      /// </summary>
      public IUrl TypeFolder {
         get {
            // Uses the manifest module file name without its extension; for a module "Foo.dll" the
            // url text becomes "embedded:Foo".
            var name = GetType().Assembly.ManifestModule.Name;
            name = Path.GetFileNameWithoutExtension(name);
            var url = new Url("embedded:{0}".Fmt(name));
            return url;
            }
         }

      /// <summary>
      /// Requires Control to be a Selector, since ItemsSelector is only a cast of Control. Selects
      /// and returns the first item whose CustomCommand.Argument matches arg by EqualStringValue,
      /// or returns null when no item matches.
      /// </summary>
      public object SelectItemWithArgument(string arg) {
         foreach (var x in ItemsSelector.Items)
            {
            var t = x as IResponderCommandSource;
            if (t != null && Value.EqualStringValue(t.CustomCommand.Argument, arg)) {
               ItemsSelector.SelectedItem = x;
               return t;
               }
            }

         return null;
         }
      /// <summary>
      /// Raised by OnUpdate before each update pass and lowered in its finally block, so it is
      /// nonzero while any update pass is running, nested ones included.
      /// </summary>
      public static int InUpdate {get;set;}

      /// <summary>
      /// Command owner control
      /// </summary>
      public UIElement Owner { get; set; }

      /// <summary>
      /// Gets control hosting command
      /// </summary>
      public UIElement Control { get; set; }

      /// <summary>
      /// Gets control displaying command text
      /// </summary>
      public UIElement TextControl { get; set; }

      /// <summary>
      /// Gets control displaying command icon
      /// </summary>
      public UIElement IconControl { get; set; }

      /// <summary>
      /// Gets progressbar control displaying command icon
      /// </summary>
      public CustomProgressBar ProgressControl { get; set; }

      /// <summary>
      /// Command timer
      /// </summary>
      public DispatcherTimer Timer { get; set; }

      /// <summary>
      /// Gets/Sets interval on which OnTimerTick marked as overrideable is called
      /// </summary>
      public TimeSpan? TimerInterval { get; set; }

      /// <summary>
      /// Number of times Timer has been signalled since start
      /// </summary>
      public int TimerTickCount { get; set; }

      public Array Controls { get; set; }

      /// <summary>
      /// Gets parent control on which command is being displayed
      /// </summary>
      public ItemsControl ParentControl { get; set; }

      /// <summary>
      /// Gets/Sets items conrol used by this command
      /// </summary>
      public ItemsControl ItemsControl { get; set; }

      public int ChangeCount { get; set; }


      /// <summary>
      /// Gets/Sets flag indicating command control is visible
      /// </summary>
      public bool IsVisible { get; set; }

      /// <summary>
      /// Set by UpdateItemStatus when an update reports the command invisible. OnCanExecute uses it
      /// to tell a control hidden by an update apart from one whose owner is merely not shown.
      /// </summary>
      private bool WasHidden { get; set; }

      /// <summary>
      /// Text when combining with the argument
      /// </summary>
      public string TextWithArgument { get; set; }

      /// <summary>
      /// Alternate operatio  name if different than Text
      /// </summary>
      public string DefaultOperationName { get; set; }

      /// <summary>
      /// Gets/Sets operation name which replaces Text in error reporting
      /// </summary>
      public string DefaultDialogTitle { get; set; }

      /// <summary>
      /// Gets/Sets flag indicating if command should be considered disable

      /// </summary>
      public bool DefaultIsEnabled { get; set; }

      /// <summary>
      /// Gets/Sets text to appear on tool bar for the item
      /// </summary>
      public string ToolBarText { get; set; }

      /// <summary>
      /// Copied onto every control that AddTo creates; the IUrl constructor fills it from the url.
      /// </summary>
      public object ToolTip { get; set; }

      /// <summary>
      /// Gets/Sets tooltip string to use to lookup ToolTip
      /// </summary>
      public string ToolTipId { get; set; }

      /// <summary>
      /// Gets/Sets argument which is passed to Execute when command is announced
      /// </summary>
      public object Argument { get; set; }

      /// <summary>
      /// Gets/Sets argument which is passed to Execute when command is announced
      /// </summary>
      public object Argument2 { get; set; }

      /// <summary>
      /// Gets/Sets general modifier
      /// </summary>
      public string Modifier { get; set; }

      /// <summary>
      /// Gets/sets text to appear on command when it is in checked state.
      /// if not set then Text is used
      /// </summary>
      public string CheckedText { get; set; }

      /// <summary>
      /// Gets/Sets text description of input gesture
      /// </summary>
      public string InputGestureText { get; set; }

      /// <summary>
      /// Flag indicating command can be checked
      /// </summary>
      public bool IsCheckable { get; set; }

      /// <summary>
      /// Flag indictaing commadn's text is dynamic wituation during the update proccess
      /// </summary>
      public bool HasDynamicText { get; set; }

      /// <summary>
      /// Gets/Sets flag indicating when set that command should use splitbutton UI
      /// </summary>
      public bool EnableDropDownIcon { get; set; }

      /// <summary>
      /// Gets/Sets flag indicator command should enable wait cursor
      /// </summary>
      public bool EnableWaitCursor { get; set; }

      /// <summary>
      /// Flag indicator command should make use of imae defined in a base command
      /// </summary>
      public bool EnableImageInheritance { get; set; }

      /// <summary>
      /// Gets/Sets control type
      /// </summary>
      public CommandControlType ControlType { get; set; }

      /// <summary>
      /// Gets/Sets relationship between label ad icon
      /// </summary>
      public IconLabelRelationship IconLabelRelationship { get; set; }

      /// <summary>
      /// Gets/Sets font weight
      /// </summary>
      public FontWeight? FontWeight { get; set; }

      /// <summary>
      /// Gets/Sets foreground brush
      /// </summary>
      public Brush Foreground { get; set; } 

      /// <summary>
      /// Gets/Sets width
      /// </summary>
      public double? Width { get; set; }

      /// <summary>
      /// Gets or sets the height.
      /// </summary>
      /// <value>The height.</value>
      public double? Height { get; set; }
      #endregion

      #region HELPER PROPERTIES
      /// <summary>
      /// Gets/Sets System command
      /// </summary>
      public RoutedUICommand SystemCommand { get; set; }

      /// <summary>
      /// Gets custom menu item associated with comman
      /// </summary>
      public CustomMenuItem CustomMenuItem {

         get {
            return Control as CustomMenuItem;
            }
         }

      public System.Windows.Controls.Primitives.Selector ItemsSelector {
         get {
            return Control as System.Windows.Controls.Primitives.Selector;
            }
         }

      /// <summary>
      /// Title to use if an operation is put up as a dialog
      /// </summary>
      public string DialogTitle {
         // Falls back to Text with RemoveEllipses applied when DefaultDialogTitle is null.
         get { return DefaultDialogTitle ?? Text.RemoveEllipses(); }
         }

      /// <summary>
      /// Gets/Sets operation name which replaces Text in error reporting
      /// </summary>
      public string OperationName {
         get { return DefaultOperationName ?? Text.RemoveEllipses(); }
         }

      /// <summary>
      /// Gets Argument as string
      /// </summary>
      public string StringArgument {
         get { return Argument as string; }
         }

      /// <summary>
      /// Gets Argument as URL
      /// </summary>
      public IUrl UrlArgument {
         get { return Argument as IUrl; }
         }
      #endregion

      #region CONSTRUCTION
      /// <summary>
      /// Constructor
      /// </summary>
      public Command() {
         // Every constructor chains here, so commands start visible and with image inheritance
         // turned on.
         IsVisible = true;
         EnableImageInheritance = true;
         }

      public Command(RoutedUICommand system, bool isSystem) : this() {
         SystemCommand = system;
         // Assumes the system command has at least one input gesture and that the first one is a
         // KeyGesture; otherwise the index or the cast throws.
         InputGestureText = ((KeyGesture)system.InputGestures[0]).DisplayString;
         }

      public Command(object a) : this(a, false) { }

      /// <summary>
      /// A RoutedUICommand becomes SystemCommand and returns early, so it is never stored as
      /// Argument. Any other value, an IUrl included, becomes Argument.
      /// </summary>
      public Command(object a, bool autoGetUrlImage) : this() {
         if (a is RoutedUICommand) {
            var r = a as RoutedUICommand;
            SystemCommand = r;
            if (r.InputGestures.Count > 0)
               InputGestureText = ((KeyGesture)r.InputGestures[0]).DisplayString;
            return;
            }
         else if (a is IUrl) {
            if (autoGetUrlImage) {
               var u = a as IUrl;
               // Assigning ImageSource here means the lazy file lookup in the getter never runs
               // for this instance.
               ImageSource = ImageLoader.Default.GetSmallImageSourceForExtension(u);
               ToolTip = u.ToUIString();
               }
            }

         Argument = a;
         }

      /// <summary>
      /// Hook called last by AddTo and InitPrecreatedControl, after the control, owner and bindings
      /// are in place.
      /// </summary>
      protected virtual void InitializeComponent() {
         }
      #endregion


      /// <summary>
      /// Context of the most recent executed command. Contexts for MiscCopyCommandLinkCommand never
      /// replace it.
      /// </summary>
      public static CommandContext LastCommandContext { get; set; }

      public static void ForceUpdate() {
         // Makes WPF raise RequerySuggested, which re-queries CanExecute and reaches OnCanExecute
         // for bound commands.
         CommandManager.InvalidateRequerySuggested();
         }

      public void ExecuteDelayedOn(FrameworkElement el) {
         // Defers the run through el.DelayAction instead of executing at once;
         // OnDoubleClickEditPropertisHandler relies on this.
         el.DelayAction(() => ExecuteOn(el));
         } 

      /// <summary>
      /// Reports through the UM of the CustomWindow that contains the source element. With no such
      /// window, an Office add-in reports through a new UserMessenger. In every other case,
      /// including a null source or no CustomApplication, the exception is thrown again.
      /// </summary>
      private static void HandleException(CommandContext cc, Exception ex) {
         if (cc.OriginalDependencyObject != null && CustomApplication.Current != null) {
            var win = Window.GetWindow(cc.OriginalDependencyObject) as CustomWindow;
            if (win != null) {
               win.UM.ReportOpenableException("command {0}".Fmt(cc.OperationName.Quote()),
                  ex, cc);
               return;
               }
            else if (GlobalVariables.ApplicationType == ApplicationType.OfficeAddIn) {
               var um = new UserMessenger(null);
               um.ReportOpenableException("command {0}".Fmt(cc.OperationName.Quote()), ex, cc);
               return;
               }
            }

         throw ex;
         }

      public bool ExecuteOn(DependencyObject el) {
         return ExecuteOn(el, false);
         }

      public bool ExecuteUserCommand(DependencyObject el) {
         return ExecuteOn(el, true);
         }

      /// <summary>
      /// Runs the same two phases as OnExecute but without routed events, returning false when the
      /// command is disabled or fails, and otherwise true unless the context was aborted.
      /// </summary>
      public bool ExecuteOn(DependencyObject el, bool userCommand) {
         // In an Office add-in a null element is replaced by a new Pane, so the responder search
         // has a starting point.
         if (el == null && GlobalVariables.ApplicationType == ApplicationType.OfficeAddIn) el = new Pane(); // give us something to work with.
         var cc = new CommandContext {
            OriginalSource = el,
            OriginalResponder = Command.FindCommandResponder(el),
            ICommand = this,
            Parameter = Argument,
            InNonUICall = !userCommand
            };
         // Owner is taken from the first element the command is executed on and is not replaced
         // afterwards.
         if (Owner == null) Owner = el as UIElement;
         try {
            // First pass: asks the responders whether the command is enabled and records the
            // handler in cc.Handler.
            cc.InUpdate = true;
            OnCommand(cc);
            if (!cc.IsEnabled) {
               return false;
               }

            cc.InUpdate = false;
            if (cc.Handler == Application.Current) {
               Application.Current.OnCommand(cc);
               }
            else if (cc.Handler == null) {
               // When no responder claimed the command, OnCommand runs again in execute mode. This
               // path also runs a MiscItemCommand Action, because that branch returns true without
               // setting Handler.
               OnCommand(cc);
               }
            else {
               cc.ResponderHandler.OnCommand(cc);
               }
            cc.EndTime = DateTime.Now;
            // Only user commands are recorded by ApplicationTracker.
            if (userCommand)
               ApplicationTracker.Default.TrackCommand(cc);
            if (cc.Command is MiscCopyCommandLinkCommand) {
               }
            else {
               LastCommandContext = cc;
               }

            OnReturn(cc);
            }

         catch (Exception ex) {
            HandleException(cc, ex);
            return false;
            }

         return !cc.IsAborted;
         }

      /// <summary>
      /// Executed when a commands event is fired
      /// This determines type of command and where to send it
      /// </summary>
      public static void OnExecute(object sender, ExecutedRoutedEventArgs e) {
         var cc = new CommandContext {
            ExcuteEventArgs = e,
            OriginalSource = e.OriginalSource,
            OriginalResponder = Command.FindResponder(e.Command, e.OriginalSource as DependencyObject),
            ICommand = e.Command,
            Parameter = e.Parameter
            };
         try {
            cc.InUpdate = true;
            OnCommand(cc);
            if (cc.IsEnabled) {
               cc.InUpdate = false;
               if (cc.SystemHandler != null) {
                  cc.Command.SystemCommand.Execute(cc.Command.Argument, cc.SystemHandler);
                  cc.EndTime = DateTime.Now;
                  ApplicationTracker.Default.TrackCommand(cc);
                  e.Handled = true;
                  }
               else if (cc.Handler != null) {
                  // Saves the previous Mouse.OverrideCursor, so the finally block restores
                  // whatever was active before, not just the default cursor.
                  var cursor = (Cursor)null;
                  if (cc.Command != null && cc.Command.EnableWaitCursor) {
                     cursor = Mouse.OverrideCursor;
                     Mouse.OverrideCursor = Cursors.Wait;
                     }
                  try {
                     var b = false;
                     if (cc.Handler == Application.Current) {
                        b = Application.Current.OnCommand(cc);
                        }
                     else {
                        b = cc.ResponderHandler.OnCommand(cc);
                        }
                     if (b) {
                        cc.EndTime = DateTime.Now;
                        ApplicationTracker.Default.TrackCommand(cc);
                        if (cc.Command is MiscCopyCommandLinkCommand) {
                           }
                        else {
                           LastCommandContext = cc;
                           }
                        }
                     e.Handled = b;
                     }
                  finally {
                     if (cc.Command != null && cc.Command.EnableWaitCursor) Mouse.OverrideCursor = cursor;
                     }
                  }
               }

            // Runs even when the command turned out disabled, so a ReturnHandler is always
            // notified.
            OnReturn(cc);
            // On a return from a command 
            // ensure that the pane will get active so the main menu will point at it.
            var p = cc.ResponderHandler as Pane;
            if (p != null) {
               if (!p.IsKeyboardFocusWithin) {
                  p.SelectPrimary();
                  }
               }
            }
         catch (Exception ex_) {
            HandleException(cc, ex_);
            }
         }

      public static ICommandResponder FindCommandResponder(DependencyObject c) {
         // Starts at c itself and climbs through GetSafeVisualParent, so c is returned when it is
         // a responder. A null c gives null.
         for (var d = c; d != null; d = d.GetSafeVisualParent()) {
            if (d is ICommandResponder) {
               return d as ICommandResponder;
               }
            }

         return null;

         }

      protected static ICommandResponder FindResponder(ICommand c, DependencyObject d) {
         var cmd = c as Command;
         // An Owner that is a responder takes precedence over the element that raised the event.
         if (cmd != null && cmd.Owner is ICommandResponder) {
            return cmd.Owner as ICommandResponder;
            }
         ICommandResponder r = null;
         r = FindCommandResponder(d);
         return r;
         }


      /// <summary>
      /// Called when a command should be checked as a result of a menu popping up
      /// </summary>
      public static void OnCanExecute(object sender, CanExecuteRoutedEventArgs e) {
         if (smRequerySuggested == null) {
            smRequerySuggested = CommandManager_RequerySuggested;
            CommandManager.RequerySuggested += smRequerySuggested;
            }

         var cmd = e.Command as Command;
         var request = e.OriginalSource as DependencyObject;
         var win = Window.GetWindow(request) as CustomWindow;
         // Only the first owned window is checked; when it is a modal CustomWindow, this request
         // is left unanswered.
         if (win != null && win.OwnedWindows.Count > 0 && ((CustomWindow)win.OwnedWindows[0]).IsModal) return; // dismiss this request; its for a background window
         if (e.Command is Command) {
            // Reports enabled without asking any responder when the owner is not shown and no
            // update hid the control. WasHidden ensures that controls hidden by an update still
            // get re-queried.
            if (cmd.Owner != null && !cmd.Owner.IsVisible && !cmd.WasHidden) {
               e.CanExecute = true;
               e.Handled = true;
               return; ;
               }
            var cm = cmd.ParentControl as ContextMenu;
            // Items of a closed context menu are likewise reported enabled without a query.
            if (cm != null && !cm.IsOpen ) {
               e.CanExecute = true;
               e.Handled = true;
               return; ;
               }
            }

         var cc = new CommandContext();
         cc.InUpdate = true;
         cc.IsOpening = false;
         cc.UpdateEventArgs = e;
         cc.OriginalSource = e.OriginalSource;
         cc.OriginalResponder = FindResponder(e.Command, e.OriginalSource as DependencyObject);
         cc.ICommand = e.Command;
         cc.Parameter = e.Parameter;
         // Now see if the command has an implementation
         var b = OnUpdate(cc);
         // Handled means a responder answered; otherwise the request keeps routing while
         // CanExecute still carries the fallback state from OnUpdate1.
         e.Handled = b;
         e.CanExecute = cc.IsEnabled;
         }
     
      /// <summary>
      /// Re-checks every visible Pane in every application window. Without an Application object it
      /// checks only the panes under the top window of UserMessenger.ModalStack, and does nothing
      /// when that stack is empty.
      /// </summary>
      private static void CommandManager_RequerySuggested(object sender, EventArgs e){
         if (Application.Current == null) {
            
            if (UserMessenger.ModalStack.Count > 0 && UserMessenger.ModalStack.Peek() != null) {
               foreach (var pane in UserMessenger.ModalStack.Peek().EnumerateVisualDecendents<Pane>()) {
                  if (pane.IsVisible)
                     pane.CheckPaneRefreshStatus();
                  }
               }
            return;
            }
         foreach (Window win in Application.Current.Windows) {
            foreach (var pane in win.EnumerateVisualDecendents<Pane>()) {
               if (pane.IsVisible)
                  pane.CheckPaneRefreshStatus();
               }
            }
         }

      /// <summary>
      /// Builds an update context for one command; OnItemOpening passes isOpening true when a
      /// drop-down or context menu opens.
      /// </summary>
      public static bool OnUpdate(UIElement source, Command command, bool isOpening ) {
         var cc = new CommandContext() {
            InUpdate = true,
            IsOpening = isOpening,
            OriginalSource = source,
            OriginalResponder = Command.FindResponder(command, source),
            ICommand = command,
            Parameter = command.Argument
            };
         var b = OnUpdate(cc);
         return b;
         }

      public static bool OnUpdate(CommandContext cc) {
         try {
            Command.InUpdate++;
            return OnUpdate1(cc);
            }
         finally {
            Command.InUpdate--;
            }
         }
      /// <summary>
      /// When no responder handled the request, the enabled state falls back to DefaultIsEnabled,
      /// which is false unless set. A MenuCommand whose ItemsControl has no items is always
      /// disabled. The result is then pushed into the command's controls.
      /// </summary>
      public static bool OnUpdate1(CommandContext cc) {

         var handled = Command.OnCommand(cc);
         if (cc.Command != null) {
            if (!handled) cc.IsEnabled = cc.Command.DefaultIsEnabled;
            if (cc.Command is MenuCommand && cc.Command.ItemsControl != null && cc.Command.ItemsControl.Items.Count == 0) cc.IsEnabled = false;
            cc.Command.UpdateItemStatus(cc);
            }
         return handled;
         }

      /// <summary>
      /// Announces a command to an element with the desired target
      /// </summary>
      /// <param name="cc">command context</param>
      /// <returns></returns>
      internal static bool OnCommand(CommandContext cc) {
         // A MiscItemCommand with an Action bypasses the responder chain: it is always enabled,
         // and executing it just runs the Action.
         if (cc.Command is MiscItemCommand && (cc.Command as MiscItemCommand).Action != null) {
            if (cc.InUpdate) {
               cc.IsEnabled = true;
               return true;
               }
            (cc.Command as MiscItemCommand).Action();
            return true;
            }
         var r = cc.OriginalResponder;
         var b = false;
         DependencyObject dt = null;

         if (r != null) {
            dt = (DependencyObject)r.GetFirstResponder();
            }

         // Without an original responder that yields a first responder, the search ends here, and
         // Application.Current is not asked either.
         if (dt == null) {
            return false;
            }

         var d11 = dt;
         var isScope11 = FocusManager.GetIsFocusScope(d11);
         // The search starts from the element focused within the first responder's focus scope, or
         // from the first responder itself when nothing there has focus.
         var focusTarget = FocusManager.GetFocusedElement(d11);

         if (focusTarget != null) {
            r = FindCommandResponder((DependencyObject)focusTarget);
            }
         else {
            r = FindCommandResponder(dt);
            }

         if (focusTarget == null &&     dt is IInputElement) {
            focusTarget = (IInputElement)dt;
            }

         var mActiveEditorAlternateSearchPerformed = false;
         var mActivePropertyBagAlternateSearchPerformed = false;
         var win = Window.GetWindow(dt);
         if (win != null) {
            // Marks the window as executing this command for the length of the search; the mark is
            // cleared again after the fallback.
            Custom.SetExecutingCommand(win, cc.Command);
            }

         while (r != null) {
            // In UI calls an invisible responder ends the search, and the request falls through to
            // the application.
            if (r is FrameworkElement && !((FrameworkElement)r).IsVisible && cc.InNonUICall==false) {
               break;
               }
            // On reaching an MdiEditor the search can be redirected once to the last properties
            // pane, when it has keyboard focus in this window. It can also be redirected once to
            // the active editor, when that editor is not the original responder, lacks keyboard
            // focus and lies in this window.
            if (r is MdiEditor) {
               if (!mActivePropertyBagAlternateSearchPerformed) {
                  mActivePropertyBagAlternateSearchPerformed = true;
                  if (PaneDock.LastPropertiesSourcePane != null && PaneDock.LastPropertiesSourcePane.IsKeyboardFocusWithin && PaneDock.LastPropertiesSourcePane.IsDescendantOf(win)) {
                     r = FindCommandResponder((DependencyObject)PaneDock.LastPropertiesSourcePane.GetFirstResponder());
                     continue;
                     }
                  }
               if (!mActiveEditorAlternateSearchPerformed) {
                  mActiveEditorAlternateSearchPerformed = true;
                  if (Editor.ActiveEditor != null && cc.OriginalResponder != Editor.ActiveEditor) {
                     if (!Editor.ActiveEditor.IsKeyboardFocusWithin && Editor.ActiveEditor.IsDescendantOf(win)) {
                        r = FindCommandResponder((DependencyObject)Editor.ActiveEditor.GetFirstResponder());
                        continue;
                        }
                     }
                  }
               }
            b = r.OnCommand(cc);
            // Reaching the active editor or the properties pane directly counts as its redirect,
            // so a later MdiEditor never loops back to it.
            if (r == Editor.ActiveEditor) mActiveEditorAlternateSearchPerformed = true;
            if (r == PaneDock.LastPropertiesSourcePane) mActivePropertyBagAlternateSearchPerformed = true;
            if (b) cc.Handler = r;


            if (b) break;
            // Climbs to the nearest ancestor responder; the loop ends when none is left.
            if (!b) r = GetNextResponder(r);
            }

         if (!b) {
            b = Application.Current.OnCommand(cc);
            if (b) cc.Handler = Application.Current;
            }

         if (win != null) {
            Custom.SetExecutingCommand(win, null);
            }

         return b;
         }

      /// <summary>
      /// Invoked by the command mechanism to process onto a system control element
      /// </summary>
      /// <param name="cc"></param>
      /// <param name="target"></param>
      /// <returns></returns>
      public bool OnHandleSystemCommand(CommandContext cc, IInputElement target) {
         // In the update phase it reports the system command's CanExecute on target; otherwise it
         // executes it. Either way it claims the command as handled, and it always passes a null
         // parameter.
         if (cc.InUpdate) {
            cc.IsEnabled = this.SystemCommand.CanExecute(null, target);
            return true;
            }

         this.SystemCommand.Execute(null, target);
         return true;
         }
      /// <summary>
      /// Spawns a return to a caller who has subscribed for the return event
      /// </summary>
      internal static bool OnReturn(CommandContext cc) {
         if (cc.ReturnHandler != null) {
            cc.InReturn = true;
            cc.ReturnHandler.OnCommand(cc);
            return true;
            }
         return false;
         }

      /// <summary>
      /// Gets next target to pass command to
      /// </summary>
      /// <param name="r">target to command</param>
      /// <returns></returns>
      protected static ICommandResponder GetNextResponder(ICommandResponder r) {
         // Returns the nearest visual ancestor of r that FindVisualAncestor finds as an
         // ICommandResponder, or null at the top of the tree.
         var p = ((DependencyObject)r).FindVisualAncestor<ICommandResponder>();
         if (p != null) {
            return (ICommandResponder)p;
            }

         return null;
         }

      /// <summary>
      /// With onlyItemControls set, only nested ItemsControls and IResponderCommandSource items are
      /// refreshed. UpdateItem ignores items that are not ICommandSource.
      /// </summary>
      public static void Update(ItemsControl menu, bool onlyItemControls) {
         foreach (var x in menu.Items) {
            if (onlyItemControls) {
               if (x is ItemsControl || x is IResponderCommandSource) {
                  UpdateItem(x);
                  }
               }
            else {
               UpdateItem(x);
               }
            }
         }

      public static void UpdateItem(object x) {
         var i = x as ICommandSource;
         if (i != null) {
            UpdateMenuItem(i);
            }
         
         }

      /// <summary>
      /// Updates Command context
      /// </summary>
      public void UpdateItemStatus(CommandContext cc) {
         var con = Control as Control;
         var cbox = con as CheckBox;
         var ctoggle = con as ToggleButton;
         var ddb = con as DropDownButton;
         var cmenuItem = con as MenuItem;
         var dualImageButton = con as DualImageSmallButton;

         // The visibility from before this update is kept to detect a change that requires the
         // parent menu's separators to be reworked.
         var wasVisible = Visibility.Visible;
         if (Control != null) wasVisible = Control.Visibility;
         // A DualImageSmallButton is given the command's images only where it has none yet.
         if (dualImageButton != null) {
            if (dualImageButton.NormalImageSource == null) {
               dualImageButton.NormalImageSource = ImageSource;
               }
            if (dualImageButton.CheckedImageSource == null) {
               dualImageButton.CheckedImageSource = CheckedImageSource;
               }
            }

         if (Control != null) {

            if (cc.IsVisible) {
               if (Control.Visibility != Visibility.Visible) {
                  Control.Visibility = Visibility.Visible;
                  WasHidden = false;
                  }
               }

            else {
               // A collapsed control stays collapsed; any other control becomes Hidden. WasHidden
               // is set even when the visibility was already hidden.
               if (Control.Visibility != Visibility.Collapsed) Control.Visibility = Visibility.Hidden;
               WasHidden = true;
               }
            }

         if (ImageControl != null) {
            if (DisabledImageSource != null) {
               // When disabled, the disabled image is shown and the normal image serves as an
               // opacity mask, so the disabled bitmap takes the normal image's alpha outline.
               // Without a DisabledImageSource the image is left as it is.
               if (!cc.IsEnabled) {
                  ImageControl.Source = DisabledImageSource;
                  ImageControl.OpacityMask = new ImageBrush(this.ImageSource);
                  }
               else {
                  ImageControl.OpacityMask = null;
                  }
               }

            // When enabled, the checked image wins if the context is checked and one exists;
            // otherwise the normal image is restored.
            if (cc.IsEnabled) {
               if (cc.IsChecked && this.CheckedImageSource != null) {
                  ImageControl.Source = this.CheckedImageSource;
                  }
               else if (ImageControl.Source != this.ImageSource) {
                  ImageControl.Source = this.ImageSource;
                  }
               }
            }

         if (con != null) {
            con.IsEnabled = cc.IsEnabled;
            UpdateText(cc);

            // A CheckBox always mirrors IsChecked, a MenuItem only when IsCheckable, and a
            // DropDownButton never.
            if (cbox != null) cbox.IsChecked = cc.IsChecked;
            else if (cmenuItem != null) {
               if (IsCheckable)
                  cmenuItem.IsChecked = cc.IsChecked;
               }
            else if (ddb != null) {
               }
            else if (ctoggle != null) ctoggle.IsChecked = cc.IsChecked;
            }
         // After a visibility change inside a parent MenuItem, all separators are first shown.
         // Then any visible separator is hidden when it is first, last, or followed by another
         // separator. Example: visible items [Sep, A, Sep, Sep, B, Sep] hide indexes 0, 2 and 5,
         // leaving A, Sep, B.
         if (con != null) {
            if (wasVisible != con.Visibility) {
               var parentMenu = ParentControl as MenuItem;
               if (parentMenu != null) {
                  foreach (var z in parentMenu.Items.OfType<Separator>()) {
                     z.SetVisible(true);
                     }
                  {var coll = parentMenu.GetVisibleItems().ToArray();
                     for (var i = 0; i < coll.Length; i++) {
                        var s1 = coll[i] as Separator;
                        Separator s2 = null;
                        if (i < coll.Length - 1) s2 = coll[i + 1] as Separator;
                        if (s1 != null) {
                           if (s2 != null || i == 0 || i == (coll.Length - 1)) {
                              s1.SetVisible(false);
                              }
                           }
                        }
                     }}
                  }
               
            }

         if (con != null) {
            // A control that is not shown or is disabled drops its timer. Otherwise a timer is
            // created once from TimerInterval and started, so later interval changes apply only
            // after the timer has been dropped and recreated. TimerTickCount is not reset.
            if (!con.IsVisible || !con.IsEnabled) {
               if (Timer != null) {
                  Timer.Stop();
                  Timer = null;
                  }
               }
            else if (TimerInterval != null) {
               if (Timer == null) {
                  Timer = new DispatcherTimer();
                  Timer.Interval = TimerInterval.Value;
                  Timer.Tick += Timer_Tick;
                  }
               Timer.Start();
               }
            }
         
         }

      /// <summary>
      /// Handler used for when Timer generates an interval signal
      /// </summary>
      private void Timer_Tick(object sender, EventArgs e) {
         // OnTimerTick runs before the counter increments, so the first tick sees TimerTickCount
         // 0.
         OnTimerTick();
         TimerTickCount++;
         }

      /// <summary>
      /// Overrideable when Timer ticks
      /// Any subclass overriding this should override InitializeControl and
      /// set TimerInterval to a non-null value
      /// </summary>
      protected virtual void OnTimerTick() { }

      /// <summary>
      /// Called after a return to allow an application to check that a control has not changed it's status vis a vis it's been told to execute
      /// </summary>
      /// <param name="m"></param>
      public static void UpdateMenuItem(ICommandSource m) {
         // Queries responders starting from the command's Owner and updates the UI only for
         // Command instances. Unlike OnUpdate1, no DefaultIsEnabled fallback is applied when
         // nothing handles it.
         var c = m.Command;
         var cmd = c as Command;
         var cc = new CommandContext();
         if (cmd != null) {
            cc.OriginalSource = cmd.Owner;
            cc.OriginalResponder = cmd.Owner as ICommandResponder;
            }

         cc.ICommand = m.Command;
         cc.InUpdate = true;
         Command.OnCommand(cc);
         if (cmd != null) {
            cmd.UpdateItemStatus(cc);
            }
         }

      private void UpdateText(CommandContext cc) {

         var text = Text;
         // When checked, CheckedText is used even if it is null; with no NewTitle the control then
         // keeps its current text.
         if (cc.IsChecked) text = CheckedText;

         // Icon-only controls other than menu items show no text
         if (!(Control is CustomMenuItem) && this.IconLabelRelationship == BELRIDOR.AppLibrary.IconLabelRelationship.Icon && ImageControl != null) return;

         // Dynamic-text commands change their text only when a responder supplied NewTitle.
         if (cc.Command.HasDynamicText && cc.NewTitle == null) return;

         if (cc.NewTitle != null) text = cc.NewTitle;
         if (text != null) {
            

            // HeaderedContentControl derives from ContentControl, so it must be tested first, or
            // the text would go into Content instead of Header.
            if (TextControl is HeaderedContentControl) {
               var hh2 = TextControl as HeaderedContentControl;
               hh2.Header = text;
               }
            else if (TextControl is ContentControl) {
               var hhh2 = TextControl as ContentControl;
               hhh2.Content = text;
               }
            else if (TextControl is HeaderedItemsControl) {
               var hh = TextControl as HeaderedItemsControl;
               hh.Header = text;
               }

            }
         }

      /// <summary>
      /// Runs an update pass with IsOpening set each time a drop-down or context menu of this
      /// command opens.
      /// </summary>
      private void OnItemOpening(object sender, EventArgs e) {
         Command.OnUpdate((UIElement)sender, this, true);
         }

      /// <summary>
      /// Adds this command into another command's ItemsControl with that command's owner, as when
      /// filling a submenu.
      /// </summary>
      public CustomMenuItem AddTo(Command cmd){
         return AddTo(cmd.ItemsControl, cmd.Owner);
         }


      /// <summary>
      /// Builds a control for ControlType, adds it to menu, binds the command on owner and returns
      /// the item only when it is a CustomMenuItem. Icon-only layout becomes icon and label in
      /// menus. A toolbar with DisableItemLabels forces icon only when an image exists, and no
      /// image forces label only.
      /// </summary>
      public CustomMenuItem AddTo(ItemsControl menu, UIElement owner) {
         UIElement item = null;
         var toolBar = menu as CustomToolBar;
         var isMenuInvoker = this is MenuCommand;
         var rel = IconLabelRelationship;
         if (menu is MenuItem || menu is ContextMenu) {
            if (rel == IconLabelRelationship.Icon) rel = IconLabelRelationship.IconAndLabel;
            }

         var txt = Text;
         if (toolBar != null) {
            if (ToolBarText != null) txt = ToolBarText;
            if (toolBar.DisableItemLabels && this.GetImage() != null) rel = IconLabelRelationship.Icon;
            }
         // GetImage builds a new Image on every call, so the image stored in ImageControl is this
         // one.
         var image = GetImage();
         this.ImageControl = image;
         if (image == null) {
            rel = IconLabelRelationship.Label;
            }
         switch (ControlType) {
            case CommandControlType.Button:
               if (toolBar != null) {
                  ButtonBase b = null;
                  // In a toolbar a MenuCommand becomes a DropDownButton, a checkable command a
                  // ToggleButton, and any other a Button; InitControl then builds its content.
                  if (isMenuInvoker) {
                     var ddb = new DropDownButton();
                     b = ddb;
                     }
                  else if (IsCheckable) {
                     b = new ToggleButton();
                     }
                  else {
                     b = new Button();
                     }
                  b.Command = this;
                  b.CommandTarget = owner;
                  b.SnapsToDevicePixels = true;
                  b.ToolTip = this.ToolTip;
                  Custom.SetToolTipId(b, ToolTipId);
                  InitControl(b, rel);
                  item = b;
                  }
               else {
                  var mi = new CustomMenuItem();
                  mi.Header = "";
                  mi.Command = this;
                  mi.CommandTarget = owner;
                  mi.IsCheckable = IsCheckable;
                  mi.ToolTip = this.ToolTip;
                  Custom.SetToolTipId(mi, ToolTipId);
                  mi.SnapsToDevicePixels = true;
                  if (Width != null) mi.Width = (double)Width;
                  var x = txt;
                  switch (rel) {
                     case IconLabelRelationship.IconAndLabel:
                        mi.Header = x;
                        mi.Icon = image;
                        mi.VerticalContentAlignment = VerticalAlignment.Center;
                        break;
                     case IconLabelRelationship.Label:
                        mi.Header = x;
                        break;
                     }
                  // Gesture text is displayed only when the parent is a Menu or MenuItem.
                  if (menu is Menu || menu is MenuItem) {
                     mi.InputGestureText = this.InputGestureText;
                     }

                  item = mi;
                  }
               break;
            case CommandControlType.Progress:
               var mi2 = new CustomProgressBar(true);
               mi2.Tag = this;
               mi2.Command = this;
               mi2.CommandTarget = owner;
               mi2.ToolTip = this.ToolTip;
               Custom.SetToolTipId(mi2, ToolTipId);
               if (Width != null) {
                  mi2.Width = (double)Width;
                  }
               // Progress bars default to a height of 16 unless Height is set.
               mi2.Height = 16;
               if (Height != null) {
                  mi2.Height = (double)Height;
                  }
               this.ProgressControl = mi2;
               item = mi2;
               break;
            case CommandControlType.ComboBox:
               var mi1 = new CustomComboBox();
               mi1.Tag = this;
               mi1.Command = this;
               mi1.CommandTarget = owner;
               Custom.SetToolTipId(mi1, ToolTipId);
               mi1.ToolTip = this.ToolTip;
               if (Width != null) mi1.Width = (double)Width;
               mi1.DropDownOpened += OnItemOpening;
               item = mi1;
               break;
            case CommandControlType.LabeledComboBox:

               // The labeled combo box adds a separate Label to menu just before the combo box
               // itself.
               var label = new Label();
               label.Content = txt;
               menu.Items.Add(label);

               var mi3 = new CustomComboBox();
               mi3.Tag = this;
               mi3.Command = this;
               mi3.CommandTarget = owner;
               Custom.SetToolTipId(mi3, ToolTipId);
               mi3.ToolTip = this.ToolTip;
               if (Width != null) mi3.Width = (double)Width;
               mi3.DropDownOpened += OnItemOpening;
               item = mi3;
               break;
            case CommandControlType.Label:
               var mi5 = new CustomLabel();
               mi5.Content = txt;
               mi5.Tag = this;
               mi5.Command = this;
               mi5.CommandTarget = owner;
               Custom.SetToolTipId(mi5, ToolTipId);
               mi5.ToolTip = this.ToolTip;
               if (Width != null) mi5.Width = (double)Width;
               item = mi5;
               break;
            }

         // The gesture is bound to this command on owner, not to SystemCommand as in
         // RegisterGesture.
         if (InputGestureText != null) {
            var keyBinding = new KeyBinding(this, (KeyGesture)(new KeyGestureConverter()).ConvertFromString(InputGestureText));
            owner.InputBindings.Add(keyBinding);
            }

         this.ParentControl = menu;
         this.Control = item;
         this.Owner = owner;
         // Only fills in controls that are still unset, since InitControl may already have pointed
         // TextControl or IconControl at inner parts of the item.
         if (TextControl == null) TextControl = item;
         if (IconControl == null) IconControl = item;
         if (ItemsControl == null) ItemsControl = item as ItemsControl;
         InitTextControl();
         menu.Items.Add(item);
         Register(owner);
         if (item is FrameworkElement) {
            ToolTipManager.Default.LoadToolTips((FrameworkElement)item);
            }

         if (!IsVisible) {
            this.Control.Visibility = Visibility.Hidden;
            }

         InitializeComponent();
         return item as CustomMenuItem;
         }

      /// <summary>
      /// Initializes pre-created system control
      /// </summary>
      /// <param name="box"></param>
      public void InitPrecreatedControl(ButtonBase box) {
         // Returns at once when both Owner and Control are already set. Content is generated only
         // when there is no Owner and the button is empty.
         if (this.Owner != null && this.Control != null) return; // only allow this to be called once;
         if (this.Owner == null && box.Content == null) InitControl(box, this.IconLabelRelationship);
         if (this.Control == null) this.Control = box;
         if (this.TextControl == null) TextControl = box;
         if (this.IconControl == null) IconControl = box;
         Register(box);
         InitializeComponent();
         }

      /// <summary>
      /// Fills a button's content for the layout rel and stores the layout that was actually used,
      /// Label when there is no image, in IconLabelRelationship.
      /// </summary>
      public void InitControl(ButtonBase box, IconLabelRelationship rel) {

         var ddb = box as DropDownButton;
         var txt = Text;
         var image = GetImage();
         ImageControl = image;
         if (image == null) {
            rel = IconLabelRelationship.Label;
            }
         this.IconLabelRelationship = rel;
         // A DropDownButton gets a new context menu as its drop-down. A plain button of a
         // MenuCommand gets a context menu that each click toggles open or closed, centered on the
         // button.
         if (ddb != null) {
            ddb.DropDown = new CustomContextMenu();
            ItemsControl = ddb.DropDown;
            ddb.DropDown.Opened += OnItemOpening;
            }
         else if (this is MenuCommand) {
            var menu = new CustomContextMenu();
            ItemsControl = menu;
            menu.Opened += OnItemOpening;
            box.Click += (a, b) => {
               if (menu.IsOpen) {
                  menu.IsOpen = false;
                  return;
                  }

               menu.PlacementTarget = box;
               menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
               menu.IsOpen = true;
               };
            }


         switch (rel) {
            // Image and label side by side with a 5-unit gap; TextControl and IconControl point at
            // the inner label and border so that updates reach them.
            case IconLabelRelationship.IconAndLabel:
               var label = new Label();
               label.Padding = new Thickness(0);
               label.Content = txt;
               var stack = new System.Windows.Controls.StackPanel();
               stack.SnapsToDevicePixels = true;
               stack.Orientation = System.Windows.Controls.Orientation.Horizontal;
               var border = new System.Windows.Controls.Border();
               border.SnapsToDevicePixels = true;
               border.Child = image;
               border.Margin = new Thickness(0, 0, 5, 0);
               stack.Children.Add(border);
               stack.Children.Add(label);
               box.Content = stack;
               this.TextControl = label;
               this.IconControl = border;
               break;

            case IconLabelRelationship.Icon:
               box.Content = image;
               break;

            case IconLabelRelationship.Label:
               // Label followed by a drop-down arrow image; only TextControl is redirected, and
               // IconControl stays the button.
               if (EnableDropDownIcon) {
                  var label2 = new Label();
                  label2.Padding = new Thickness(0);
                  label2.Content = txt;
                  var stack2 = new System.Windows.Controls.StackPanel();
                  stack2.SnapsToDevicePixels = true;
                  stack2.Orientation = System.Windows.Controls.Orientation.Horizontal;
                  var border2 = new System.Windows.Controls.Border();
                  border2.SnapsToDevicePixels = true;
                  border2.Child = ImageLoader.Default.Get(ImageLoader.Default.Image_DropdownMenu);
                  stack2.Children.Add(label2);
                  border2.Margin = new Thickness(5, 0, 0, 0);
                  stack2.Children.Add(border2);
                  box.Content = stack2;
                  this.TextControl = label2;
                  }

               else {
                  box.Content = txt;
                  }

               break;

            }
         }

      /// <summary>
      /// Initializes the text control.
      /// </summary>
      private void InitTextControl(){
         // Applies FontWeight and Foreground only when TextControl is a Control and the values are
         // set.
         var c1 = TextControl as System.Windows.Controls.Control;
         if (c1 != null) {
            if (FontWeight != null) {
               c1.FontWeight = (FontWeight)FontWeight;
               }

            if (Foreground != null) {
               c1.Foreground = Foreground;
               }
            }
         }

      /// <summary>
      /// Binds this command, and SystemCommand when present, on owner to the shared handlers. Each
      /// call adds new bindings, so calling it twice for one owner gives duplicates.
      /// </summary>
      public void Register(UIElement owner) {
         Owner = owner;
         var cb = new CommandBinding(this, OnExecute, OnCanExecute);
         
         owner.CommandBindings.Add(cb);

         if (this.SystemCommand != null) {
            var cb2 = new CommandBinding(this.SystemCommand, OnExecute, OnCanExecute);
            owner.CommandBindings.Add(cb2);
            }
         }

      public void RegisterGesture(UIElement owner) {
         // Binds the gesture to SystemCommand when present, otherwise to this command; a null
         // gesture text binds nothing.
         var gestureText = InputGestureText;
         Owner = owner;
         if (gestureText != null) {
            ICommand cmd = this;
            if (this.SystemCommand != null) {
               cmd = SystemCommand;
               }

            var g = (KeyGesture)(new KeyGestureConverter()).ConvertFromString(gestureText);
            var m3 = new InputBinding(cmd, g);
            owner.InputBindings.Add(m3);
            }
         }

      /// <summary>
      /// A ButtonBase owner also gets this command as its Command before the bindings are
      /// registered.
      /// </summary>
      public void Attach(UIElement owner) {
         var b = owner as ButtonBase;
         if (b != null) {
            b.Command = this;
            }
         Register(owner);
         }

      /// <summary>
      /// Gets image matching source
      /// </summary>
      public Image GetImage() {
         // Returns a fresh Image on each call, or null without an ImageSource. Stretch None shows
         // the bitmap at its native size.
         if (ImageSource == null) return null;
         return new Image {
            Source = this.ImageSource,
            Stretch = Stretch.None,
            SnapsToDevicePixels = true
            };
         }

      /// <summary>
      /// Adds a separator
      /// </summary>
      public static Separator AddSeparator(Command cmd) {
         return AddSeparator(cmd.ItemsControl);
         }

      public static Label AddLabel(Command cmd, string label) {
         return AddLabel(cmd.ItemsControl, label);
         }

      public static Label AddLabel(ItemsControl menu, string text) {
         var m = new Label();
         m.Content = text;
         // The label is not hit-testable, so clicks pass through it.
         m.IsHitTestVisible = false;
         menu.Items.Add(m);
         return m;
         }

      public static Separator AddSeparator(ItemsControl menu) {
         var m = new Separator();
         menu.Items.Add(m);
         return m;
         }

      /// <summary>
      /// Base-type command instances shared by all commands for image inheritance, keyed by type.
      /// </summary>
      private static Dictionary<Type, Command> _smCachedCommands = new Dictionary<Type, Command>();

      /// <summary>
      /// Called by framework when user does a double click over an object
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      public static void OnDoubleClickEditPropertisHandler(object sender, MouseButtonEventArgs e) {
         // Reacts only to the second click of a double click; sender must be a FrameworkElement,
         // and the edit runs through ExecuteDelayedOn.
         if (e.ClickCount == 2) {
            new EditPropertiesCommand().ExecuteDelayedOn((FrameworkElement)sender); // delay to display edit dialog
            }
         }
      }
   }
