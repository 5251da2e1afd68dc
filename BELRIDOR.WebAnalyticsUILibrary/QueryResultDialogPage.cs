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
    public class QueryResultDialogPage : DialogPageWithCaller<QueryResultPageContent, QueryEditor>
    {
        private ReportTable _mLastTable;

        #region OnEditCopyCommand
        protected bool OnEditCopyCommand(CommandContext cc)
        {
            if(Caller.QueryFile.LastResult==null)
            {
                return(false);
            }

            if(cc.InUpdate)
            {
                cc.IsEnabled = true;
                return(true);
            }

            Clipboard.SetText(Caller.QueryFile.LastResult.DataTable.ToTabbedData());

            return(true);
        }
        #endregion

        public ExtendedDataGridView<System.Data.DataRow> Table
        {
            get;
            set;
        } 

        public QueryResultDialogPage(QueryEditor ed) : base(ed)
        {
            Title = "Result";
            EnableOperations = true;
            EnableAutoUpdateDependentControls = false;
            EnableScrollViewer = false;

            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            Table = new ExtendedDataGridView<System.Data.DataRow>();
            Content._mBody.Children.Add(Table);
        }


        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();

            LoadTable(Caller.QueryFile);
        }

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

        #region OnInputChanged
        protected override void OnInputChanged(object c)
        {
            base.OnInputChanged(c);
        }
        #endregion

        #region LoadTable
        public void LoadTable(WebQueryFile q)
        {
            if(_mLastTable==q.LastResult)
            {
                return;
            }

            var t = q.LastResult;
            _mLastTable = t;

            Table.Table.ResetColumns();
            Table.Table.ItemsSource = null;
            Content._mLastQuery.Text = "";

            if(t==null)
            {
                return;
            }

            Content._mLastQuery.Text = q.LastQuery;

            var t1 = t.SomewhatClone();
            t1.AddGrandTotalRow();
            t1.AddGrandTotalColumn();

            foreach(System.Data.DataColumn v in t1.RawColumns)
            {
                Table.Table.AddColumn(v.ColumnName,v.ColumnName,"[{0}]".Fmt(v.ColumnName));
            }

            Table.Table.ItemsSource = t1.Rows;
        }
        #endregion

        #region IDialogFrame Implementation
        public override bool OnCommand(CommandContext cc)
        {
            if(cc.Command is EditCopyCommand)
            {
                return(OnEditCopyCommand(cc));
            }

            return(base.OnCommand(cc));
        }
        #endregion
    }

}
