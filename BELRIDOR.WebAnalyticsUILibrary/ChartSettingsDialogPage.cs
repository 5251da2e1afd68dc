/*
 * Edits an analytics editor's chart settings as a dialog page. It fills the choices for the
 * default chart type, checks the column chart number fields before a commit, and keeps the calling
 * editor in step with the page. ValidateInput walks the optional fields in a fixed order and stops
 * at the first bad one. CheckRefreshStatus compares the page with the caller and pushes the page's
 * settings into the caller whenever they differ. The caller arrives as an AnalyticsEditor but is
 * cast to BagEditor for that comparison and copy.
 */
using System;
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class ChartSettingsDialogPage : DialogPageWithCaller<ChartSettingsPageContent, AnalyticsEditor>
    {
        public override bool OnCommand (CommandContext cc)
        {
            return base.OnCommand (cc);
        }

        /// <summary>
        /// Automatic updating of dependent controls is turned off for this page, and the title and
        /// flags are assigned before InitializeComponent is called.
        /// </summary>
        public ChartSettingsDialogPage(AnalyticsEditor ed) : base(ed)
        {
            Title = "Charts";
            EnableOperations = true;
            EnableAutoUpdateDependentControls = false;

            InitializeComponent ();
        }

        protected override void InitializeComponent1 ()
        {
            base.InitializeComponent1 ();

            // The base initialization runs first, then the default chart type selector gets its
            // list of chart type choices.
            Content.sync_XmlFile_DefaultChartType.ItemsSource = new ChartTypeUIValueCollection(false, false);

        }

        protected override void InitialLoadFromBag ()
        {
            base.InitialLoadFromBag ();
        }

        /// <summary>
        /// Each optional field is checked only when its text is non-empty, so a blank field is
        /// accepted as is. The first failing field gets focus and false is returned at once, so
        /// later fields and base.ValidateInput are not reached. The pair passed to HasPositiveValue
        /// holds the field's key and its display name.
        /// </summary>
        public override bool ValidateInput ()
        {
            if (Content.sync_ColumnChartOptions.LabelPadValue.Length > 0)
            {
                if (!Content.sync_ColumnChartOptions.LabelPad.HasPositiveValue(new Pair<string, string>("LabelPad","Label Padding")))
                {
                    Content.sync_ColumnChartOptions.LabelPad.Focus();
                    return false;
                }
            }
            if (Content.sync_ColumnChartOptions.LabelSpacingValue.Length>0)
            {
                if (!Content.sync_ColumnChartOptions.LabelSpacing.HasPositiveValue(new Pair<string,string>("LabelSpacing","Label Spacing")))
                {
                    Content.sync_ColumnChartOptions.LabelSpacing.Focus();
                    return false;
                }
            }
            if (Content.sync_ColumnChartOptions.TickSizeValue.Length>0)
            {
                if (!Content.sync_ColumnChartOptions.TickSize.HasPositiveValue(new Pair<string,string>("TickSize","Tick Size")))
                {
                    Content.sync_ColumnChartOptions.TickSize.Focus();
                    return false;
                }
            }
            // Shadow angle is the one field not checked with HasPositiveValue; it only has to
            // yield a double, so a value such as -15 is not rejected by its sign here. Text that
            // gives no double shows an error that quotes the entered text.
            if (Content.sync_ColumnChartOptions.ShadowAngleValue.Length>0)
            {
                if (Content.sync_ColumnChartOptions.ShadowAngle.GetDoubleValueFromControl()==null)
                {
                    MessageDialog.ShowLocalized(
                        ("ShadowAngle haser invalid floating-point value: '{0}'.").Fmt(
                            Content.sync_ColumnChartOptions.ShadowAngle.Text), MessageBoxImage.Error);
                    Content.sync_ColumnChartOptions.ShadowAngle.Focus();
                    return false;

                }
            }
            if (Content.sync_ColumnChartOptions.BarWidthValue.Length>0)
            {
                if (!Content.sync_ColumnChartOptions.BarWidth.HasPositiveValue(new Pair<string,string>("BarWidth","Bar Width")))
                {
                    Content.sync_ColumnChartOptions.BarWidth.Focus();
                    return false;
                }
            }
            if(Content.sync_ColumnChartOptions.AreaWidthValue.Length>0)
            {
                if (!Content.sync_ColumnChartOptions.AreaWidth.HasPositiveValue(new Pair<string,string>("AreaWidth","Area Width")))
                {
                    Content.sync_ColumnChartOptions.AreaWidth.Focus();
                    return false;
                }
            }
            if(Content.sync_ColumnChartOptions.BarSpacingValue.Length>0)
            {
                if (!Content.sync_ColumnChartOptions.BarSpacing.HasPositiveValue(new Pair<string,string>("BarSpacing","Bar Spacing")))
                {
                    Content.sync_ColumnChartOptions.BarSpacing.Focus();
                    return false;
                }
            }
            if(Content.sync_ColumnChartOptions.BarThresholdWidthValue.Length>0)
            {
                if (!Content.sync_ColumnChartOptions.BarThresholdWidth.HasPositiveValue(new Pair<string,string>("BarThreshold","Bar Threshold")))
                {
                    Content.sync_ColumnChartOptions.BarThresholdWidth.Focus();
                    return false;
                }
            }
            if(Content.sync_ColumnChartOptions.MinBarHeightValue.Length>0)
            {
                if (!Content.sync_ColumnChartOptions.MinBarHeight.HasPositiveValue(new Pair<string,string>("MinBarHeight","Minimum Bar Height")))
                {
                    Content.sync_ColumnChartOptions.MinBarHeight.Focus();
                    return false;
                }
            }
            if (Content.sync_ColumnChartOptions.MaximumNumberOfSectionsValue.Length>0)
            {
                if (!Content.sync_ColumnChartOptions.MaximumNumberOfSections.HasPositiveValue(new Pair<string,string>("MaximumNumberOfSections","Maximum Number of Sections")))
                {
                    Content.sync_ColumnChartOptions.MaximumNumberOfSections.Focus();
                    return false;
                }
            }
            

            // Reached only when every non-empty field above has passed its check.
            return base.ValidateInput ();
        }

        /// <summary>
        /// Does nothing while the page is hidden. Otherwise the commit status receives whether the
        /// caller's chart settings equal the page's, and when they differ the page's settings are
        /// applied to the caller. Example: a page value that differs from the caller's makes
        /// ChartSettingsAreEqual return false, so SetCommitStatus gets false and ApplyChartSettings
        /// runs.
        /// </summary>
        protected override void CheckRefreshStatus ()
        {
            if (IsVisible == false)
            {
                return;
            }
            base.CheckRefreshStatus ();

            
            bool flag = ((BagEditor) Caller).ChartSettingsAreEqual (Content);
            SetCommitStatus (flag);
            if (flag)
            {
                return;
            }
            ((BagEditor) Caller).ApplyChartSettings (Content);
        }
    }
}
