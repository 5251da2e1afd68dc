/*
 * Extension methods on the WPF Application that carry out application-wide commands, host panes in
 * windows and run license, expiry, version and update checks. OnCommand gets a CommandContext and
 * passes it to one handler chosen by command type. Each handler works in two modes: while
 * cc.InUpdate is set it only reports enabled, checked, visible or title state and returns;
 * otherwise it performs the action. The handlers share static state on CustomApplication and
 * GlobalVariables, such as the update URLs, worker and timer, the license file and the operate-on
 * mode, reading it during updates and changing it during execution. Update checking runs from
 * StartCheckForUpdates on a BackgroundWorker, and after a startup check
 * StartPeriodicCheckForUpdates repeats it every five minutes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_Application
    {
        /// <summary>
        /// Tests cc.Command against each known command type in turn and forwards to the first
        /// match, passing back that handler's result; false means no type matched. Because the
        /// tests use "is", a command type derived from a listed type goes to the first base type
        /// listed, so the order of these tests matters.
        /// </summary>
        public static bool OnCommand(this Application self, CommandContext cc)
        {
            if (cc.Command is MenuOperateOnCommand)
            {
                return OnMenuOperateOnCommand(self, cc);
            }
            if (cc.Command is FormatOperateOnCommand)
            {
                return OnFormatOperateOnCommand(self, cc);
            }
            if (cc.Command is HyperlinkBrowseCommand)
            {
                return OnHyperlinkBrowseCommand(self, cc);
            }
            if (cc.Command is ApplicationExitCommand)
            {
                return OnApplicationExitCommand(self, cc);
            }
            if (cc.Command is ApplicationLicenseCommand)
            {
                return OnApplicationLicenseCommand(self, cc);
            }
            if (cc.Command is ApplicationCheckForUpdatesCommand)
            {
                return OnApplicationCheckForUpdatesCommand(self, cc);
            }
            if (cc.Command is ApplicationCheckForPrivateUpdatesCommand)
            {
                return OnApplicationCheckForPrivateUpdatesCommand(self, cc);
            }
            if (cc.Command is ApplicationUpdateIsAvailableCommand)
            {
                return OnApplicationUpdateIsAvailableCommand(self, cc);
            }
            if (cc.Command is DebugToggleUpdatesServerCommand)
            {
                return OnDebugToggleUpdatesServerCommand(self, cc);
            }
            if (cc.Command is DebugToggleAllowDeveloperUiCommand)
            {
                return OnDebugToggleAllowDeveloperUiCommand(self, cc);
            }
            if (cc.Command is ApplicationToggleTrackingCommand)
            {
                return OnApplicationToggleTrackingCommand(self, cc);
            }
            if (cc.Command is HelpToggleToolTipsCommand)
            {
                return OnHelpToggleToolTipsCommand(self, cc);
            }
            if (cc.Command is HelpPaneOpenTocPaneCommand)
            {
                return OnHelpPaneOpenTocPaneCommand(self, cc);
            }
            if (cc.Command is PaneOpenAboutPaneCommand)
            {
                return OnPaneOpenAboutPaneCommand(self, cc);
            }
            if (cc.Command is MiscCopyCommandLinkCommand)
            {
                return OnMiscCopyCommandLinkCommand(self, cc);
            }
            if (cc.Command is ImageCapturePaneCommand)
            {
                return OnImageCapturePaneCommand(self, cc);
            }
            if (cc.Command is ImageCaptureWindowCommand)
            {
                return OnImageCaptureWindowCommand(self, cc);
            }
            if (cc.Command is ImageCaptureWindowChromeCommand)
            {
                return OnImageCaptureWindowChromeCommand(self, cc);
            }
            if (cc.Command is ImageCaptureWindowChromeDelayedCommand)
            {
                return OnImageCaptureWindowChromeDelayedCommand(self, cc);
            }
            if (cc.Command is ImageCaptureTopWindowChromeCommand)
            {
                return OnImageCaptureTopWindowChromeCommand(self, cc);
            }
            if (cc.Command is ImageCaptureScreenDelayedCommand)
            {
                return OnImageCaptureScreenDelayedCommand(self, cc);
            }
            if (cc.Command is DebugLaunchDebuggerCommand)
            {
                return OnDebugLaunchDebuggerCommand(self, cc);
            }
            if (cc.Command is DebugThrowExceptionCommand)
            {
                return OnDebugThrowExceptionCommand(self, cc);
            }
            if (cc.Command is DebugThrowCommandExceptionCommand)
            {
                return OnDebugThrowCommandExceptionCommand(self, cc);
            }
            if (cc.Command is DebugResetLicenseCommand)
            {
                return OnDebugResetLicenseCommand(self, cc);
            }
            if (cc.Command is DebugWalkVisualTreeCommand)
            {
                return OnDebugWalkVisualTreeCommand(self, cc);
            }
            if (cc.Command is DebugWalkVisualTreeWindowCommand)
            {
                return OnDebugWalkVisualTreeWindowCommand(self, cc);
            }
            if (cc.Command is DebugWalkVisualTreeRichTextCommand)
            {
                return OnDebugWalkVisualTreeRichTextCommand(self, cc);
            }
            if (cc.Command is DebugWalkResourcesCommand)
            {
                return OnDebugWalkResourcesCommand(self, cc);
            }
            if (cc.Command is DebugWalkPaneTreeCommand)
            {
                return OnDebugWalkPaneTreeCommand(self, cc);
            }
            if (cc.Command is DebugSlowDownThreadsCommand)
            {
                return OnDebugSlowDownThreadsCommand(self, cc);
            }
            if (cc.Command is DebugCopyWindowSizeCommand)
            {
                return OnDebugCopyWindowSizeCommand(self, cc);
            }
            return false;
        }

        /// <summary>
        /// Unlike the command-exception variant, the throw happens inside a delegate run through
        /// the main window's dispatcher at ApplicationIdle priority, so it exercises the
        /// dispatcher's exception path rather than the command's own.
        /// </summary>
        public static bool OnDebugThrowExceptionCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            self.MainWindow.Dispatcher.Invoke(
                new Action(() =>
                {
                    throw new Exception("A test exception was thrown");
                }), DispatcherPriority.ApplicationIdle
                );

            return true;
        }

        /// <summary>
        /// The exception is thrown straight from the handler during execution and so leaves
        /// OnCommand into whatever invoked the command; update passes still return normally.
        /// </summary>
        public static bool OnDebugThrowCommandExceptionCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            throw new Exception("A test 'command' exception was thrown");
        }

        /// <summary>
        /// Debugger.Launch asks to attach a debugger to this process; the command is always
        /// enabled.
        /// </summary>
        public static bool OnDebugLaunchDebuggerCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            System.Diagnostics.Debugger.Launch();
            return true;
        }

        /// <summary>
        /// Closes the main window of Application.Current rather than of self; whether the process
        /// then ends follows WPF's shutdown mode.
        /// </summary>
        public static bool OnApplicationExitCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            Application.Current.MainWindow.Close();
            return true;
        }

        /// <summary>
        /// Enabled only when a license file is configured and the current status is anything but
        /// Valid, so a licensed copy cannot reopen the entry dialog; execution runs a one-page
        /// EnterLicenseDialogPage dialog over the main window.
        /// </summary>
        public static bool OnApplicationLicenseCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled =
                    GlobalVariables.LicenseKeyStatus != LicenseKeyStatus.Valid && (CustomApplication.LicenseKeyFile != null);
                return true;
            }
            Dialog dialog = new Dialog(new DialogPageBase[] { new EnterLicenseDialogPage() });
            dialog.Run(Application.Current.MainWindow);
            return true;
        }

        /// <summary>
        /// Enabled only for a Valid key when a license file exists. Cancelling the confirmation
        /// sets cc.IsAborted but still returns true, so the command counts as handled.
        /// GlobalVariables.LicenseKeyStatus is not changed here, so it stays Valid until the
        /// license is checked again.
        /// </summary>
        public static bool OnDebugResetLicenseCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled =
                    GlobalVariables.LicenseKeyStatus == LicenseKeyStatus.Valid && (CustomApplication.LicenseKeyFile != null);
                return true;
            }
            self.GetUM().Format("Confirm resetting the entered license key?");
            if (!self.GetUM().ConfirmOKCancel())
            {
                cc.IsAborted = true;
                return true;
            }
            CustomApplication.LicenseKeyFile.ResetKeyStorage();
            return true;
        }

        /// <summary>
        /// Enabled only when an update URL and product code are set and no check is running;
        /// CheckForUpdatesWorker is non-null only while StartCheckForUpdates has a download in
        /// flight.
        /// </summary>
        public static bool OnApplicationCheckForUpdatesCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled =
                    CustomApplication.CheckForUpdatesUrl != null &&
                    CustomApplication.CheckForUpdatesProductCode != null &&
                    CustomApplication.CheckForUpdatesWorker == null;
                return true;
            }
            // The argument is the UpdateFile passed by StartCheckForUpdates; a command with no
            // argument or another type gives null here through "as".
            UpdateFile file = cc.Command.Argument as UpdateFile;
            GenericDialog<CheckForUpdatesDialogPage> dialog =
                new GenericDialog<CheckForUpdatesDialogPage>(InitMode.InitializeComponent)
                {
                    Page = { UpdateFile = file }
                };
            dialog.Run(Application.Current.MainWindow);
            return true;
        }

        /// <summary>
        /// Same enabling rule and dialog as the public check, but the page is put in PrivateMode
        /// before it runs.
        /// </summary>
        public static bool OnApplicationCheckForPrivateUpdatesCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled =
                    CustomApplication.CheckForUpdatesUrl != null &&
                    CustomApplication.CheckForUpdatesProductCode != null &&
                    CustomApplication.CheckForUpdatesWorker == null;
                return true;
            }
            UpdateFile file = cc.Command.Argument as UpdateFile;
            GenericDialog<CheckForUpdatesDialogPage> dialog =
                new GenericDialog<CheckForUpdatesDialogPage>(InitMode.InitializeComponent)
                {
                    Page = { PrivateMode = true, UpdateFile = file}
                };
            dialog.Run(Application.Current.MainWindow);
            return true;
        }

        /// <summary>
        /// Visible and enabled only while a timer check has stored a newer version in
        /// CheckForUpdatesNewVersion.
        /// </summary>
        public static bool OnApplicationUpdateIsAvailableCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsVisible = CustomApplication.CheckForUpdatesNewVersion != null;
                cc.IsEnabled = CustomApplication.CheckForUpdatesNewVersion != null;
                return true;
            }
            UpdateFile file = CustomApplication.CheckForUpdatesNewVersion;
            GenericDialog<CheckForUpdatesDialogPage> dialog =
                new GenericDialog<CheckForUpdatesDialogPage>(InitMode.InitializeComponent)
                {
                    Page = {UpdateFile = file}
                };
            dialog.Run(Application.Current.MainWindow);

            // Clearing the pending version after the dialog hides this command again and lets
            // later timer checks run, since StartCheckForUpdates skips timer checks while a
            // version is pending.
            CustomApplication.CheckForUpdatesNewVersion = null;
            return true;
        }

        /// <summary>
        /// During update the item is checked when the current URL is the local one. On execution
        /// cc.IsChecked selects the local URL and otherwise the primary URL, then the chosen
        /// address is shown to the user.
        /// </summary>
        public static bool OnDebugToggleUpdatesServerCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = CustomApplication.CheckForUpdatesUrl != null;
                cc.IsChecked = CustomApplication.CheckForUpdatesUrl == CustomApplication.CheckForUpdatesUrlLocal;
                return true;
            }
            if (cc.IsChecked)
            {
                CustomApplication.CheckForUpdatesUrl = CustomApplication.CheckForUpdatesUrlLocal;
            }
            else
            {
                CustomApplication.CheckForUpdatesUrl = CustomApplication.CheckForUpdatesUrlPrimary;
            }
            self.GetUM().Format("Using Updates Server {0}.".Fmt(CustomApplication.CheckForUpdatesUrl));
            self.GetUM().ConfirmOK();
            return true;
        }

        /// <summary>
        /// Flips the static AllowDeveloperUI flag; its checked state mirrors that flag.
        /// </summary>
        public static bool OnDebugToggleAllowDeveloperUiCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsChecked = CustomApplication.AllowDeveloperUI;
                return true;
            }
            CustomApplication.AllowDeveloperUI = !CustomApplication.AllowDeveloperUI;
            return true;
        }

        /// <summary>
        /// The checked state is the inverse of DisableTracking, so "checked" means tracking is on.
        /// Each direction asks a yes/no question first; answering No leaves the flag as it was and
        /// still reports the command as handled.
        /// </summary>
        public static bool OnApplicationToggleTrackingCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsChecked = !ApplicationTracker.DisableTracking;
                return true;
            }
            if (ApplicationTracker.DisableTracking)
            {
                self.GetUM().Format("Restart application event tracking?");
                if (!self.GetUM().ConfirmYesNo())
                {
                    return true;
                }
            }
            else
            {
                self.GetUM().Format("Disable application event tracking?");
                if (!self.GetUM().ConfirmYesNo())
                {
                    return true;
                }
            }
            ApplicationTracker.DisableTracking = !ApplicationTracker.DisableTracking;
            return true;
        }

        /// <summary>
        /// Flips ToolTipManager.EnableToolTips; the checked state mirrors it.
        /// </summary>
        public static bool OnHelpToggleToolTipsCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsChecked = ToolTipManager.EnableToolTips;
                return true;
            }
            ToolTipManager.EnableToolTips = !ToolTipManager.EnableToolTips;
            return true;
        }

        /// <summary>
        /// With no help source configured the handler returns false before looking at InUpdate, so
        /// in both modes the command is reported as not handled.
        /// </summary>
        public static bool OnHelpPaneOpenTocPaneCommand(this Application self, CommandContext cc)
        {
            if (CustomApplication.HelpSystemSource == null)
            {
                return false;
            }
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            // Only one help window is kept: while one exists it is restored instead of a second
            // one being created.
            if (CustomApplication.HelpSystemWindow != null)
            {
                CustomApplication.HelpSystemWindow.WindowState = WindowState.Normal;
                return true;
            }
            HelpBrowserMdiEditor pane = new HelpBrowserMdiEditor { EnableAutoOpenStartPage = false, EnableOpenFile = false, StartupUrl = CustomApplication.HelpSystemSource, StartupSize = new Size(793, 597)  };
            CustomApplication.HelpSystemWindow = self.GetWindow(pane);
            CustomApplication.HelpSystemWindow.ShowInTaskbar = true;
            CustomApplication.HelpSystemWindow.ShowActivated = true;
            // Clearing the static reference when the window closes lets the next call create a
            // fresh help window.
            CustomApplication.HelpSystemWindow.Closed += (a, b) => CustomApplication.HelpSystemWindow = null;
            CustomApplication.HelpSystemWindow.Show();
            // The window is shown, minimized, and then set back to Normal through a DelayAction of
            // 10.
            CustomApplication.HelpSystemWindow.WindowState = WindowState.Minimized;
            CustomApplication.HelpSystemWindow.DelayAction(() => CustomApplication.HelpSystemWindow.WindowState = WindowState.Normal, 10);
            return true;
        }

        /// <summary>
        /// Returns false when no application type is set, in both modes. RunDialog gets null as
        /// reference element, so the About dialog has no owner window.
        /// </summary>
        public static bool OnPaneOpenAboutPaneCommand(this Application self, CommandContext cc)
        {
            if (GlobalVariables.ApplicationType == ApplicationType.None)
            {
                return false;
            }
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            self.RunDialog(null, new AboutPane());
            return true;
        }

        /// <summary>
        /// Enabled only once some command has run and left Command.LastCommandContext set.
        /// </summary>
        public static bool OnMiscCopyCommandLinkCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = Command.LastCommandContext != null;
                return true;
            }
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            str.Append("{{");
            str.Append("HC:");
            // The link is built from the last executed command's full type name, for example
            // "{{HC:" plus the name plus "}}" for a command class named in that namespace form.
            str.Append(Command.LastCommandContext.Command.GetType().FullName);
            str.Append("}}");
            System.Windows.Clipboard.SetText(str.ToString());
            self.GetUM().Format("A help system compiler link to the last executed command {0} was placed on the clipboard:\n\n{1}", cc.Command.Text, str.ToString());
            self.GetUM().ConfirmOK();
            return true;
        }

        /// <summary>
        /// Copies a C# line with the owner window's current size; a window 800 wide and 600 high
        /// gives "this.StartupSize = new Size(800, 600);".
        /// </summary>
        public static bool OnDebugCopyWindowSizeCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            Window wnd = Window.GetWindow(cc.Command.Owner);
            string code = "this.StartupSize = new Size({0}, {1});".Fmt(wnd.Width, wnd.Height);
            System.Windows.Clipboard.SetText(code);
            return true;
        }

        /// <summary>
        /// Flips GlobalVariables.IsSlowDownThreadsEnabled; the checked state mirrors it.
        /// </summary>
        public static bool OnDebugSlowDownThreadsCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsChecked = GlobalVariables.IsSlowDownThreadsEnabled;
                return true;
            }
            GlobalVariables.IsSlowDownThreadsEnabled = !GlobalVariables.IsSlowDownThreadsEnabled;
            return true;
        }

        /// <summary>
        /// Enabled only when the application is a CustomApplication whose main window has a root
        /// editor; execution relies on that check and dereferences the same chain without testing
        /// it again.
        /// </summary>
        public static bool OnDebugWalkPaneTreeCommand(this Application self, CommandContext cc)
        {
            CustomApplication current = self as CustomApplication;
            if (cc.InUpdate)
            {
                cc.IsEnabled = (current != null) && (current.CustomMainWindow != null) && (current.CustomMainWindow.RootEditor != null);
                return true;
            }
            WalkPaneTreeDialogPage page = new WalkPaneTreeDialogPage();
            Dialog dialog = new Dialog(new DialogPageBase[] { page });
            // The dialog is initialized before Walk so the page is filled from the pane dock root
            // before Run shows it.
            dialog.InitializeComponent();
            page.Walk(current.CustomMainWindow.RootEditor.RootPane.PaneDock.Root);
            dialog.Run(cc.Command.Owner);
            return true;
        }

        /// <summary>
        /// Builds a one-page dialog, fills it with page.Walk() and shows it owned by the command's
        /// owner element.
        /// </summary>
        public static bool OnDebugWalkResourcesCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            WalkResourcesDialogPage page = new WalkResourcesDialogPage();
            Dialog dialog = new Dialog(new DialogPageBase[] { page });
            dialog.InitializeComponent();
            page.Walk();
            dialog.Run(cc.Command.Owner);
            return true;
        }

        /// <summary>
        /// Walks the visual tree starting at the command's owner element, using the page that
        /// GenericDialog creates.
        /// </summary>
        public static bool OnDebugWalkVisualTreeCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            GenericDialog<WalkVisualTreeDialogPage> dialog = new GenericDialog<WalkVisualTreeDialogPage>();
            dialog.InitializeComponent();
            dialog.Page.Walk(cc.Command.Owner);
            dialog.Run(cc.Command.Owner);
            return true;
        }

        /// <summary>
        /// Same as the owner-element walk, but starts from the window that contains the owner
        /// element.
        /// </summary>
        public static bool OnDebugWalkVisualTreeWindowCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            WalkVisualTreeDialogPage page = new WalkVisualTreeDialogPage();
            Dialog dialog = new Dialog(new DialogPageBase[] { page });
            dialog.InitializeComponent();
            page.Walk(Window.GetWindow(cc.Command.Owner));
            dialog.Run(cc.Command.Owner);
            return true;
        }

        /// <summary>
        /// The RichTextBox is looked up in both modes, and the command is enabled only when the
        /// owner element is or sits inside one.
        /// </summary>
        public static bool OnDebugWalkVisualTreeRichTextCommand(this Application self, CommandContext cc)
        {
            RichTextBox rtb = cc.Command.Owner.FindVisualAncestorOrSelf<RichTextBox>();
            if (cc.InUpdate)
            {
                cc.IsEnabled = rtb != null;
                return true;
            }
            WalkVisualTreeDialogPage page = new WalkVisualTreeDialogPage();
            Dialog dialog = new Dialog(new DialogPageBase[] { page });
            dialog.InitializeComponent();

            System.Reflection.Assembly asm = System.Reflection.Assembly.GetAssembly(typeof(FlowDocument));
            Type[] types = asm.GetTypes();
            // FlowDocumentView is found by name among all types of the assembly that defines
            // FlowDocument, rather than referenced as a type.
            Type v = types.FirstOrDefault(p => p.Name == "FlowDocumentView");
            // The walk starts at the first descendant of the rich text box whose runtime type is
            // exactly that view type.
            DependencyObject x = rtb.EnumerateVisualDecendents<DependencyObject>().Where(p => p.GetType() == v).First();
            page.Walk(x);
            dialog.Run(cc.Command.Owner);
            return true;
        }

        /// <summary>
        /// Returns true when this build counts as expired, false when no expiration date is set or
        /// the date has not passed.
        /// </summary>
        public static bool CheckExpired(this Application self)
        {
            if (GlobalVariables.ExpirationDate == null)
            {
                return false;
            }
            UserMessenger msg = UserMessenger.Get(self.MainWindow);
            // The registry key lives under the current user, and its name ends with the program
            // title's hash cast to uint so it is never negative.
            SyncPath p = new SyncPath("\\CurrentUser\\Software\\Microsoft\\Software\\MSWord_{0}".Fmt((uint)GlobalVariables.ProgramTitle.GetHashCode()));
            bool alreadyExpired = false;
            using (Registry reg = new Registry(RegistryMode.Writable, p))
            {
                // Expired when the stored flag is already set or the current time is past the
                // expiration date.
                alreadyExpired = reg.GetBool("Value", false) || DateTime.Now > GlobalVariables.ExpirationDate.Value;
                if (alreadyExpired)
                {
                    ApplicationTracker.Default.TrackLicenseExpired();
                    // Writing the flag keeps the build expired on later starts even if the clock
                    // is moved back before the expiration date.
                    reg.Set("Value", true);
                    msg.Format("This pre-release version of \"{0}\" has expired!\n\n\nPlease go to {1} and check for updates.\n\nDo you want to go there now?\n\n".Fmt(GlobalVariables.ProgramTitle, GlobalVariables.CompanyWebSite));
                    if (msg.ConfirmYesNo())
                    {
                        // A Yes answer opens ProgramWebSiteAddress, while the message text names
                        // CompanyWebSite.
                        msg.TrySendFile(null, new Url(GlobalVariables.ProgramWebSiteAddress));
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when no license file is configured. Otherwise it loads and verifies the
        /// stored key, storing the result in GlobalVariables.LicenseKeyStatus.
        /// </summary>
        public static bool CheckLicense(this Application self)
        {
            if (CustomApplication.LicenseKeyFile == null)
            {
                return true;
            }
            UserMessenger msg = UserMessenger.Get(self.MainWindow);
            try
            {
                LicenseKey key = CustomApplication.LicenseKeyFile.LoadKeyFromStorage();
                GlobalVariables.LicenseKeyStatus = CustomApplication.LicenseKeyFile.VerifyKeyAndDate(key);
                if (GlobalVariables.LicenseKeyStatus == LicenseKeyStatus.Valid)
                {
                    return true;
                }
                // Only Expired asks first; No returns false. Any other non-Valid status, such as
                // InTrial, goes straight to the entry dialog.
                if (GlobalVariables.LicenseKeyStatus == LicenseKeyStatus.Expired)
                {
                    msg.Format("Your license key has expired.\n\nDo you want to enter another one?");
                    if (!msg.ConfirmYesNo())
                    {
                        return false;
                    }
                }
                // Status after the dialog decides the result at the end: for example an InTrial
                // key with nothing entered stays InTrial and returns true.
                Dialog dialog = new Dialog(new DialogPageBase[] { new EnterLicenseDialogPage() });
                dialog.Run(self.MainWindow);
            }
            catch (Exception e)
            {
                // Any failure while loading, verifying or showing the dialog is reported to the
                // user and treated as not licensed.
                msg.ReportOpenableException("Oops, something bad happened when trying to check the license key", e);
                return false;
            }
            return GlobalVariables.LicenseKeyStatus == LicenseKeyStatus.Valid || GlobalVariables.LicenseKeyStatus == LicenseKeyStatus.InTrial;
        }

        /// <summary>
        /// Opens the URL in the main window's root editor when there is one; otherwise it creates a
        /// new MdiEditor in its own window, where the select flag is not used.
        /// </summary>
        public static void OpenInMdiEditor(this Application self, IUrl url, bool select = true)
        {
            if (CustomApplication.Current.CustomMainWindow.RootEditor != null)
            {
                CustomApplication.Current.CustomMainWindow.RootEditor.OpenFile(url, select);
                return;
            }
            MdiEditor pane = new MdiEditor();
            pane.StartupUrl = url;
            Window window = CustomApplication.Current.GetWindow(pane);
            window.Show();
        }

        /// <summary>
        /// Hosts a pane modally in a new CustomWindow and returns ShowDialog's result, or null if
        /// showing the dialog throws.
        /// </summary>
        public static bool? RunDialog(this Application self, UIElement refc, Pane e)
        {
            Window owner = null;
            if (refc != null)
            {
                // With no reference element the dialog has no owner, so CenterOwner has nothing to
                // center on.
                owner = Window.GetWindow(refc);
            }
            CustomWindow w = new CustomWindow();
            // The pane's StartupSize is copied only when it has one, so CustomWindow keeps its own
            // default otherwise.
            if (e.StartupSize.HasValue)
            {
                w.StartupSize = e.StartupSize;
            }
            w.ShowInTaskbar = false;
            w.ResizeMode = ResizeMode.CanResizeWithGrip;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            w.EnableStatusBar = false;
            w.InitializeComponent();
            // WithinLoading is incremented before the pane initializes; nothing in this method
            // decrements it.
            e.WithinLoading++;
            e.InitializeComponent();
            w.Title = e.Title;
            // The "_Window" suffix keeps the window's stored settings apart from the pane's own
            // registry root. LoadSettings follows so that the size and root are already in place.
            w.RegistryRoot = e.RegistryRoot + "_Window";
            w.ContentPanel = e;
            w.LoadSettings();
            w.Owner = owner;
            try
            {
                // The window is pushed on UserMessenger's modal stack and counted as open for the
                // whole ShowDialog call; the finally block undoes both.
                UserMessenger.ModalStack.Push(w);
                UserMessenger.CurrentModalOpenCount++;
                w.IsModal = true;
                return w.ShowDialog();
            }
            catch (Exception x)
            {
                ((owner as CustomWindow) ?? w).UM.ReportOpenableException("Running dialog", x);
            }
            finally
            {
                // The pane is closed on every path: normal close, exception or early return.
                e.Close();
                w.IsModal = false;
                UserMessenger.ModalStack.Pop();
                UserMessenger.CurrentModalOpenCount--;
            }
            return null;
        }

        /// <summary>
        /// Builds the same window as RunDialog, but shown in the taskbar, with no owner and not yet
        /// shown; the caller calls Show and may change it first.
        /// </summary>
        public static CustomWindow GetWindow(this Application self, Pane e)
        {
            CustomWindow w = new CustomWindow();
            if (e.StartupSize.HasValue)
            {
                w.StartupSize = e.StartupSize;
            }
            w.ShowInTaskbar = true;
            w.ResizeMode = ResizeMode.CanResizeWithGrip;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            w.EnableStatusBar = false;
            w.InitializeComponent();
            e.WithinLoading++;
            e.InitializeComponent();
            w.Title = e.Title;
            w.RegistryRoot = e.RegistryRoot + "_Window";
            w.ContentPanel = e;
            w.LoadSettings();
            return w;
        }

        /// <summary>
        /// Returns the file version string, or an empty string when no version information could be
        /// read.
        /// </summary>
        public static string GetFileVersionSource(this Application self)
        {
            System.Diagnostics.FileVersionInfo v = self.GetFileVersion();
            if (v == null)
            {
                return "";
            }
            return v.FileVersion.ToString();
        }

        /// <summary>
        /// Uses GlobalVariables.ApplicationAssembly when set, else the assembly that defines the
        /// running Application subclass.
        /// </summary>
        public static System.Diagnostics.FileVersionInfo GetFileVersion(this Application self)
        {
            System.Diagnostics.FileVersionInfo v = null;
            System.Reflection.Assembly assembly = GlobalVariables.ApplicationAssembly;
            if (assembly == null)
            {
                assembly = self.GetType().Assembly;
            }
            // CodeBase is a URI, so it goes through Url to test for the file and obtain a
            // file-system path; a missing file gives null.
            IUrl f = new Url(assembly.CodeBase);
            if (f.DoesFileExist())
            {
                v = System.Diagnostics.FileVersionInfo.GetVersionInfo(f.ToFileSystemPath());
            }
            return v;
        }

        /// <summary>
        /// Returns the file version followed by the assembly file's last write time, or an empty
        /// string when no version information exists.
        /// </summary>
        public static string GetBuild(this Application self)
        {
            System.Diagnostics.FileVersionInfo v = self.GetFileVersion();
            if (v == null)
            {
                return "";
            }
            System.Reflection.Assembly assembly = GlobalVariables.ApplicationAssembly;
            if (assembly == null)
            {
                assembly = self.GetType().Assembly;
            }
            IUrl f = new Url(assembly.CodeBase);
            DateTime t = f.GetLastWriteTime();
            // Date and time are joined with a colon and follow the current culture's short
            // formats, so the result is for display, not parsing.
            string date = t.ToShortDateString() + ":" + t.ToShortTimeString();
            string versionString = v.FileVersion + " (" + date + ")";
            return versionString;
        }

        /// <summary>
        /// Every prompt in this file that uses GetUM is tied to the main window's messenger.
        /// </summary>
        public static UserMessenger GetUM(this Application self)
        {
            return UserMessenger.Get(self.MainWindow);
        }

        /// <summary>
        /// Renders the element that raised the command to a bitmap rather than copying screen
        /// pixels.
        /// </summary>
        public static bool OnImageCapturePaneCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsVisible = true;
                return true;
            }

            Capture(cc.OriginalFrameworkElement);
            return true;
        }

        /// <summary>
        /// Renders the whole containing window's content through the same Capture path.
        /// </summary>
        public static bool OnImageCaptureWindowCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsVisible = true;
                return true;
            }

            Window w = Window.GetWindow(cc.OriginalFrameworkElement);
            Capture(w);
            return true;
        }

        /// <summary>
        /// Copies the window's screen rectangle, frame included, after a DelayAction of 200.
        /// </summary>
        public static bool OnImageCaptureWindowChromeCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsVisible = true;
                return true;
            }

            Window w = Window.GetWindow(cc.OriginalFrameworkElement);
            w.DelayAction(() => CaptureWindow(w), 200);
            return true;
        }

        /// <summary>
        /// Runs the countdown on a background STA thread so the UI thread stays free; the capture
        /// itself is marshalled back to the window's dispatcher.
        /// </summary>
        public static bool OnImageCaptureWindowChromeDelayedCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsVisible = true;
                return true;
            }

            Window w = Window.GetWindow(cc.OriginalFrameworkElement);
            System.Threading.Thread thread = new System.Threading.Thread(() => DelayCapture(w, w.Dispatcher));
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        /// <summary>
        /// Same countdown, but with a null window, so CaptureWindow grabs the whole primary screen;
        /// the main window's dispatcher runs the capture.
        /// </summary>
        public static bool OnImageCaptureScreenDelayedCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsVisible = true;
                return true;
            }

            Dispatcher disp = self.MainWindow.Dispatcher;
            System.Threading.Thread thread = new System.Threading.Thread(
                () => DelayCapture(null, disp));
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        /// <summary>
        /// Plays the embedded sound five times, one second apart, blocking this worker thread for
        /// about five seconds before asking the dispatcher to capture.
        /// </summary>
        private static void DelayCapture(Window w, Dispatcher disp)
        {
            using (var stream = 
                FileSystem.Default.OpenFile(new Url("embedded:BELRIDOR.AppLibrary/Themes/Sounds/Ding.wav")))
            {
                using (var player = new System.Media.SoundPlayer(stream))
                {
                    for (int i = 0; i < 5; i++)
                    {
                        player.Play();
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            // BeginInvoke moves the capture onto the dispatcher's thread, where the clipboard and
            // the preview dialog are used.
            disp.BeginInvoke(new Action(() => CaptureWindow(w)));
        }

        /// <summary>
        /// Climbs the Owner chain to the top-level window before taking a delayed screen copy of
        /// it.
        /// </summary>
        public static bool OnImageCaptureTopWindowChromeCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsVisible = true;
                return true;
            }

            Window w = Window.GetWindow(cc.OriginalFrameworkElement);
            while (w.Owner != null)
            {
                w = w.Owner;
            }
            w.DelayAction(() => CaptureWindow(w), 200);
            return true;
        }

        /// <summary>
        /// Puts the rendered bitmap on the clipboard and then shows it in a preview dialog owned by
        /// the target.
        /// </summary>
        public static void Capture(FrameworkElement target)
        {
            BitmapSource bitmap = target.RenderToBitmap();
            System.Windows.Clipboard.SetImage(bitmap);
            GenericDialog<CaptureImageDialogPage> dialog = new GenericDialog<CaptureImageDialogPage>();
            dialog.InitializeComponent();
            dialog.Page.Image = bitmap;
            dialog.Run(target);
        }

        /// <summary>
        /// A null window means the full primary screen bounds; otherwise the window's Left, Top,
        /// ActualWidth and ActualHeight define the area.
        /// </summary>
        public static void CaptureWindow(Window w)
        {
            BitmapSource bitmap = null;
            if (w != null)
            {
                bitmap = CaptureRectangle(new Rect(w.Left, w.Top, w.ActualWidth, w.ActualHeight));
            }
            else
            {
                bitmap = CaptureRectangle(new Rect(0, 0, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height));
            }
            System.Windows.Clipboard.SetImage(bitmap);
            GenericDialog<CaptureImageDialogPage> dialog = new GenericDialog<CaptureImageDialogPage>();
            dialog.InitializeComponent();
            dialog.Page.Image = bitmap;
            dialog.Run(w);
        }

        /// <summary>
        /// The casts truncate, so a 800.7 by 600.2 rectangle yields an 800 by 600 bitmap. The
        /// screen area at (X, Y) is copied to the bitmap's origin and then converted to a WPF
        /// BitmapSource of the same size.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource CaptureRectangle(Rect rect)
        {
            System.Drawing.Bitmap x = new System.Drawing.Bitmap((int)rect.Width, (int)rect.Height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(x))
            {
                g.CopyFromScreen((int)rect.X, (int)rect.Y, 0, 0, x.Size);
            }
            System.Windows.Media.Imaging.BitmapSource r =
                System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    x.GetHbitmap(),
                    IntPtr.Zero, Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(x.Width, x.Height));
            return r;
        }

        /// <summary>
        /// Downloads and parses the update description synchronously; network and XML errors
        /// propagate to the caller.
        /// </summary>
        public static UpdateFile DownloadUpdateFile(this Application self, CheckTime time, string personalCode)
        {
            String version = GetFileVersionSource(Application.Current);
            String productCode = CustomApplication.CheckForUpdatesProductCode;
            bool debugUpdates = CommandLine.GetBool("debug-updates", false);
            // The "debug-updates" command-line flag replaces version, product code and personal
            // code with fixed values.
            if (debugUpdates)
            {
                version = "1.0.384.0";
                productCode = "{00000000-0000-0000-0000-000000000000}";
                personalCode = "Staging";
            }

            // Each value travels as a query argument on the update server address built from
            // CheckForUpdatesUrl.
            Url url = new Url(WebServiceAddresses.OnUpdateServer(CustomApplication.CheckForUpdatesUrl.ToString()));
            url.SetArgument("app", GlobalVariables.ProgramTitle);
            url.SetArgument("registryroot", GlobalVariables.RegistryRoot);
            url.SetArgument("version", version);
            url.SetArgument("productcode", productCode);
            url.SetArgument("checktime", time.ToString());
            url.SetArgument("personalcode", personalCode);

            // DTD processing is prohibited, so a response with a DOCTYPE makes the read fail
            // instead of expanding it.
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit };
            System.Xml.Linq.XDocument doc;
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(url.ToString(), settings))
            {
                doc = System.Xml.Linq.XDocument.Load(reader);
            }
            UpdateFile info = new UpdateFile(doc);
            return info;
        }

        /// <summary>
        /// Starts one asynchronous update check; the outcome is handled on completion depending on
        /// whether this is the startup check or a later one.
        /// </summary>
        public static void StartCheckForUpdates(this Application self, CheckTime time)
        {
            if (time == CheckTime.Startup)
            {
                // At startup the installer folder for the running version is deleted if it exists.
                IUrl installerFolder = UpdateFile.GetInstallerFolder(GetFileVersionSource(self));
                if (installerFolder.DoesFolderExist())
                {
                    FileSystem.Default.TryDeleteFolder(installerFolder);
                }
            }
            // Timer checks stop once a newer version is pending, until the update-available
            // command clears it.
            if (time == CheckTime.Timer && CustomApplication.CheckForUpdatesNewVersion != null)
            {
                return;
            }

            if (CustomApplication.CheckForUpdatesUrl == null)
            {
                return;
            }
            if (CustomApplication.CheckForUpdatesProductCode == null)
            {
                return;
            }
            Window w = self.MainWindow;

            UpdateFile file = null;
            // Setting the worker disables the check-for-updates commands until RunWorkerCompleted
            // clears it. The local file variable is shared by both handlers.
            CustomApplication.CheckForUpdatesWorker = new System.ComponentModel.BackgroundWorker();
            CustomApplication.CheckForUpdatesWorker.DoWork +=
                (a, b) =>
                {
                    // Download failures are swallowed, leaving file null, which the completion
                    // handler treats as no update.
                    try
                    {
                        file = self.DownloadUpdateFile(time, null);
                    }
                    catch (Exception)
                    {
                    }
                };
            CustomApplication.CheckForUpdatesWorker.RunWorkerCompleted +=
                (a, b) =>
                {
                    // The worker was created here, so on a UI thread its completion runs there and
                    // can show dialogs and update commands.
                    CustomApplication.CheckForUpdatesWorker = null;
                    CustomApplication.LastUpdateFile = file;
                    if (time == CheckTime.Startup && GlobalVariables.ApplicationType != ApplicationType.OfficeAddIn)
                    {
                        // Any available version that differs from the running one as a string
                        // counts as new; versions are not compared by order.
                        if (file != null && file.AvailableVersion != null && file.AvailableVersion != self.GetFileVersionSource())
                        {
                            new ApplicationCheckForUpdatesCommand(file).ExecuteOn(w);
                        }
                        else if (file != null && file.AvailableVersionForPurchase != null)
                        {
                            // A purchasable version prompts only when it has no reminder date or
                            // that date has arrived.
                            if (file.AvailableVersionForPurchaseReminderDate == null || file.AvailableVersionForPurchaseReminderDate.Value <= DateTime.Now)
                            {
                                new ApplicationCheckForUpdatesCommand(file).ExecuteOn(w);
                            }
                        }

                        // Periodic checks are started only from a startup check that is not an
                        // Office add-in, whatever the outcome of the download.
                        self.StartPeriodicCheckForUpdates();
                    }
                    else
                    {
                        if (file != null && file.AvailableVersion != null && file.AvailableVersion != self.GetFileVersionSource())
                        {
                            // Later checks do not prompt; they store the version and force a
                            // command refresh so the update-available item appears.
                            CustomApplication.CheckForUpdatesNewVersion = file;
                            Command.ForceUpdate();
                        }
                    }
                };
            CustomApplication.CheckForUpdatesWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Creates and starts a new DispatcherTimer each call, ticking every 5 * 60 = 300 seconds,
        /// and each tick runs a Timer-mode check.
        /// </summary>
        public static void StartPeriodicCheckForUpdates(this Application self)
        {
            CustomApplication.CheckForUpdatesTimer = new DispatcherTimer();
            int seconds = 5 * 60;
            CustomApplication.CheckForUpdatesTimer.Interval = new System.TimeSpan(0, 0, 0, seconds, 0);
            CustomApplication.CheckForUpdatesTimer.Tick += (a, b) => StartCheckForUpdates(Application.Current, CheckTime.Timer);
            CustomApplication.CheckForUpdatesTimer.Start();
        }

        /// <summary>
        /// Returns null unless the mode is Element. Hyperlinks and images get fixed names, other
        /// elements their UI type name, and a null element keeps "Selected Element"; the name is
        /// wrapped by Quote.
        /// </summary>
        public static String GetOperateOnElementTitle(this Application self)
        {
            if (CustomApplication.OperateOn == OperateOn.Element)
            {
                String typeName = "Selected Element";
                if (CustomApplication.OperateOnElement is Hyperlink)
                {
                    typeName = "Hyperlink";
                }
                else if (CustomApplication.OperateOnElement is System.Windows.Controls.Image)
                {
                    typeName = "Image";
                }
                else if (CustomApplication.OperateOnElement != null)
                {
                    typeName = CustomApplication.OperateOnElement.GetUITypeName();
                }
                return "Operate on {0}".Fmt(typeName.Quote());
            }
            return null;
        }

        public static bool OnFormatOperateOnCommand(this Application self, CommandContext cc)
        {
            // Unboxing the argument throws when it is not an OperateOn value.
            OperateOn op = (OperateOn)cc.Command.Argument;
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsChecked = CustomApplication.OperateOn == op;
                if (op == OperateOn.Element)
                {
                    cc.NewTitle = self.GetOperateOnElementTitle();
                    // For Element the item is retitled and its earlier IsEnabled is overridden: it
                    // is enabled only while an element is selected.
                    cc.IsEnabled = (CustomApplication.OperateOnElement != null);
                }
                return true;
            }
            CustomApplication.OperateOn = op;
            return true;
        }

        /// <summary>
        /// Only update passes do any work: they store the current mode as the argument and take the
        /// title from the matching operate-on command's Text.
        /// </summary>
        public static bool OnMenuOperateOnCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.Command.Argument = CustomApplication.OperateOn;
                switch (CustomApplication.OperateOn)
                {
                    case OperateOn.Document:
                        cc.NewTitle = new FormatOperateOnDocumentCommand().Text;
                        break;

                    case OperateOn.Text:
                        cc.NewTitle = new FormatOperateOnTextCommand().Text;
                        break;

                    case OperateOn.Element:
                        cc.NewTitle = self.GetOperateOnElementTitle();
                        break;

                    case OperateOn.Paragraph:
                        cc.NewTitle = new FormatOperateOnParagrapsCommand().Text;
                        break;

                    case OperateOn.ListItem:
                        cc.NewTitle = new FormatOperateOnListItemsCommand().Text;
                        break;

                    case OperateOn.List:
                        cc.NewTitle = new FormatOperateOnListsCommand().Text;
                        break;

                    case OperateOn.TableColumn:
                        cc.NewTitle = new FormatOperateOnTableColumnsCommand().Text;
                        break;

                    case OperateOn.TableCell:
                        cc.NewTitle = new FormatOperateOnTableCellsCommand().Text;
                        break;

                    case OperateOn.TableRow:
                        cc.NewTitle = new FormatOperateOnTableRowsCommand().Text;
                        break;

                    case OperateOn.TableRowGroup:
                        cc.NewTitle = new FormatOperateOnTableRowGroupsCommand().Text;
                        break;

                    case OperateOn.Table:
                        cc.NewTitle = new FormatOperateOnTablesCommand().Text;
                        break;

                    default:
                        // A mode with no case here throws during the menu update.
                        throw new Exception();
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Lets the user pick a XAML file; the dialog gets the key "BrowseTopic" and is disposed by
        /// the using block.
        /// </summary>
        public static bool OnHyperlinkBrowseCommand(this Application self, CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            using (CustomOpenFileDialog dlg = new CustomOpenFileDialog("BrowseTopic"))
            {
                dlg.AddExtensionList(FileExtensions.Xaml.Type, FileExtensions.Xaml.Extensions);
                bool? result = dlg.Run(cc.Command.Owner);
                // Only a confirmed choice sets cc.ReturnUrl; a cancel or null result leaves it
                // unchanged.
                if (result != null && result.Value)
                {
                    IUrl url = dlg.SelectedFile;
                    cc.ReturnUrl = url;
                }
            }
            return true;
        }
    }
}
