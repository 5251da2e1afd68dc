/*
 * Defines the Select Page Category Filters dialog, an apply-and-cancel page with operations
 * enabled and no scroll viewer, which holds an AnalyticsEditor reference. Its initialization,
 * load, validation, refresh and command overrides all just call the base page.
 */
using System.Windows.Controls;
using System.Xml.XPath;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.ChartLibrary;
using System.Windows;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsServerLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class SelectPageFiltersDialogPage : BELRIDOR.AppLibrary.DialogPage<SelectPageFiltersPageContent> {
      public AnalyticsEditor Editor{ get; set; }
      public SelectPageFiltersDialogPage (){
        Title = "Select Page Category Filters";
        DialogTitle = Title;
        StartupSize = new Size(654, 389);
        
        EnableScrollViewer = false;
        EnableOperations = true;
        // Apply-and-cancel buttons, unlike the cancel-only report progress dialog.
        DialogType = DialogType.ApplyAndCancel;
        InitializeComponent();
      }
        
      protected override void InitializeComponent1() {
        base.InitializeComponent1();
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

      public override bool OnCommand(CommandContext cc) {
        return base.OnCommand(cc);
      }
    }
}
