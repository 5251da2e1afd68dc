/*
 * Dialog page for a basic filter whose drop-downs are filled with fixed value collections for
 * logical operators, dimensions, metrics and metric operators. The dimension and metric lists act
 * as pickers. Choosing an entry runs the "Left" operation with that entry's text, then clears the
 * selection so the same entry can be picked again. Every other input change is handled by the base
 * class.
 */
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class FilterBasicDialogPage : DialogPage<FilterBasicPageContent>
    {
        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }

        public FilterBasicDialogPage()
        {
            Title = "Filter";

            EnableOperations = true;
            EnableScrollViewer = false;
            EnableAutoUpdateDependentControls = true;

            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            // Each page instance gets its own new collection objects for these four lists.
            Content.sync_LogOp.ItemsSource = new LogOpUIValueCollection();
            Content._mDimensions.ItemsSource = new DimensionUIValueCollection();
            Content._mMetrics.ItemsSource = new MetricUIValueCollection();
            Content.sync_Op.ItemsSource = new MetricUIOperatorUIValueCollection();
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

        protected override void OnInputChanged(object c)
        {
            if (c == Content._mDimensions)
            {
                // The null check matters because clearing the selection below may re-enter this
                // handler, and it stops a second "Left" run with no item.
                if (Content._mDimensions.SelectedItem != null)
                {
                    RunOperation("Left", Content._mDimensions.GetControlString());
                    Content._mDimensions.SelectedItem = null;
                }
            }
            else
            {
                if (c == Content._mMetrics)
                {
                    if (Content._mMetrics.SelectedItem != null)
                    {
                        RunOperation("Left", Content._mMetrics.GetControlString());
                        Content._mMetrics.SelectedItem = null;
                    }
                }
                else
                {
                    // Only the dimension and metric pickers are handled specially here.
                    base.OnInputChanged(c);
                }
            }
        }
    }
}
