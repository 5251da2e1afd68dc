/*
 * Dialog page titled "Sections" for an AnalyticsEditor, with operations enabled and automatic
 * dependent-control updates turned off. After the base class loads the property bag, it calls
 * ReloadSyncable for the "XmlFile/UIRegions" path. All other overrides only pass through to the
 * base class.
 */
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class AppSectionsDialogPage : DialogPageWithCaller<AppSectionsPageContent, AnalyticsEditor>
	{
		public AppSectionsDialogPage(AnalyticsEditor ed) : base(ed)
		{			
			Title = "Sections";

			EnableOperations = true;
			EnableAutoUpdateDependentControls = false;

			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void InitialLoadFromBag()
		{
			base.InitialLoadFromBag();

            ReloadSyncable("XmlFile/UIRegions");
		}

		public override bool ValidateInput()
		{
			return base.ValidateInput();
		}

		protected override void CheckRefreshStatus()
		{
			base.CheckRefreshStatus();
		}

		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}
	}
}
