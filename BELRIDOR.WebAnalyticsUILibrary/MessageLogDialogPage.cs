/*
 * Log page inside the settings pane. On each refresh it compares the analytics file's message
 * change counter with the last value seen and reloads the log text only when the two differ. Two
 * commands act on that text: CopyData puts it on the clipboard and confirms, and SendData opens a
 * mail client with the program's long title in the subject. Both commands report themselves
 * enabled during update passes.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using Microsoft.Win32;
using System.Windows.Resources;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class MessageLogDialogPage : DialogPageWithCaller<MessageLogPageContent, AnalyticsEditor>
    {
        public override bool OnCommand(CommandContext cc)
        {
            if (cc.IsItemCommand("SendData")) { return OnSendDataCommand(cc); }

            if (cc.IsItemCommand("CopyData")) { return OnCopyDataCommand(cc); }
            return base.OnCommand(cc);
        }

        protected bool OnCopyDataCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }

            // The copy takes whatever the log box shows, which is the text loaded at the last
            // refresh that saw a new change count.
            Clipboard.SetText(Content._mLog.Text);

            UM.Format("Log data was successfully copied to the clipboard");
            UM.ConfirmOK();
            return true;
        }

        protected bool OnSendDataCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }

            MailClient mailClient = new MailClient(this);
            // The subject is the program's long title followed by " Log", and the body is the full
            // log text.
            mailClient.TryOpenMailClient("{0} Log".Fmt(GlobalVariables.ProgramLongTitle), Content._mLog.Text);
            return true;
        }


        public ExtendedDataGridView<ReportTable> TableList {get; private set;}

        public ExtendedDataGridView<System.Data.DataRow> Table { get; private set; }
        private int LastChangeCount { get; set; }


        public MessageLogDialogPage(AnalyticsEditor ed)
            : base(ed)
        {
            // Starting at -1 makes the first refresh load the log, unless the file's counter is
            // also -1.
            LastChangeCount = -1;

            Title = "Log";
            EnableOperations = true;
            EnableAutoUpdateDependentControls = false;
            EnableScrollViewer = false;
            InitializeComponent();

        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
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

            if (LastChangeCount != Caller.AnalyticsFile.LastMessagesChangeCount)
            {
                LastChangeCount = Caller.AnalyticsFile.LastMessagesChangeCount;

                // The counter is raised around the assignment so that the text change is made
                // while the page counts as loading.
                WithinLoading++;
                Content._mLog.Text = Caller.AnalyticsFile.LastMessages;
                WithinLoading--;
            }
        }
    }
}
