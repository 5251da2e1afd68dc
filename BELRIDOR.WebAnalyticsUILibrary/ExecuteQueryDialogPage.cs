using System.Windows.Controls;
using System.Windows;
#if !SILVERLIGHT && !MINIMAL
#endif
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class ExecuteQueryDialogPage : DialogPage<ExecuteQueryPageContent>
    {
        public ExecuteQueryDialogPage()
        {
            Title = "Executing Query".Ellipses();
            DialogTitle = Title;
            StartupSize = new Size(423,180);
            DialogType = DialogType.NoHelpButton;
            EnableScrollViewer = false;

            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        #region LoadFromBackend
        public override void LoadFromBackend()
        {
            base.LoadFromBackend();
        }
        #endregion

        #region ValidateInput
        public override bool ValidateInput()
        {
            return(base.ValidateInput());
        }
        #endregion

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();
        }

        #region IDialogFrame Implementation
        public override bool OnCommand(CommandContext cc)
        {
            return(base.OnCommand(cc));
        }

        #endregion
    }
}
