using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
    {
    /// <summary>
    /// Dialog page for choosing the chrome, a Border style drawn around the paragraph.
    /// </summary>
    public class ParagraphChromeDialogPage : DialogPage<ParagraphChromePageContent>
        {
        public StyleListDataGridView StyleTable { get; internal set; }

        public ParagraphChromeDialogPage()
            {
            Title = "Chrome";

            EnableOperations = true;
            EnableScrollViewer = false;

            InitializeComponent();
            }

        protected override void InitializeComponent1()
            {
            base.InitializeComponent1();
            StyleTable = new StyleListDataGridView();
            Content._mBody.Children.Add(StyleTable);
            }

        protected override void InitialLoadFromBag()
            {
            try
                {
                WithinLoading++;
                StyleTable.LoadDefined(typeof(Border));
                }
            finally
                {
                WithinLoading--;
                }
            StyleTable.SelectedStyle = PropertyBag == null ? null : PropertyBag["ChromeStyle"] as Style;
            base.InitialLoadFromBag();
            }

        protected override bool OnSelectedItemChanged(object c)
            {
            if (c == StyleTable)
                {
                RunOperation("ChromeStyle", StyleTable.SelectedStyle);
                return true;
                }
            return base.OnSelectedItemChanged(c);
            }
        }
    }
