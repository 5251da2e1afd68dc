namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// A list of files (UIUrl rows); opening a row opens its file.
    /// </summary>
    public class UrlExtendedDataGridView : ExtendedDataGridView<UIUrl>
    {
        /// <summary>
        /// Turns on the grid's open command for its rows.
        /// </summary>
        public UrlExtendedDataGridView()
        {
            EnableOpenCommand = true;
        }
    }
}
