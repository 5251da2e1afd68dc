/*
 * Defines a sections dialog page tied to an AnalyticsEditor caller, with operations enabled and
 * automatic updating of dependent controls turned off. After the base class's initial load from
 * the bag, it reloads the syncable data at "XmlFile/UIRegions". The remaining overrides only pass
 * through to the base class.
 */
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
  public class HelpSectionsDialogPage: DialogPageWithCaller<HelpSectionsPageContent, AnalyticsEditor>
  {
    public override bool OnCommand(CommandContext cc)
    {
      return(base.OnCommand(
        cc));
    }// OnCommand

    public HelpSectionsDialogPage(AnalyticsEditor ed) : base(ed)
    {
      Title = "Sections";
      EnableOperations = true;
      EnableAutoUpdateDependentControls = false;

      InitializeComponent();
    }// ctor

    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();
    }// InitializeComponent1

    protected override void InitialLoadFromBag()
    {
      base.InitialLoadFromBag();

      ReloadSyncable("XmlFile/UIRegions");
    }// InitialLoadFromBag

    public override bool ValidateInput()
    {
      return(base.ValidateInput());
    }// ValidateInput

    protected override void CheckRefreshStatus()
    {
      base.CheckRefreshStatus();
    }// CheckRefreshStatus
  }// HelpSectionsDialogPage
}// WebAnalyticsUILibrary
