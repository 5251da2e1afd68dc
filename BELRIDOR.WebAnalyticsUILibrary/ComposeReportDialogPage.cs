/*
 * Defines the progress dialog shown while a report is generated. It is a cancel-only dialog with a
 * fixed startup size and no scroll viewer, and it points the page's console progress bar at its
 * content's progress control. The command, load, validation and refresh overrides only call the
 * base page.
 */
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class ComposeReportDialogPage : DialogPage < ComposeReportPageContent > {
      
      public override bool OnCommand(CommandContext cc) {
        return base.OnCommand(cc);
      }
      
      public ComposeReportDialogPage() : base() {
        Title = "Generating Report".Ellipses();
        DialogTitle = Title;
        StartupSize = new System.Windows.Size(480, 339);
        DialogType = DialogType.Cancel;
        EnableScrollViewer = false;
        InitializeComponent();
      }
      
      protected override void InitializeComponent1() {
        base.InitializeComponent1();
        // Assigned after the base initialization step, so the page's progress output goes to the
        // content's own progress control.
        ConsoleProgressBar = Content._mProgress;
      }
      
      public override void LoadFromBackend() {
        base.LoadFromBackend();
      }
      
      public override bool ValidateInput() {
        return base.ValidateInput();
      }
      
      protected override void CheckRefreshStatus() {
        base.CheckRefreshStatus();
      }
    }
}
