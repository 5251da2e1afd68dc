/*
 * Dialog page titled "Scheduler" for an AnalyticsEditor, with operations on and both automatic
 * dependent-control updates and the scroll viewer off. During initialization it points
 * ConsoleStatusBar at the on-demand message control. It also fills the schedule time, hour and
 * visits-count trigger drop-downs from fixed value collections. The remaining overrides defer to
 * the base class.
 */
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class SchedulerDialogPage : DialogPageWithCaller<SchedulerPageContent, AnalyticsEditor>
	{
		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}

		public SchedulerDialogPage(AnalyticsEditor ed) : base(ed)
		{			
            Title = "Scheduler";

            EnableOperations = true;
            EnableAutoUpdateDependentControls = false;
            EnableScrollViewer = false;

			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();

            ConsoleStatusBar = Content._mOnDemandMessage;

            Content.sync_XmlFile_ScheduleTime.ItemsSource = new ScheduleTimeUIValueCollection();
            Content.sync_XmlFile_ScheduleHour.ItemsSource = new ScheduleHourUIValueCollection();
            Content.sync_XmlFile_ScheduleVisitsCountTrigger.ItemsSource = new ScheduleVisitsCountTriggerUIValueCollection();
		}

		protected override void InitialLoadFromBag()
		{
			base.InitialLoadFromBag();
		}

		public override bool ValidateInput()
		{
			return base.ValidateInput();
		}

		protected override void CheckRefreshStatus()
		{
			base.CheckRefreshStatus();
		}

	}
}
