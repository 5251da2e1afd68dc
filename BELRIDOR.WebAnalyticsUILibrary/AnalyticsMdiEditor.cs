/*
 * Serves as the shared base of an analytics MDI window: it fills the View and Debug menus and the
 * start page, creates the generated-reports pane by name, and routes commands to handler methods.
 * Each handler defined here runs in two modes: when cc.InUpdate is set it only reports enabled and
 * checked state and returns, otherwise it performs the action. Subclasses supply the new-query
 * template through CreateNewQueryTemplate, and the toggle handlers read and write settings held on
 * AnalyticsEditor rather than on this window.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using System.Text;
using BELRIDOR.FoundationLibrary;
using System.Windows;
using BELRIDOR.WebAnalyticsServerLibrary;
using System.Net.NetworkInformation;
using System.Linq;

namespace BELRIDOR.WebAnalyticsUILibrary {
   public abstract partial class AnalyticsMdiEditor : MdiEditor { 
      /// <summary>
      /// Called by OnFileNewQueryCommand on each run to get the template from which the untitled
      /// query file is generated.
      /// </summary>
      protected abstract NewFileTemplate CreateNewQueryTemplate();

      protected override void BuildViewMenu(CustomMenuItem item) {
         // The generated-reports pane opener is placed first, above a separator and the base View
         // entries.
         new PaneOpenGeneratedReportsPaneCommand().AddTo(item, this);
         Command.AddSeparator(item);
         base.BuildViewMenu(item);
      }

      protected override void BuildFileMenu(CustomMenuItem item) {
         base.BuildFileMenu(item);
      }

      protected override void BuildDebugMenu(CustomMenuItem item) { 
         // The user-id entry is added for everyone; the entries inside the branch appear only when
         // GlobalVariables.IsCompanyUser is true, and the base Debug entries follow either way.
         new BELRIDOR.AppLibrary.DebugCommand("show-user-id-info", "Show Unique User Id Info").AddTo(item, this);
         if (GlobalVariables.IsCompanyUser) {
            Command.AddSeparator(item);
            new BELRIDOR.AppLibrary.DebugCommand("upload-definition", "Upload Report Definition").AddTo(item, this);
            new BELRIDOR.AppLibrary.DebugCommand("upload-request", "Upload Report Request").AddTo(item, this);
            new BELRIDOR.AppLibrary.DebugCommand("download-requests", "Download Report Requests").AddTo(item, this);
            new BELRIDOR.AppLibrary.DebugCommand("process-requests", "Download and Process Report Requests").AddTo(item, this);
            Command.AddSeparator(item);
            new BELRIDOR.AppLibrary.DebugCommand("use-local-server", "Use Local Server").AddTo(item, this);
            Command.AddSeparator(item);
            new BELRIDOR.AppLibrary.DebugCommand("install-database", "Install Local Database").AddTo(item, this);
            new BELRIDOR.AppLibrary.DebugCommand("install-remote-database", "Install Remote Database").AddTo(item, this);
            Command.AddSeparator(item);
         }
         base.BuildDebugMenu(item);
      }

      /// <summary>
      /// Type checks come before debug-name checks and the first match decides; any command not
      /// matched here goes to base.OnCommand, whose return value is passed straight back.
      /// </summary>
      public override bool OnCommand(CommandContext cc) {
         if (cc.Command is FileNewQueryCommand) return OnFileNewQueryCommand(cc);
         if (cc.Command is ToggleWebAccessCommand) return OnToggleWebAccessCommand(cc);
         if (cc.Command is ToggleEnableSchedulerCommand) return OnToggleEnableSchedulerCommand(cc);
         if (cc.Command is ToggleAutoLoginCommand) return OnToggleAutoLoginCommand(cc);
         if (cc.Command is ToggleFreeOfChargeCommand) return OnToggleFreeOfChargeCommand(cc);
         if (cc.IsDebugCommand("install-database")) return OnInstallDatabaseCommand(cc);
         if (cc.IsDebugCommand("install-remote-database")) return OnInstallRemoteDatabaseCommand(cc);
         if (cc.IsDebugCommand("use-local-server")) return OnToggleServerCommand(cc);
         if (cc.IsDebugCommand("show-user-id-info")) return OnShowUserInfoCommand(cc);
         return base.OnCommand(cc);
      }

      protected override Editor CreateEditor1(IUrl url) {
         return base.CreateEditor1(url);
      }
      
      /// <summary>
      /// Builds a text report of the unique id, its source and each network interface, puts it on
      /// the clipboard and then shows the same text with a confirmation.
      /// </summary>
      protected bool OnShowUserInfoCommand(CommandContext cc) { 
         if (cc.InUpdate) {
            cc.IsEnabled = true;
            return true;
         }
         StringBuilder sb = new StringBuilder(); 
         sb.AppendLine("ID:" + GlobalVariables.UniqueUserAndMachineId);
         sb.AppendLine("ID Source");
         sb.AppendLine(GlobalVariables.UniqueUserAndMachineIdSource);
         // Interfaces are sorted by Id so repeated runs list them in the same order, whatever
         // order the system returns them in.
         foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces().OrderBy(p => p.Id)) {
            sb.AppendLine("NetworkInterface: " + nic.Id);
            sb.AppendLine("\t Name: " + nic.Name);
            sb.AppendLine("\t Description: " + nic.Description);
            sb.AppendLine("\t NetworkInterfaceType: " + nic.NetworkInterfaceType);
            sb.AppendLine("\t OperationalStatus: " + nic.OperationalStatus);
         }
         Clipboard.SetText(sb.ToString());
         UM.Format("This Unique User Id Info was copied to the clipboard:\n\n{0}", sb.ToString());
         UM.ConfirmOK(); 
         return true; 
      }

      /// <summary>
      /// Asks first; a No answer marks the command aborted but still returns true, so the command
      /// counts as handled.
      /// </summary>
      protected bool OnInstallDatabaseCommand(CommandContext cc) { 
         if (cc.InUpdate) {
            cc.IsEnabled = true;
            return true;
         }
         if (!UM.ConfirmYesNo("Go ahead and install neccessary tables on the local SQL database?")) { 
            cc.IsAborted = true;
            return true;
         }
         // The success confirmation is reached only if InstallDatabase returns without throwing,
         // and the using block disposes the server in both cases.
         using (AnalyticsServer server = new AnalyticsServer()) {
            server.InstallDatabase();
            UM.ConfirmOK("Database was successfully installed"); 
         }
         return true;
      }

      /// <summary>
      /// Checked means the server name is exactly "localhost". Running the command while checked
      /// switches to "web-analysis"; otherwise it switches to "localhost", including when the name
      /// is something other than those two.
      /// </summary>
      protected bool OnToggleServerCommand(CommandContext cc) {
         if (cc.InUpdate) {
            cc.IsEnabled = true;
            cc.IsChecked = AnalyticsEditor.ServerName == "localhost";
            return true;
         }
         if (cc.IsChecked) {
            AnalyticsEditor.ServerName = "web-analysis";
         } else { 
            AnalyticsEditor.ServerName = "localhost";
         } 
         return true;
      }

      /// <summary>
      /// Output and error panes are turned off for every analytics window, including subclasses,
      /// since this runs before their constructors.
      /// </summary>
      public AnalyticsMdiEditor() {
         EnablePaneOutput = false;
         EnablePaneErrors = false;
      }

      protected override void InitializeComponent1() {
         base.InitializeComponent1();
      }

      /// <summary>
      /// Start page links for a new report, a new query and the help contents; a subclass override
      /// replaces this whole list.
      /// </summary>
      protected override void InitializeStartPage1(ItemsControl menu) {
         new FileNewReportCommand() {
            Text = "Create a new report template"
         }.AddTo(menu, this);
         new FileNewQueryCommand() {
            Text = "Create a new query"
         }.AddTo(menu, this);
         new HelpPaneOpenTocPaneCommand() {
            Text = "Browse the help system"
         }.AddTo(menu, this);
      }

      protected override void InitializeToolBarBottom(CustomToolBar item) {
         base.InitializeToolBarBottom(item);
      }

      protected override void InitializePaneDock1(PaneDock dock) {
         base.InitializePaneDock1(dock);
      }

      /// <summary>
      /// Only the generated-reports pane name is resolved here; every other name is left to the
      /// base class.
      /// </summary>
      protected override Pane CreatePane1(string name) {
         if (name == WebAnalyticsPaneNames.GeneratedReportsPaneName) return new GeneratedReportsPane();
         return base.CreatePane1(name);
      }

      /// <summary>
      /// Gets a template from the subclass, derives the next untitled file url from it, and opens
      /// that file.
      /// </summary>
      protected bool OnFileNewQueryCommand(CommandContext cc) {
         if (cc.InUpdate) {
            cc.IsEnabled = true;
            return true;
         }
         NewFileTemplate template = CreateNewQueryTemplate();
         IUrl fileUrl = this.GenerateNextUntitled(template);
         this.OpenFile(fileUrl, true);
         return true;
      }
      
      /// <summary>
      /// The four toggles below share one pattern: the check mark mirrors the matching Disable
      /// flag, so checked means the feature is disabled, and running the command inverts that flag.
      /// </summary>
      protected bool OnToggleWebAccessCommand(CommandContext cc) {
         if (cc.InUpdate) {
            cc.IsEnabled = true;
            cc.IsChecked = AnalyticsEditor.DisableWebAccess;
            return true;
         } else { 
            AnalyticsEditor.DisableWebAccess = !AnalyticsEditor.DisableWebAccess;
            return true;
         }
      }

      protected bool OnToggleEnableSchedulerCommand(CommandContext cc) {
         if (cc.InUpdate) {
            cc.IsEnabled = true;
            cc.IsChecked = AnalyticsEditor.DisableReportScheduler;
            return true;
         } else { 
            AnalyticsEditor.DisableReportScheduler = !AnalyticsEditor.DisableReportScheduler;
            return true;
         }
      }

      protected bool OnToggleFreeOfChargeCommand(CommandContext cc) {
         if (cc.InUpdate) {
            cc.IsEnabled = true;
            cc.IsChecked = AnalyticsEditor.DisableFreeOfChargeUsage;
            return true;
         } else { 
            AnalyticsEditor.DisableFreeOfChargeUsage = !AnalyticsEditor.DisableFreeOfChargeUsage;
            return true;
         }
      }

      protected bool OnToggleAutoLoginCommand(CommandContext cc) {
         if (cc.InUpdate) {
            cc.IsEnabled = true;
            cc.IsChecked = AnalyticsEditor.DisableAutoLogin;
            return true;
         } else {
            AnalyticsEditor.DisableAutoLogin = !AnalyticsEditor.DisableAutoLogin;
            return true;
         }
      }

   }
}
