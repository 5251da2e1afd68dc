namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Dialog page for the marker style, marker offset and start index of a list.
    /// </summary>
    public class ListBasicDialogPage : DialogPage<ListBasicPageContent>
    {
        public ListBasicDialogPage()
        {
            Title = "List";
            EnableOperations = true;
            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            Content.sync_TextMarkerStyle.ItemsSource = new TextMarkerStyleUIValueCollection(true, false);
        }
    }
}
